using System;
using System.Security.Cryptography;

namespace Elnebex.Lib;

public static class SH
{
    // Initialization for Stacking Hash.
    private const string Init = "feUo8J4XDF7WhvnCFJgNz6s53gBBwRp/mtoCkRkkf8M8B5xFd2flLl/Qt1ag2i6Hz1r95aicxTlluQrsJs+Uug==";

    /// <summary>
    /// The result depends on the input's SHA-512, on the nonce and on Init. Changing Init or the
    /// XOR order changes every stored hash.
    /// </summary>
    public static string Calculate(Span<byte> input, Guid nonce)
    {
        // Obtain initialisation vector.
        var iv = Convert.FromBase64String(Init);
        // Apply SHA2 to input.
        var hash = SHA512.HashData(input);
        // Convert nonce to byte array.
        var nonceBytes = nonce.ToByteArray();
        // XOR IV with SHA2 output.
        for (var i = 0; i < iv.Length; i++)
        {
            // The IV must not be longer than 64 bytes, the SHA-512 length, or this indexing
            // throws.
            iv[i] ^= hash[i];
        }

        // XOR IV with nonce bytes.
        for (var i = 0; i < nonceBytes.Length; i++)
        {
            // Only the first 16 bytes of the IV get the nonce mixed in.
            iv[i] ^= nonceBytes[i];
        }

        // Apply SHA2.
        // And convert to base 64.
        return Convert.ToBase64String(SHA512.HashData(iv));
    }
}
