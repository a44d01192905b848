/*
 * Shared settings and image helpers for diffusion requests. Subclasses inherit steps, guidance,
 * seed, sampler and upscale, and they implement cost and trimming. Validate clamps or repairs
 * these settings in place and rejects only an upscale above 2, so it has to run before ComputeCost
 * or Trim relies on them. Uploaded images go through LoadClampedImage, which caps the longer side
 * at 1024 and rounds both sides down to multiples of 8. Image2Base64 and the subclasses reuse it,
 * so every path sees the same dimensions.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Net.Http.Json;
using Elnebex.Func;
using Microsoft.AspNetCore.Http;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Processing.Processors.Transforms;

namespace Elnebex.Lib.Patterns;

public abstract class BaseDiffusion : BasePattern, IApiInput
{
    public const int TargetFreeCredits = 40;
    public const int MaxResolution = 1024;
    public const int MinResolution = 320;
    public const int ModuloResolution = 8;

    public const int FreeSteps = 16;

    private static IResampler Sampler = LanczosResampler.Lanczos3;

    [DefaultValue(30)]
    [Range(10, 150)]
    public int steps { get; set; } = 30;

    [DefaultValue(8)]
    [Range(-20, 20)]
    public float guidance { get; set; } = 8;

    [Range(0, uint.MaxValue)]
    public uint? seed { get; set; } = null;

    [DefaultValue("dpm")]
    public string sampler { get; set; } = "dpm";

    [DefaultValue(1)]
    public int? upscale { get; set; } = 1;

    public abstract long ComputeCost();

    public abstract Dictionary<string, string> Trim();

    /// <summary>
    /// The caller owns the returned image and must dispose it; the decoded original is disposed
    /// here after it is cloned to 24-bit RGB. For example, 1000x333 needs no clamping but rounds
    /// down to 1000x328, so it is resized. A resize happens only when the size has changed.
    /// </summary>
    public static Image LoadClampedImage(IFormFile file) {
        using var stream = file.OpenReadStream();
        using var loaded = Image.Load(stream);
        var image = loaded.CloneAs<SixLabors.ImageSharp.PixelFormats.Rgb24>();
        var dim = image.Size();
        if (dim.Width > MaxResolution || dim.Height > MaxResolution)
        {
            dim = GetClampedSize(dim);
        }

        // round down to multiples of 8
        dim = new Size(dim.Width - (dim.Width % ModuloResolution), dim.Height - (dim.Height % ModuloResolution));
        if (dim != image.Size()){
            image.Mutate(context =>
            {
                context.Resize(dim.Width, dim.Height, Sampler);
            });
        }
        return image;
    }

    public static Size GetClampedSize(Size input)
    {
            // For example, 600x1500 has a ratio of 0.4, so the height becomes 1024 and the width
            // rounds from 409.6 to 410; LoadClampedImage then trims that width to 408.
            var aspectRatio = (double)input.Width / input.Height;
            if (input.Width <= input.Height)
            {
                // height is constrained
                return new Size((int)Math.Round(aspectRatio * MaxResolution), MaxResolution);
            }
            else
            {
                return new Size(MaxResolution, (int)Math.Round(MaxResolution / aspectRatio));
            }
    }

    // return the provided file contents, but adjusted for maximum clamping
    public static string Image2Base64(IFormFile imgFile)
    {
        using var image = LoadClampedImage(imgFile);
        var stream = new MemoryStream();
        IImageEncoder encoder = new PngEncoder() { ColorType = PngColorType.Rgb };
        image.Save(stream, encoder);
        return Convert.ToBase64String(stream.ToArray());
    }

    /// <summary>
    /// Tries every step count from 2 to 50 and keeps the largest one whose cost at upscale 1 stays
    /// within TargetFreeCredits. If none fits, it returns 1.
    /// </summary>
    public static int ComputeStepsFromResolution(int w, int h)
    {
        int correctSteps = 1;
        for (int steps = 2; steps <= 50; steps++)
        {
            var cost = CostFunctions.ComputeDiffusionUpscaleCost(w, h, steps, 1);
            if (cost <= TargetFreeCredits)
            {
                correctSteps = steps;
            }
        }

        return correctSteps;
    }

    public virtual bool Validate()
    {
        steps = Math.Clamp(steps, 10, 150);
        guidance = Math.Clamp(guidance, -20, 20);
        // A missing seed gets a random one; the cast keeps only the low 32 bits of the 64-bit
        // value.
        seed ??= (uint)Random.Shared.NextInt64();

        if (Enum.TryParse<Samplers>(sampler, out var correctSampler))
        {
            sampler = correctSampler.ToString();
        }
        else
        {
            sampler = Samplers.dpm.ToString();
        }

        // A null upscale stays null, which is what SetFree leaves behind, and Image2Image costs it
        // as 1.
        if (upscale != null)
        {
            if (upscale <= 1)
            {
                upscale = 1;
            }
            else if (upscale > 2)
            {
                return false;
            }
        }

        return true;
    }

    public virtual bool SetFree()
    {
        upscale = null;
        return true;
    }

    public static int? ClampResolution(int? input)
    {
        if (input is null)
        {
            return null;
        }

        // Integer division followed by multiplication rounds down to a multiple of 8: 1001 gives
        // 1000, 100 becomes 320, and 2000 becomes 1024.
        return Math.Clamp(input.Value, MinResolution, MaxResolution) / ModuloResolution * ModuloResolution;
    }
}
