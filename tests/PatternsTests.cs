/*
 * Tests the diffusion requests Text2Image, Image2Image, Inpainting and Upscale through Validate,
 * ComputeCost, SetFree and Trim. It also tests the BaseDiffusion helpers and the model metadata
 * lookup. Uploads are PNGs built in memory by Png, so the size checks run on real image data.
 */
using Elnebex.Lib.Patterns;
using Microsoft.AspNetCore.Http;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Diagnostics;
using SixLabors.ImageSharp.PixelFormats;

namespace Elnebex.Lib.Tests;

public class PatternsTests
{
    /// <summary>
    /// Builds a PNG upload of the given size. The image is disposed once it is saved, while the
    /// stream stays open as the form file's content.
    /// </summary>
    private static IFormFile Png(int width, int height)
    {
        var stream = new MemoryStream();
        using (var image = new Image<Rgb24>(width, height))
        {
            image.SaveAsPng(stream);
        }

        return new FormFile(stream, 0, stream.Length, "image", "image.png");
    }

    [Fact]
    public void Text2Image_ValidatesPricesAndTrims()
    {
        // Validate corrects instead of rejecting here: width 1001 becomes 1000, height 100 becomes
        // 320, and the unknown sampler "euler" becomes "dpm".
        var clamped = new Text2Image { prompt = "a cat", width = 1001, height = 100, sampler = "euler" };
        Assert.True(clamped.Validate());
        Assert.Equal((1000, 320), (clamped.width, clamped.height));
        Assert.Equal("dpm", clamped.sampler);

        var request = new Text2Image { prompt = "a cat", steps = 16 };
        Assert.True(request.Validate());
        ModelMetadataCollection.TryGetModelMetadata(ModelMetadataCollection.Models.generic, request.model, out var metadata);
        // No size is given, so the default model's metadata fills in 512x512.
        request.SetDefaultResolution(metadata);
        Assert.Equal((512, 512), (request.width, request.height));
        // 512*512*16*10 = 41,943,040, and dividing by 2^20 gives 40 credits. Setting upscale to 2
        // adds a further charge.
        Assert.Equal(40, request.ComputeCost());
        request.upscale = 2;
        Assert.True(request.ComputeCost() > 40);

        request.steps = 30;
        // SetFree brings the request into the free tier instead of refusing it: 30 steps drop to
        // 16 and upscale is cleared.
        Assert.True(request.SetFree());
        Assert.Equal(16, request.steps);
        Assert.Null(request.upscale);

        var trimmed = request.Trim();
        Assert.Equal("a cat", trimmed["prompt"]);
        Assert.Equal("512", trimmed["width"]);
        Assert.Equal("512", trimmed["height"]);
        Assert.Equal("stablediffusion_1_5", trimmed["model"]);
        Assert.Equal("dpm", trimmed["sampler"]);
        // Properties that are null, here negative_prompt and the cleared upscale, are left out of
        // Trim, and the model appears by its name.
        Assert.DoesNotContain("negative_prompt", trimmed.Keys);
        Assert.DoesNotContain("upscale", trimmed.Keys);
    }

    [Fact]
    public void Image2Image_UsesClampedUploadSize()
    {
        // The 2000x1000 upload is scaled so its long side is 1024, keeping the 2:1 ratio, which
        // gives 1024x512. Both the price and the trimmed size use this clamped size rather than
        // the file's size.
        var request = new Image2Image { prompt = "a cat", steps = 16, init_image = Png(2000, 1000) };
        Assert.True(request.Validate());
        Assert.Equal(Func.CostFunctions.ComputeDiffusionUpscaleCost(1024, 512, 16, 1), request.ComputeCost());
        var trimmed = request.Trim();
        Assert.Equal(("1024", "512"), (trimmed["width"], trimmed["height"]));
        Assert.DoesNotContain("init_image", trimmed.Keys);
        // At 1024x512 the request cannot be made free, but a 512x512 upload can be, even without a
        // prompt.
        Assert.False(request.SetFree());

        Assert.True(new Image2Image { init_image = Png(512, 512) }.SetFree());
    }

    [Fact]
    public void Inpainting_ChecksMaskAndSampler()
    {
        // A mask whose size differs from the init image fails validation.
        var mismatched = new Inpainting { init_image = Png(512, 512), mask_image = Png(320, 320) };
        Assert.False(mismatched.Validate());

        var request = new Inpainting { prompt = "a cat", sampler = "k_lms", init_image = Png(512, 512), mask_image = Png(512, 512) };
        // For inpainting, k_lms is replaced by ddim. Neither image is included in Trim, and the
        // model defaults to the inpainting model.
        Assert.True(request.Validate());
        Assert.Equal("ddim", request.sampler);
        var trimmed = request.Trim();
        Assert.DoesNotContain("init_image", trimmed.Keys);
        Assert.DoesNotContain("mask_image", trimmed.Keys);
        Assert.Equal("stablediffusion_inpaint_1", trimmed["model"]);
    }

    [Fact]
    public void Upscale_LimitsSizeAndFreeTier()
    {
        // The count of undisposed ImageSharp allocations is saved, so the last assert can check
        // that no image loaded below is left undisposed, including on failed checks.
        var undisposed = MemoryDiagnostics.TotalUndisposedAllocationCount;
        // A width of 2049 is over the size limit, so Validate fails.
        Assert.False(new Upscale { image = Png(2049, 8) }.Validate());

        var request = new Upscale { image = Png(768, 768) };
        Assert.True(request.Validate());
        // 36 credits equals ComputeUpscaleCost(768, 768, 2): 2,359,296 output pixels divided by
        // 65,536.
        Assert.Equal(36, request.ComputeCost());
        Assert.True(request.SetFree());
        Assert.Empty(request.Trim());

        // 769 wide is over the free limit, while 768 passed above.
        Assert.False(new Upscale { image = Png(769, 8) }.SetFree());
        Assert.Equal(undisposed, MemoryDiagnostics.TotalUndisposedAllocationCount);
    }

    [Fact]
    public void BaseDiffusion_Helpers()
    {
        // Image2Base64 returns a base64 PNG resized so its long side is 1024. 1000x2004 scales to
        // about 511x1024, and the width comes out as 504, a multiple of 8.
        var png = Convert.FromBase64String(BaseDiffusion.Image2Base64(Png(1000, 2004)));
        using (var image = Image.Load(png))
        {
            Assert.Equal((504, 1024), (image.Width, image.Height));
        }

        // At 512x512, the computed step count equals FreeSteps.
        Assert.Equal(BaseDiffusion.FreeSteps, BaseDiffusion.ComputeStepsFromResolution(512, 512));
        Assert.False(new Text2Image { upscale = 3 }.Validate());
    }

    [Fact]
    public void ModelMetadataCollection_FindsModels()
    {
        var models = ModelMetadataCollection.Models;
        Assert.Equal(512, models.Get(models.DefaultGeneric.ToString()).size);
        Assert.True(models.Get(models.DefaultInpaint.ToString()).@default);
        // An unknown model name still returns true, and the out value is the shared
        // DefaultMetadata instance.
        Assert.True(ModelMetadataCollection.TryGetModelMetadata(models.generic, "unknown", out var metadata));
        Assert.Same(ModelMetadataCollection.DefaultMetadata, metadata);
    }
}
