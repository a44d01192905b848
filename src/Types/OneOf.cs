/*
 * Holds exactly one of two reference types, stored as object with an int tag. The accessor for the
 * type not held returns null, and a default instance reports T1 with a null value.
 */
namespace Elnebex.Lib.Types;

public struct OneOf<T1, T2> 
    where T1 : class 
    where T2 : class
{
    private readonly object _value;
    private readonly int _type; // 0 for T1, 1 for T2

    public OneOf(T1 value)
    {
        _value = value;
        _type = 0;
    }

    public OneOf(T2 value)
    {
        _value = value;
        _type = 1;
    }

    public T1 AsT1
    {
        get => _type == 0 ? (T1)_value : default;
    }

    public T2 AsT2
    {
        get => _type == 1 ? (T2)_value : default;
    }
}
