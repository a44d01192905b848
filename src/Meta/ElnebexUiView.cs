using Elnebex.Lib.Objects.Functions;

namespace Elnebex.Lib.Meta;

/// <summary>
/// The form of a function: its main inputs, and those shown only as advanced.
/// </summary>
public class ElnebexUiView
{
    public string FunctionId { get; set; }
    public ElnebexFunction Function { get; set; }
    public string Title { get; set; }
    public string? Description { get; set; }
    public ElnebexUiInput[] InputsMain { get; set; }
    public ElnebexUiInput[] InputsAdvanced { get; set; }
}
