global using ElnebexValue = object;

namespace Elnebex.Lib.Objects.Functions;

/// <summary>
/// A job's input values by parameter name; a value is a string, a number, a byte array, an
/// IElnebexImage or null.
/// </summary>
public class ElnebexValueMap : Dictionary<string, ElnebexValue?>
{
}
