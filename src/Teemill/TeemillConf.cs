/*
 * Loads the store configuration by reading a JSON manifest resource from the executing assembly
 * and deserialising it into this class's settable properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace Elnebex.Lib.Teemill;

public class TeemillConf
{
    public string? PublicApiKey { get; set; }
    public List<TeemillProduct> Products { get; set; } = new();
    public int? MaxColours { get; set; }

    public static TeemillConf FromEmbeddedResource(string resourceName = "Elnebex.Lib.res.elnebex_store.json")
    {
        var assembly = Assembly.GetExecutingAssembly();
        using var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            throw new Exception("Could not find embedded resource " + resourceName);
        }
        
        using var reader = new StreamReader(stream);
        var json = reader.ReadToEnd();
        // Default System.Text.Json options match property names case-sensitively, so JSON keys
        // must use these exact names; a literal null would pass through despite the non-null
        // return type.
        return JsonSerializer.Deserialize<TeemillConf>(json)!;
    }
}
