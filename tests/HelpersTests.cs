/*
 * Tests small shared helpers: Result and OneOf, Id256 hex conversion, string and stream
 * extensions, random values, ThreadSafeCounters and the CivitSort labels. The class is in the
 * Console collection because one test replaces Console.Out. xUnit does not run tests in the same
 * collection in parallel, so no other test's console output lands in the captured writer.
 */
using System.Text;
using Elnebex.Lib.Civit;
using Elnebex.Lib.Types;

namespace Elnebex.Lib.Tests;

[Collection("Console")]
public class HelpersTests
{
    [Fact]
    public async Task Result_UnwrapAndHandle()
    {
        var ok = new Result<int, string>(5);
        var err = new Result<int, string>("broken");

        Assert.Equal(5, ok.Unwrap());
        // Unwrap on an error throws InvalidOperationException, and its message contains the error
        // value.
        Assert.Contains("broken", Assert.Throws<InvalidOperationException>(() => err.Unwrap()).Message);
        Assert.Equal("err broken", err.Handle(o => "ok", e => "err " + e));
        Assert.Equal(6, await ok.HandleAsync(o => ValueTask.FromResult(o + 1), e => throw new Exception()));
        // Only the handler for the side that is held gets called; the other handler would throw.
        Assert.Equal(-1, await err.HandleAsync(o => throw new Exception(), e => ValueTask.FromResult(-1)));
    }

    [Fact]
    public void OneOf_ReturnsHeldType()
    {
        var value = new OneOf<string, Exception>("held");

        Assert.Equal("held", value.AsT1);
        Assert.Null(value.AsT2);
    }

    [Fact]
    public void Id256_HexRoundTripAndLengths()
    {
        var hex = "00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff";

        var id = Id256.FromHex(hex);

        // ToHex returns upper case, while FromHex accepts either case. Hex that is too short, or
        // fewer than 32 bytes, throws ArgumentException.
        Assert.Equal(hex.ToUpperInvariant(), id.ToHex());
        Assert.True(id == Id256.FromHex(hex.ToUpperInvariant()));
        Assert.Throws<ArgumentException>(() => Id256.FromHex("00"));
        Assert.Throws<ArgumentException>(() => Id256.FromBytes(new byte[31]));
    }

    [Fact]
    public void StringExt_Helpers()
    {
        var sha = new string('a', 32) + new string('F', 32);
        // Surrounding whitespace is trimmed and the mixed case is kept. Dropping one character (63
        // left) or putting in the non-hex "g" gives null.
        Assert.Equal(sha, $"  {sha}\n".GetSha256HexFrom());
        Assert.Null(sha[1..].GetSha256HexFrom());
        Assert.Null(("g" + sha[1..]).GetSha256HexFrom());

        // The result is the start and length of the trimmed text: "a" is at index 2 and "a b" is 3
        // long. All-whitespace text gives (0, 0).
        Assert.Equal((2, 3), "  a b ".TrimIndex());
        Assert.Equal((0, 0), " \t ".TrimIndex());

        // "  a b!!" becomes "a_b_": the leading spaces are dropped, and the inner space and the
        // "!!" each turn into one "_". maxLen cuts "abcdef" to "abc".
        Assert.Equal("a_b_", "  a b!!".Sanitize());
        Assert.Equal("abc", "abcdef".Sanitize(maxLen: 3));
        // Capitalize upper-cases only the first letter, so the underscore stays.
        Assert.Equal("Image_guidance", "image_guidance".Capitalize());
        Assert.Equal("aGk=", "hi".ToBase64());
    }

    [Fact]
    public void StreamExt_ReadsFromCurrentPosition()
    {
        var bytes = Encoding.UTF8.GetBytes("skip:rest");

        var stream = new MemoryStream(bytes) { Position = 5 };
        // Both readers start at the stream's current Position of 5, so "skip:" is not returned.
        Assert.Equal("rest"u8.ToArray(), stream.ReadToBytes());

        Assert.Equal("rest", new MemoryStream(bytes) { Position = 5 }.ReadToString());
    }

    [Fact]
    public void CsprngExt_ValuesDiffer()
    {
        Assert.NotEqual(CsprngExt.NewGuid(), CsprngExt.NewGuid());
        Assert.NotEqual(CsprngExt.NewUInt64(), CsprngExt.NewUInt64());
    }

    [Fact]
    public void ThreadSafeCounters_AddUpAcrossThreads()
    {
        var counters = new ThreadSafeCounters();

        // All 1000 parallel increments on one key must be counted, and Get on a key never
        // incremented returns 0.
        Parallel.For(0, 1000, _ => counters.Increment("b"));
        counters.Increment("a", 5);

        Assert.Equal(1000, counters.Get("b"));
        Assert.Equal(0, counters.Get("missing"));

        var output = new StringWriter();
        var console = Console.Out;
        // Display writes to Console.Out, so it is redirected here and restored in finally even if
        // Display throws.
        Console.SetOut(output);
        try
        {
            counters.Display();
        }
        finally
        {
            Console.SetOut(console);
        }

        var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        // Display prints one line per key, starting "name:", in key order: "a" comes first even
        // though "b" was added first.
        Assert.Equal(new[] { "a", "b" }, lines.Select(l => l.Split(':')[0]));
    }

    [Fact]
    public void CivitSort_Labels()
    {
        Assert.Equal("Highest Rated", CivitSort.HighestRated.ToSortString());
        Assert.Equal("Most Downloaded", CivitSort.MostDownloaded.ToSortString());
        Assert.Equal("Newest", CivitSort.Newest.ToSortString());
        // A value outside the enum throws ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => ((CivitSort)42).ToSortString());
    }
}
