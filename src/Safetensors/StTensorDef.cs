/*
 * One tensor entry from a safetensors header, mapped from its JSON keys dtype, shape and
 * data_offsets.
 */
using System.Text.Json.Serialization;

namespace Elnebex.Lib.Safetensors;

public class StTensorDef
{
    [JsonPropertyName("dtype")]
    public string DType { get; set; }
    [JsonPropertyName("shape")]
    public int[] Shape { get; set; }
    [JsonPropertyName("data_offsets")]
    public long[] Offsets { get; set; }

    public override string ToString() => $"TensorDef(DType={DType}, " +
                                                $"Shape=({string.Join(",", Shape)}), " +
                                                $"Offsets=({string.Join(",", Offsets)}))";
    /// <summary>
    /// Offsets are left out, so tensors stored at different positions still match.
    /// </summary>
    public bool CompareDefinition(StTensorDef other)
    {
        return DType == other.DType && ShapeEquals(Shape, other.Shape);
    }

    static bool ShapeEquals(int[] a, int[] b)
    {
        if (a.Length != b.Length)
        {
            return false;
        }
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Multiplies the dimensions in long arithmetic. An empty shape (a scalar) gives 1, and a shape
    /// of [320,4] gives 1280.
    /// </summary>
    public long CountParameters()
    {
        long count = 1L;
        foreach (int dimension in Shape)
        {
            count *= dimension;
        }
        return count;
    }
}
