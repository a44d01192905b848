using Elnebex.Lib.Objects.Functions;
using Elnebex.Lib.Objects.Functions.Constraints;

namespace Elnebex.Lib.Meta;

/// <summary>
/// The widget of one input; Conf holds widget settings such as "Lines" and "Step".
/// </summary>
public class ElnebexUiInput
{
    public string Id { get; set; }
    public ElnebexType Type { get; set; }
    public string Name { get; set; }
    public string? Description { get; set; }
    public Dictionary<string, string>? Conf { get; set; }
    public ElnebexParameterConstraint[]? Range { get; set; }
    public ElnebexParameterConstraint[]? FreeRange { get; set; }
    public ElnebexValue? Default { get; set; }
    public ElnebexValue DefaultFree { get; set; }
    public string? Visibility { get; set; }
    public ElnebexUiWidget WidgetKind { get; set; }
    public bool IsMonetizable { get; set; }
}
