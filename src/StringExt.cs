using System;
using System.Collections.Generic;
using System.Text;

namespace Elnebex.Lib;

public static class StringExt
{
    public const string LowerAlphabet = "abcdefghijklmnopqrstuvwxyz";
    public const string UpperAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    public const string Digits = "0123456789";
    
    public static bool IsHexCharacter(this char self)
    {
        return self is >= '0' and <= '9' || self is >= 'a' and <= 'f' || self is >= 'A' and <= 'F';
    }

    public static bool IsHex(this string self)
    {
        foreach (var c in self)
        {
            if (c.IsHexCharacter() == false)
            {
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Returns the trimmed string only if it has exactly 64 hex digits, in either case; otherwise
    /// null.
    /// </summary>
    public static string? GetSha256HexFrom(this string? self)
    {
        if (self == null)
        {
            return null;
        }

        self = self.Trim();
        if (self.Length != 64)
        {
            return null;
        }

        if (!self.IsHex())
        {
            return null;
        }

        return self;
    }

    private static readonly ISet<char> SaneChars = new HashSet<char>(LowerAlphabet + UpperAlphabet + Digits + "_");
    
    /// <summary>
    ///   <para>
    ///   Trim the given string from both ends (whitespaces), and return the (offset, count) of the resulting string.
    /// </para>
    /// </summary>
    public static (int, int) TrimIndex(this string s)
    {
        var start = 0;
        var stop = s.Length - 1;

        // For an empty or all-whitespace string, start goes past stop and the method returns (0,
        // 0).
        while (start < s.Length && char.IsWhiteSpace(s[start]))
        {
            start++;
        }

        while (stop >= 0 && char.IsWhiteSpace(s[stop]))
        {
            stop--;
        }

        if (stop < start)
        {
            // String is entirely white space.
            return (0, 0);
        }

        return (start, stop - start + 1);
    }
    
    /// <summary>
    /// Keeps ASCII letters, digits and '_'. A run of other characters turns into one replacement,
    /// and only after a kept character, so "  a b!!" gives "a_b_".
    /// </summary>
    public static string Sanitize(this string s, char replacement = '_', int maxLen = 100)
    {
        var sb = new StringBuilder(s.Length);
        var pendingAppend = false;
        foreach (var c in s)
        {
            // Checked before each append, so the output is at most maxLen characters long.
            if (sb.Length >= maxLen)
            {
                break;
            }
        
            if (SaneChars.Contains(c))
            {
                sb.Append(c);
                pendingAppend = true;
                continue;
            }
        
            if (!pendingAppend)
            {
                continue;
            }

            sb.Append(replacement);
            pendingAppend = false;
        }
        
        return sb.ToString();
    }

    /// <summary>
    ///   <para>
    ///     Returns a new string with the first character capitalized, or the same string as passed in.
    ///     If the string is null or empty then it will be returned unchanged.
    ///   </para>
    /// </summary>
    public static string? Capitalize(this string? s)
    {
        if (s == null || s.Length == 0)
        {
            return s;
        }

        if (s.Length == 1)
        {
            return s.ToUpperInvariant();
        }

        return char.ToUpperInvariant(s[0]) + s.Substring(1);
    }

    /// <summary>
    ///   <para>
    ///     Convert a string to Base-64.
    ///   </para>
    /// </summary>
    public static string? ToBase64(this string? s)
    {
        if (s == null)
        {
            return null;
        }

        var bytes = Encoding.UTF8.GetBytes(s);
        return Convert.ToBase64String(bytes);
    }

    public static byte[] ToUtf8Bytes(this string s)
    {
        return Encoding.UTF8.GetBytes(s);
    }

}
