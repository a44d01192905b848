/*
 * Describes one function input: its type, its allowed and default values for paid and free
 * requests, and its display hints and flags.
 */
using Elnebex.Lib.Objects.Functions.Constraints;

namespace Elnebex.Lib.Objects.Functions;

/// <summary>
/// One input of a function; the Free members apply to free requests.
/// </summary>
public class ElnebexParameter
{
    public string Id { get; set; }
    public ElnebexType Type { get; set; }
    public string? SimpleDescription { get; set; }
    public ElnebexParameterConstraint[]? Constraints { get; set; }
    public ElnebexParameterConstraint[]? FreeConstraints { get; set; }
    public ElnebexValue? Default { get; set; }
    public ElnebexValue? DefaultFree { get; set; }
    public string? Visibility { get; set; }
    public bool Monetizable { get; set; }
    public bool IsAdvanced { get; set; }
    public TypeFlags Flags { get; set; }

    /// <summary>
    /// This is a bitwise test, so with Flags set to RangeSelect, HasFlag(TypeFlags.RangeSelect)
    /// returns true.
    /// </summary>
    public bool HasFlag(TypeFlags flag) => Flags.HasFlag(flag);
}
