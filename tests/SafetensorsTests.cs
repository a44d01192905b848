/*
 * Tests safetensors header reading, comparison, hashing and copying. File builds a file from the
 * header's byte length as 8 bytes from BitConverter, then the UTF-8 JSON header, then dataLength
 * data bytes. Read deserializes such a file and unwraps the result.
 */
using System.Text;
using Elnebex.Lib.Safetensors;

namespace Elnebex.Lib.Tests;

public class SafetensorsTests
{
    /// <summary>
    /// Two tensors: a is F32 2x3 at bytes 0 to 24, and b is F16 4 at bytes 24 to 32. The
    /// __metadata__ entry does not appear among the Tensors.
    /// </summary>
    private const string Header =
        """{"__metadata__":{"format":"pt"},"a":{"dtype":"F32","shape":[2,3],"data_offsets":[0,24]},"b":{"dtype":"F16","shape":[4],"data_offsets":[24,32]}}""";

    private static byte[] File(string json, int dataLength = 32)
    {
        var header = Encoding.UTF8.GetBytes(json);
        return [.. BitConverter.GetBytes((ulong)header.Length), .. header, .. Enumerable.Range(0, dataLength).Select(i => (byte)i)];
    }

    private static async Task<StHeader> Read(string json) =>
        (await new MemoryStream(File(json)).DeserializeSafetensors()).Unwrap();

    [Fact]
    public async Task DeserializeSafetensors_ReadsTensors()
    {
        var header = await Read(Header);

        Assert.Equal(new[] { "a", "b" }, header.Tensors.Keys.Order());
        Assert.Equal(new[] { 2, 3 }, header.Tensors["a"].Shape);
        // The parameter count is the sum of the shape products: 2*3 + 4 = 10.
        Assert.Equal(10, header.CountParameters());

        var large = await Read("""{"w":{"dtype":"F32","shape":[1000000000],"data_offsets":[0,4000000000]}}""");
        // An offset of 4,000,000,000, beyond int range, is read back as a long.
        Assert.Equal(4000000000L, large.Tensors["w"].Offsets[1]);
    }

    [Fact]
    public async Task DeserializeSafetensors_Errors()
    {
        // A stream holding only a length of MaxSize + 1 yields HeaderTooLarge as an error Result,
        // not an exception.
        var tooLarge = await new MemoryStream(BitConverter.GetBytes(StDeserializer.MaxSize + 1)).DeserializeSafetensors();
        Assert.Equal(StDeserializationError.HeaderTooLarge, tooLarge.UnwrapErr());

        // Truncated JSON yields InvalidJson.
        var broken = await new MemoryStream(File("{\"a\":")).DeserializeSafetensors();
        Assert.Equal(StDeserializationError.InvalidJson, broken.UnwrapErr());
    }

    [Fact]
    public async Task CompareDefinitionAndHash()
    {
        var header = await Read(Header);
        var reordered = await Read("""{"b":{"dtype":"F16","shape":[4],"data_offsets":[0,8]},"a":{"dtype":"F32","shape":[2,3],"data_offsets":[8,32]}}""");
        var otherShape = await Read("""{"a":{"dtype":"F32","shape":[3,2],"data_offsets":[0,24]},"b":{"dtype":"F16","shape":[4],"data_offsets":[24,32]}}""");
        var otherKey = await Read("""{"a":{"dtype":"F32","shape":[2,3],"data_offsets":[0,24]},"c":{"dtype":"F16","shape":[4],"data_offsets":[24,32]}}""");

        // A file with the same tensors in a different key order and at other offsets matches.
        // Changing a's shape to 3x2 gives TensorMismatch, and replacing b with c gives
        // UnexpectedTensorKeys.
        Assert.True(header.CompareDefinition(reordered, out _));
        Assert.False(header.CompareDefinition(otherShape, out var mismatch));
        Assert.Equal(StCompareError.TensorMismatch, mismatch);
        Assert.False(header.CompareDefinition(otherKey, out var unexpected));
        Assert.Equal(StCompareError.UnexpectedTensorKeys, unexpected);

        // The definition hash agrees with the comparison: it is equal for the reordered file and
        // different for the changed shape.
        Assert.Equal(header.GetDefinitionHash(), reordered.GetDefinitionHash());
        Assert.NotEqual(header.GetDefinitionHash(), otherShape.GetDefinitionHash());
    }

    [Fact]
    public async Task CopyToIfValid_CopiesOnlyAcceptedFiles()
    {
        var file = File(Header);

        var accepted = new MemoryStream();
        // The predicate decides the outcome. When it accepts, every byte of the file, header
        // included, reaches the destination; when it refuses, nothing is written.
        Assert.True(await StUtils.CopyToIfValid(_ => true, new MemoryStream(file), accepted, CancellationToken.None));
        Assert.Equal(file, accepted.ToArray());

        var refused = new MemoryStream();
        Assert.False(await StUtils.CopyToIfValid(_ => false, new MemoryStream(file), refused, CancellationToken.None));
        Assert.Equal(0, refused.Length);
    }
}
