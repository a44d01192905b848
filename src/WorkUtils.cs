/*
 * Runs a proof-of-work search. The input is hashed once with SHA-512, then each nonce is written
 * in front of that digest and the 72 bytes are hashed again, until the folded 64-bit value of the
 * hash is at or below target. A lower target leaves fewer qualifying nonces.
 */
using System;
using System.Security.Cryptography;

namespace Elnebex.Lib;

public static class WorkUtils
{
    public static WorkOutput Search(
        Span<byte> input,
        ulong target,
        ulong startNonce = 0,
        ulong max = ulong.MaxValue)
    {
        Span<byte> buffer = stackalloc byte[8 + 64];
        var nonceBuffer = buffer[..8];
        var sha512Buffer = buffer.Slice(8);

        Span<byte> output = stackalloc byte[64];

        SHA512.HashData(input, sha512Buffer);

        var n = startNonce;
        // max is a count of nonces, turned here into an exclusive end that saturates at
        // ulong.MaxValue: with start 100 and max 50, nonces 100 to 149 are tried.
        max = max > ulong.MaxValue - startNonce ? ulong.MaxValue : max + startNonce;

        for (; n < max; n++)
        {
            BitConverter.TryWriteBytes(nonceBuffer, n);

            HashFunction(buffer, output);

            var hashValue = GetHashValue(output);
            if (hashValue > target)
            {
                continue;
            }

            return new WorkOutput
            {
                Found = true,
                Nonce = n,
                Hash = hashValue,
            };
        }

        // On failure, Nonce holds the exclusive end value that the loop reached.
        return new WorkOutput
        {
            Found = false,
            Nonce = n,
            Hash = 0,
        };
    }

    private static void HashFunction(
        Span<byte> buffer,
        Span<byte> output)
    {
        SHA512.HashData(buffer, output);
    }

    /// <summary>
    /// Folds a digest by XOR of its 8-byte words, read in platform byte order. The length must be a
    /// multiple of 8, or the final short slice makes BitConverter throw.
    /// </summary>
    public static ulong GetHashValue(Span<byte> hash)
    {
        ulong reducedHash = 0;
        for (var i = 0; i < hash.Length; i += 8)
        {
            reducedHash ^= BitConverter.ToUInt64(hash.Slice(i));
        }

        return reducedHash;
    }
}
