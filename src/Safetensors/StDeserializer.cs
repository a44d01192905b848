/*
 * Parses the header of a safetensors stream: an 8-byte length, then that many bytes of JSON
 * mapping tensor names to dtype, shape and offsets. Reading stops right after the header, which
 * leaves the stream positioned at the tensor data. The exact prefix bytes are kept so the header
 * can be written back unchanged. Bad JSON and oversized headers become error results.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Elnebex.Lib.Safetensors;

public static class StDeserializer
{
    public const ulong MaxSize = 1048576UL;
    
    public static async Task<Result<StHeader, StDeserializationError>> DeserializeSafetensors(this Stream self, CancellationToken ct = default(CancellationToken))
    {
        try
        {
            // 8 byte size header
            ulong size = await ReadSize(self, ct);
            // The length is checked before the buffer is allocated, so a huge value cannot force a
            // large allocation; 1048576 bytes is the largest header accepted.
            if (size > MaxSize)
            {
                return new Result<StHeader, StDeserializationError>(StDeserializationError.HeaderTooLarge);
            }

            // size bytes should contain json string header
            byte[] jsonBytes = new byte[size];
            await ReadAtLeast(self, jsonBytes, ct);
            JsonObject jsonObject = JsonSerializer.Deserialize<JsonObject>(jsonBytes) ?? throw new JsonException();
            StHeader header = new StHeader
            {
                Tensors = new Dictionary<string, StTensorDef>(),
                Metadata = new Dictionary<string, string>(),
                OriginBytes = MakeOriginBytes(size, jsonBytes),
            };


            foreach (var (keyname, objnode) in jsonObject)
            {
                // The __metadata__ entry is not a tensor, so it is skipped here.
                if (keyname == "__metadata__")
                {
                    continue;
                }

                var tensor = JsonSerializer.Deserialize<StTensorDef>(objnode);
                header.Tensors[keyname] = tensor;
            }

            return new Result<StHeader, StDeserializationError>(header);
        }
        catch (JsonException)
        {
            return new Result<StHeader, StDeserializationError>(StDeserializationError.InvalidJson);
        }
    }

    private static byte[] MakeOriginBytes(ulong size, byte[] jsonBytes)
    {
        byte[] bytes = new byte[checked(8UL + size)];
        BitConverter.TryWriteBytes(bytes, size);
        jsonBytes.CopyTo(bytes.AsMemory(8));
        return bytes;
    }

    /// <summary>
    /// ReadAsync may return fewer bytes than requested, so this loops until the buffer is full and
    /// treats a zero-byte read as a truncated stream.
    /// </summary>
    private static async ValueTask ReadAtLeast(Stream stream, Memory<byte> buffer, CancellationToken ct)
    {
        int bytesRead = 0;
        while (bytesRead < buffer.Length)
        {
            int read = await stream.ReadAsync(buffer.Slice(bytesRead, buffer.Length - bytesRead), ct);
            if (read == 0)
            {
                throw new EndOfStreamException();
            }
            bytesRead += read;
        }
    }

    private static async ValueTask<ulong> ReadSize(Stream stream, CancellationToken ct)
    {
        byte[] buffer = new byte[8];
        await ReadAtLeast(stream, buffer, ct);
        return BitConverter.ToUInt64(buffer);
    }
}
