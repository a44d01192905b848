/*
 * Copies a safetensors stream only if its parsed header passes the validator, sending the original
 * header bytes first and then the rest of the input. A parse failure or a rejected header writes
 * nothing and returns false.
 */
using System.IO.Pipelines;

namespace Elnebex.Lib.Safetensors;

public class StUtils
{
    public static async ValueTask<bool> CopyToIfValid(Predicate<StHeader> headerValidator, Stream input, Stream output,
        CancellationToken ct)
    {
        var result = await input.DeserializeSafetensors(ct);
        return await result.HandleAsync(async header =>
            {
                if (headerValidator(header))
                {
                    await header.WriteOriginalBytesAsync(output, ct);
                    await input.CopyToAsync(output, ct);
                    return true;
                }
                return false;
            },
            async _ => false
            );
    }
}
