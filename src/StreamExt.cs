/*
 * Reads a stream from its current position to the end, as text or as bytes. The string methods
 * dispose their StreamReader, which also closes the passed stream; ReadToBytes leaves it open.
 */
using System.IO;
using System.Threading.Tasks;

namespace Elnebex.Lib;

public static class StreamExt
{
    public static string ReadToString(this Stream self)
    {
        using var reader = new StreamReader(self);
        return reader.ReadToEnd();
    }

    public static async Task<string> ReadToStringAsync(this Stream self)
    {
        using var reader = new StreamReader(self);
        return await reader.ReadToEndAsync();
    }

    public static byte[] ReadToBytes(this Stream self)
    {
        using var memStream = new MemoryStream();
        self.CopyTo(memStream);
        return memStream.ToArray();
    }
}
