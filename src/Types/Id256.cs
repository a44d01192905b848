/*
 * Value type for a 256-bit identifier held as four ulongs, with A most significant in the hex
 * form, and with field-wise equality and hashing. It can be built from 32 bytes or from 64 hex
 * digits, and it prints as 64 uppercase hex digits.
 */
using System;

namespace Elnebex.Lib.Types;

public readonly struct Id256 : IEquatable<Id256>
{
    public readonly ulong A;
    public readonly ulong B;
    public readonly ulong C;
    public readonly ulong D;

    public Id256(ulong a, ulong b, ulong c, ulong d)
    {
        A = a;
        B = b;
        C = c;
        D = d;
    }

    public static Id256 FromBytes(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length != 32)
        {
            throw new ArgumentException("Byte array must be 32 bytes long.", nameof(bytes));
        }

        // BitConverter reads each 8-byte slice in platform byte order, so on little-endian
        // machines the hex form of the result is not the input bytes in order.
        var high = BitConverter.ToUInt64(bytes.Slice(0, 8));
        var highMid = BitConverter.ToUInt64(bytes.Slice(8, 8));
        var lowMid = BitConverter.ToUInt64(bytes.Slice(16, 8));
        var low = BitConverter.ToUInt64(bytes.Slice(24, 8));

        return new Id256(high, highMid, lowMid, low);
    }

    public static Id256 FromHex(string hex)
    {
        if (hex.Length != 64)
        {
            throw new ArgumentException("Hex string must be 64 characters long.", nameof(hex));
        }

        // Each 16-digit chunk is parsed most significant digit first, and malformed chunks make
        // Convert throw FormatException. For a valid input, ToHex returns the same digits in
        // uppercase.
        var high = Convert.ToUInt64(hex.Substring(0, 16), 16);
        var highMid = Convert.ToUInt64(hex.Substring(16, 16), 16);
        var lowMid = Convert.ToUInt64(hex.Substring(32, 16), 16);
        var low = Convert.ToUInt64(hex.Substring(48, 16), 16);

        return new Id256(high, highMid, lowMid, low);
    }

    public bool Equals(Id256 other) =>
        A == other.A && B == other.B && C == other.C && D == other.D;

    public override bool Equals(object? obj) =>
        obj is Id256 other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(A, B, C, D);

    public static bool operator ==(Id256 left, Id256 right) => left.Equals(right);

    public static bool operator !=(Id256 left, Id256 right) => !left.Equals(right);
    
    public override string ToString()
    {
        return ToHex();
    }

    public string ToHex()
    {
        return $"{A:X16}{B:X16}{C:X16}{D:X16}";
    }
}
