/*
 * Produces random Guid and unsigned integer values by filling a stack buffer of the value's size
 * with bytes from RandomNumberGenerator and reinterpreting those bytes. The integer variants go
 * through BitConverter, so byte order follows the platform.
 */
using System;
using System.Security.Cryptography;

namespace Elnebex.Lib;

public static class CsprngExt
{
    public static Guid NewGuid()
    {
        Span<byte> data = stackalloc byte[16];
        RandomNumberGenerator.Fill(data);
        // All 16 bytes are random, so the Guid's version and variant bits carry no fixed value.
        return new Guid(data);
    }
    
    public static ulong NewUInt64()
    {
        Span<byte> data = stackalloc byte[8];
        RandomNumberGenerator.Fill(data);
        return BitConverter.ToUInt64(data);
    }
    
    public static uint NewUInt32()
    {
        Span<byte> data = stackalloc byte[4];
        RandomNumberGenerator.Fill(data);
        return BitConverter.ToUInt32(data);
    }
    
    public static ushort NewUInt16()
    {
        Span<byte> data = stackalloc byte[2];
        RandomNumberGenerator.Fill(data);
        return BitConverter.ToUInt16(data);
    }

    public static byte NewByte()
    {
        Span<byte> data = stackalloc byte[1];
        RandomNumberGenerator.Fill(data);
        return data[0];
    }
}
