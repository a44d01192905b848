/*
 * A constraint that keeps a float parameter between MinValue and MaxValue; the constructor sets
 * both bounds.
 */
namespace Elnebex.Lib.Objects.Functions.Constraints;

public class ConstraintFloatRange : ElnebexParameterConstraint
{
    public ConstraintFloatRange(float minValue, float maxValue)
    {
        MinValue = minValue;
        MaxValue = maxValue;
    }

    public float MinValue { get; set; }
    public float MaxValue { get; set; }
}
