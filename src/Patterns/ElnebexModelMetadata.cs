/*
 * Holds per-model metadata loaded once from data/diffusion.json, split into generic and inpaint
 * dictionaries keyed by model name, with a 512-size fallback for unknown models.
 */
using System.Text.Json;

namespace Elnebex.Lib.Patterns;

public class OldModelMetadata
{
    public int size { get; set; }
    public string? sn { get; set; }
    public bool @default { get; set; }
    
    public OldModelMetadata(int size, string? sn)
    {
        this.size = size;
        this.sn = sn;
    }
}

public class ModelMetadataCollection
{
    public Dictionary<string, OldModelMetadata> generic { get; set; }
    public Dictionary<string, OldModelMetadata> inpaint { get; set; }

    /// <summary>
    /// A generic entry wins over an inpaint entry with the same id; the result is null if neither
    /// dictionary has the id.
    /// </summary>
    public OldModelMetadata Get(string id) => generic.GetValueOrDefault(id) ?? inpaint.GetValueOrDefault(id);

    public static readonly OldModelMetadata DefaultMetadata = new(512, null);
    public static ModelMetadataCollection Models { get; set; }

    public DiffusionModels DefaultGeneric => DiffusionModels.stablediffusion_1_5;
    public DiffusionInpaintingModels DefaultInpaint => DiffusionInpaintingModels.stablediffusion_inpaint_1;

    /// <summary>
    /// Runs on first use of the type and reads the path relative to the working directory.
    /// </summary>
    static ModelMetadataCollection()
    {
        var contents = File.ReadAllText("data/diffusion.json");
        Models = JsonSerializer.Deserialize<ModelMetadataCollection>(contents);
    }

    /// <summary>
    /// Looks the model up by its ToString name and returns true even when it falls back to
    /// DefaultMetadata.
    /// </summary>
    public static bool TryGetModelMetadata<T>(Dictionary<string, OldModelMetadata> collection, T model, out OldModelMetadata o)
    {

        if (!collection.TryGetValue(model?.ToString(), out o))
        {
            o = DefaultMetadata;
        }

        return true;
    }
}
