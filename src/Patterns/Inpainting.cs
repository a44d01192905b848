using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Elnebex.Func;
using Microsoft.AspNetCore.Http;

namespace Elnebex.Lib.Patterns
{
    
    /// <summary>
    /// Erase part of an existing image, and redraw it.
    /// </summary>
    public class Inpainting : BaseDiffusion, IApiInput
    {
        /// <summary>
        /// A description of the subject to be drawn.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [DefaultValue("an astronaut riding a horse, digital art, highly-detailed masterpiece trending HQ")]
        public string prompt { get; set; }

        /// <summary>
        /// A description of what <b>not</b> to draw.
        /// </summary>
        public string negative_prompt { get; set; }
        
        /// <summary>
        /// The origin image. Its size must match the mask image.
        /// </summary>
        [Required]
        public IFormFile init_image { get; set; }

        /// <summary>
        /// A stencil for erasing part of the origin image. Its size must match
        /// the origin image.
        /// </summary>
        [Required]
        public IFormFile mask_image { get; set; }

        /// <summary>
        /// Specifies which Stable Diffusion inpainting model will be used.
        /// </summary>
        [DefaultValue(DiffusionInpaintingModels.stablediffusion_inpaint_1)]
        public DiffusionInpaintingModels? model { get; set; } = DiffusionInpaintingModels.stablediffusion_inpaint_1;

        /// <summary>
        /// Determines how much noise is added to the <see cref="init_image">origin
        /// image</see> for each step.
        /// </summary>
        [Range(0.0, 1.0)]
        [DefaultValue(0.8)]
        [Obsolete("new specialized inpainting models do not have a \"strength\" parameter")]
        public double strength { get; set; } = 0.8;

        /// <inheritdoc cref="IApiInput.Validate" />
        public override bool Validate()
        {
            // Base checks run first; if they fail, the images are never loaded.
            if (!base.Validate())
                return false;

            // the k_lms sampler is replaced by ddim.
            if (sampler == "k_lms")
                sampler = "ddim";
            
            // Both images go through the same clamping, so the size check compares the dimensions
            // the job will actually use, not the raw upload sizes.
            using var init = LoadClampedImage(init_image);
            using var mask = LoadClampedImage(mask_image);
            // Mismatched origin and mask sizes reject the request outright instead of resizing
            // either image.
            if (init.Width != mask.Width || init.Height != mask.Height)
                return false;

            return true;
        }

        /// <inheritdoc cref="IApiInput.ComputeCost" />
        public override long ComputeCost()
        {
            // Cost is priced on the clamped origin size, since inpainting output matches the
            // origin image. The upscale factor defaults to 1 when unset.
            using var init = LoadClampedImage(init_image);
            return Elnebex.Func.CostFunctions.ComputeDiffusionUpscaleCost(init.Width, init.Height, steps, upscale ?? 1);
        }

        /// <inheritdoc cref="IApiInput.SetFree" />
        public override bool SetFree()
        {
            // maximum number of pixels allowed for init_image
            const int MAX_INPAINTING_FREE_PIXELS = 512 * 512;

            // maximum amount of steps allowed for free generation
            const int MAX_INPAINTING_FREE_STEPS = 16;

            // Free jobs always run exactly 16 steps, even if fewer were requested.
            steps = MAX_INPAINTING_FREE_STEPS;

            using var init = LoadClampedImage(init_image);
            // Each side is limited to 512 (the square root of 512*512), so a 600x300 image is
            // refused even though its pixel count is under the limit.
            if (init.Width > (int)Math.Sqrt(MAX_INPAINTING_FREE_PIXELS) || init.Height > (int)Math.Sqrt(MAX_INPAINTING_FREE_PIXELS))
                return false;

            // Base free-tier rules run only after the inpainting size check has passed.
            return base.SetFree();
        }

        /// <inheritdoc cref="IApiInput.Trim" />
        public override Dictionary<string, string> Trim()
        {
            // convert object to a dictionary, skipping this pattern's exclusive
            // parameters.
            var dict = ObjConversionExt.ObjToDict(this, "init_image", "mask_image");

            // The image files are left out of the dictionary and replaced by their clamped
            // dimensions.
            using var init = LoadClampedImage(init_image);
            dict["width"] = init.Width.ToString();
            dict["height"] = init.Height.ToString();
            return dict;
        }
        
    }
}
