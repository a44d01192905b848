/*
 * Plain settable holder for problem details: title, type, detail text and error message arrays
 * keyed by string.
 */
using System.Collections.Generic;

namespace Elnebex.Lib.Types;

public class LightValidationProblemDetails
{
    public string? Detail { get; set; }
    public IDictionary<string,string[]>? Errors { get; set; }
    public string? Title { get; set; }
    public string? Type { get; set; }
}
