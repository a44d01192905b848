namespace Elnebex.Lib.Objects.Functions.Constraints;

/// <summary>
/// A limit on the values a parameter takes.
/// </summary>
public abstract class ElnebexParameterConstraint
{
}
