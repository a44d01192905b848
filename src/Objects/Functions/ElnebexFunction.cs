namespace Elnebex.Lib.Objects.Functions;

/// <summary>
/// A processing function the service offers, with its input parameters.
/// </summary>
public class ElnebexFunction
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string? Description { get; set; }
    public ElnebexParameter[] Inputs { get; set; }
}
