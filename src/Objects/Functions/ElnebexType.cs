/*
 * The value types a function parameter can have; UiUtils chooses each input's widget from this
 * type.
 */
namespace Elnebex.Lib.Objects.Functions;

public enum ElnebexType
{
    Float,
    Int,
    Bool,
    Seed,
    String,
    File,
    EnumString,
    Image,
}
