using System.Globalization;

namespace Elnebex.Lib;

public static class ObjConversionExt
{
    /// <summary>
    /// Every public instance property, by its name, to its value as an invariant-culture string
    /// (enums by name); excluded names and null values are left out.
    /// </summary>
    public static Dictionary<string, string> ObjToDict(this object obj, params string[] excluded)
    {
        var dict = new Dictionary<string, string>();
        foreach (var property in obj.GetType().GetProperties())
        {
            if (excluded.Contains(property.Name))
            {
                continue;
            }

            var value = property.GetValue(obj);
            if (value != null)
            {
                dict[property.Name] = Convert.ToString(value, CultureInfo.InvariantCulture)!;
            }
        }

        return dict;
    }
}
