/*
 * Image-to-image request that adds prompt, model, strength and an uploaded init_image to the
 * shared diffusion settings. Cost, the free-tier check and the trimmed output each decode and
 * clamp the upload again through LoadClampedImage. All three therefore work from the same clamped
 * width and height.
 */
using Microsoft.AspNetCore.Http;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.IO.Pipelines;
using System.Net.Http.Json;
using Elnebex.Func;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.PixelFormats;
using System.Net.Http;
using System.Diagnostics.Metrics;
using System.Text.Json.Serialization;

namespace Elnebex.Lib.Patterns;

public class Image2Image: BaseDiffusion, IApiInput
{
    /// <summary>
    /// The prompt is required to be non-null but may be an empty string.
    /// </summary>
    [Required(AllowEmptyStrings = true)]
    [DefaultValue("an astronaut riding a horse, digital art, highly-detailed masterpiece trending HQ")]
    public string prompt { get; set; }


    [DefaultValue(DiffusionModels.stablediffusion_1_5)]
    public DiffusionModels? model { get; set; } = DiffusionModels.stablediffusion_1_5;

    public string? negative_prompt { get; set; }
    
    [Range(0, 1)]
    [DefaultValue(0.8)]
    public double strength { get; set; } = 0.8;

    [Required]
    public IFormFile init_image { get; set; }

    public override bool Validate() => base.Validate();
    
    
    public override long ComputeCost()
    {
        using var image = LoadClampedImage(init_image);
        int w = image.Width;
        int h = image.Height;

        return CostFunctions.ComputeDiffusionUpscaleCost(w, h, steps, upscale ?? 1);
    }

    /// <summary>
    /// Steps drop to FreeSteps before the size check, so they stay changed even when this returns
    /// false. A 1024x768 upload fails, while 512x512 passes.
    /// </summary>
    public override bool SetFree()
    {
        steps = FreeSteps;
        // w and h must be of dimension 512 or smaller
        using Image image = LoadClampedImage(init_image);
        if (image.Width > 512 || image.Height > 512) {
            return false;
        }
        return base.SetFree();
    }

    public override Dictionary<string, string> Trim()
    {
        // Width and height are taken from the clamped image, not from the original upload.
        var dict = this.ObjToDict(new[] { "init_image", "mask_image" });
        using var img = LoadClampedImage(init_image);
        dict["width"] = img.Width.ToString();
        dict["height"] = img.Height.ToString();
        return dict;
    }
}
