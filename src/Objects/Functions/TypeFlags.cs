/*
 * Bit flags on a parameter; RangeSelect turns a Float input into a RangeSlider.
 */
namespace Elnebex.Lib.Objects.Functions;

[Flags]
public enum TypeFlags
{
    RangeSelect = 1,
}
