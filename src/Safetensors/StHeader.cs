/*
 * Parsed safetensors header holding the tensor definitions and the raw prefix bytes. It can
 * compare tensor layouts with another header, count parameters, hash a canonical text form of the
 * layout, and write the original prefix back out.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Elnebex.Lib.Safetensors;

public class StHeader
{
    public Dictionary<string, StTensorDef> Tensors { get; set; }
    public Dictionary<string, string> Metadata { get; set; }
    
    public byte[] OriginBytes { get; set; }

    public long CountParameters()
    {
        long sum = 0L;
        foreach (var (_, tensorDef) in Tensors)
        {
            sum += tensorDef.CountParameters();
        }
        return sum;
    }

    /// <summary>
    /// Two headers match when they have the same tensor names and each pair agrees on dtype and
    /// shape; offsets are ignored. On false, error says whether the names differ or a definition
    /// differs.
    /// </summary>
    public bool CompareDefinition(StHeader other, out StCompareError error){
        if (Tensors.Count != other.Tensors.Count){
            error = StCompareError.UnexpectedTensorKeys;
            return false;
        }

        foreach (var (tensorName, tensorDef) in Tensors){
            if (!other.Tensors.TryGetValue(tensorName, out var otherDef)){
                error = StCompareError.UnexpectedTensorKeys;
                return false;
            }
            if (!tensorDef.CompareDefinition(otherDef)){
                error = StCompareError.TensorMismatch;
                return false;
            }
        }

        foreach (var (tensorName, _) in other.Tensors)
        {
            if (!Tensors.ContainsKey(tensorName))
            {
                error = StCompareError.UnexpectedTensorKeys;
                return false;
            }
        }

        error = StCompareError.UnexpectedTensorKeys;
        return true;
    }

    /// <summary>
    /// this should become stable across versions of the program.
    /// </summary>
    public string GetDefinitionHash()
    {
        var sb = Normalize();
        // The result is the uppercase hex SHA-256 of the normalized text encoded as UTF-8.
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(sb.ToString())));
    }

    private StringBuilder Normalize()
    {
        var sb = new StringBuilder();
        foreach (var (tensorName, tensorDef) in Tensors.OrderBy(x => x.Key))
        {
            sb.AppendLine($"{JsonSerializer.Serialize(tensorDef.DType)}\t({string.Join(",", tensorDef.Shape)})\t{JsonSerializer.Serialize(tensorName)}\t");
        }
        return sb;
    }

    public async ValueTask WriteOriginalBytesAsync(Stream output, CancellationToken ct = default(CancellationToken))
    {
        if (OriginBytes == null)
        {
            throw new InvalidOperationException("OriginalBytes is null.");
        }
        // Writes the length field and the JSON exactly as they were read, so the output header is
        // byte-identical to the input.
        await output.WriteAsync(OriginBytes.AsMemory(0, OriginBytes.Length), ct);
    }

    public string ToNormalizedString()
    {
        return Normalize().ToString();
    }
}
