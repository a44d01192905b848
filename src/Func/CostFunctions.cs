namespace Elnebex.Func;

/// <summary>
/// Prices of the processing jobs, in credits, rounded up.
/// </summary>
public static class CostFunctions
{
    /// <summary>
    /// One credit per 65,536 output pixels; 768x768 with factor 2 gives 36.
    /// </summary>
    public static long ComputeUpscaleCost(int w, int h, int factor)
    {
        var pixels = (long)w * factor * h * factor;
        return (pixels + 65535) / 65536;
    }

    /// <summary>
    /// Ten credits per 2^20 pixel-steps, so 512x512 at 16 steps gives 40, plus the upscale cost
    /// when upscale is above 1.
    /// </summary>
    public static long ComputeDiffusionUpscaleCost(int w, int h, int steps, int upscale)
    {
        var cost = ((long)w * h * steps * 10 + 1048575) / 1048576;
        if (upscale > 1)
        {
            cost += ComputeUpscaleCost(w, h, upscale);
        }

        return cost;
    }
}
