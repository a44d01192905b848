/*
 * Tests ElnebexJob's input helpers. ToTrimmedInput shortens long strings and byte arrays, shows
 * images by their size and turns numbers into text. TryGetInput reads keys that are present and
 * keys that are absent. GetRapidApiCreditsCost gives the same result for an amount and for its
 * negation.
 */
using Elnebex.Lib.Data;
using Elnebex.Lib.Interfaces;
using Elnebex.Lib.Objects.Functions;

namespace Elnebex.Lib.Tests;

public class ElnebexJobTests
{
    private class TestImage : IElnebexImage
    {
        public int Width => 640;
        public int Height => 480;
    }

    [Fact]
    public void ToTrimmedInput_ShortensLongValues()
    {
        var job = new ElnebexJob
        {
            Input = new ElnebexValueMap
            {
                ["prompt"] = new string('a', 150),
                ["data"] = new byte[150],
                ["image"] = new TestImage(),
                ["steps"] = 30,
            },
        };

        var trimmed = job.ToTrimmedInput();

        // 150 characters become the first 100 characters followed by "...", while the byte array
        // keeps its type and is cut to 100 bytes.
        Assert.Equal(new string('a', 100) + "...", trimmed["prompt"]);
        Assert.Equal(100, Assert.IsType<byte[]>(trimmed["data"]).Length);
        Assert.Equal("Image(640 x 480)", trimmed["image"]);
        Assert.Equal("30", trimmed["steps"]);

        Assert.True(job.TryGetInput("steps", out var steps));
        Assert.Equal(30, steps);
        // A missing key returns false and sets the out value to null.
        Assert.False(job.TryGetInput("missing", out var missing));
        Assert.Null(missing);
    }

    [Fact]
    public void GetRapidApiCreditsCost_RoundsUpAndIgnoresSign()
    {
        // 0.00012 and -0.00012 both cost 2 credits.
        Assert.Equal(2, new ElnebexJob { Amount = 0.00012m }.GetRapidApiCreditsCost());
        Assert.Equal(2, new ElnebexJob { Amount = -0.00012m }.GetRapidApiCreditsCost());
    }
}
