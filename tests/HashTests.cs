/*
 * Tests that SH.Calculate hashes deterministically and depends on both of its inputs, and that
 * WorkUtils.Search either finds a nonce or reports where it stopped.
 */
namespace Elnebex.Lib.Tests;

public class HashTests
{
    [Fact]
    public void SH_Calculate_DependsOnInputAndNonce()
    {
        var input = "image bytes"u8.ToArray();
        var nonce = Guid.NewGuid();

        var hash = SH.Calculate(input, nonce);

        // The hash is base64 text that decodes to 64 bytes. The same input and nonce give the same
        // hash, and changing either one changes it.
        Assert.Equal(64, Convert.FromBase64String(hash).Length);
        Assert.Equal(hash, SH.Calculate(input, nonce));
        Assert.NotEqual(hash, SH.Calculate(input, Guid.NewGuid()));
        Assert.NotEqual(hash, SH.Calculate("other bytes"u8.ToArray(), nonce));
    }

    [Fact]
    public void WorkUtils_Search_FindsOrResumes()
    {
        var input = "challenge"u8.ToArray();
        const ulong target = ulong.MaxValue / 8;

        var found = WorkUtils.Search(input, target, startNonce: 100);

        Assert.True(found.Found);
        Assert.True(found.Nonce >= 100);
        Assert.True(found.Hash <= target);

        // A target of 0 is not met within 3 tries, so Nonce comes back as 103, the start of 100
        // plus the 3 nonces tried.
        var missed = WorkUtils.Search(input, 0, startNonce: 100, max: 3);

        Assert.False(missed.Found);
        Assert.Equal(103UL, missed.Nonce);
    }
}
