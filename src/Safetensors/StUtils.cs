using System.IO.Pipelines;

namespace Elnebex.Lib.Safetensors;

public class StUtils
{
    /// <summary>
    /// The header is consumed from input first, so output receives the original header bytes and
    /// then the rest of input, reproducing the file.
    /// </summary>
    public static async ValueTask<bool> CopyToIfValid(Predicate<StHeader> headerValidator, Stream input, Stream output,
        CancellationToken ct)
    {
        var result = await input.DeserializeSafetensors(ct);
        return await result.HandleAsync(async header =>
            {
                if (headerValidator(header))
                {
                    await header.WriteOriginalBytesAsync(output);
                    // These copies do not pass ct, so cancellation does not stop them.
                    await input.CopyToAsync(output);
                    return true;
                }
                return false;
            },
            async _ => false
            );
    }
}
