using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Elnebex.Func;

namespace Elnebex.Lib.Patterns
{
    /// <summary>
    /// Draw an image from a text prompt.
    /// </summary>
    public class Text2Image : BaseDiffusion, IApiInput
    {

        public override string ToString()
        {
            return $"Text2Image(\"{prompt}\")";
        }

        /// <summary>
        /// A description of the subject to be drawn.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [DefaultValue("an astronaut riding a horse, digital art, epic lighting, highly-detailed masterpiece trending HQ")]
        public string prompt { get; set; }

        /// <summary>
        /// A description of what <b>not</b> to draw.
        /// </summary>
        public string negative_prompt { get; set; }
        
        /// <summary>
        /// The desired width of the output image. If unset, then the width of
        /// the model is used. Specify this field to adjust the aspect ratio.
        /// </summary>
        [Range(320, 1024)]
        public int? width { get; set; }
        
        /// <summary>
        /// The desired height of the output image. If unset, then the height of
        /// the model is used. Specify this field to adjust the aspect ratio.
        /// </summary>
        [Range(320, 1024)]
        public int? height { get; set; }


        /// <summary>
        /// Specifies which Stable Diffusion model will be used.
        /// </summary>
        [DefaultValue(DiffusionModels.stablediffusion_1_5)]
        public DiffusionModels? model { get; set; } = DiffusionModels.stablediffusion_1_5;

        /// <summary>
        /// An empty or missing prompt becomes the empty string, and width and height are clamped
        /// before the base checks run.
        /// </summary>
        public override bool Validate()
        {
            if ((prompt == null) || (prompt == string.Empty))
                prompt = "";

            width = ClampResolution(width);
            height = ClampResolution(height);
            
            return base.Validate();
        }

        /// <summary>
        /// width and height must already be set, by Validate or SetDefaultResolution; a null value
        /// throws here.
        /// </summary>
        public override long ComputeCost()
        {
            return Elnebex.Func.CostFunctions.ComputeDiffusionUpscaleCost(
                width.Value, height.Value, steps, upscale ?? 1);
        }

        public override bool SetFree()
        {
            width = ClampResolution(width);
            height = ClampResolution(height);

            // 270336 is 512*528. Anything over that pixel count falls back to 512x512 rather than
            // keeping the requested aspect ratio.
            if (width * height > 270336)
                width = height = 512;

            // Free runs are kept between 10 and 16 steps, so a request for 4 steps becomes 10.
            steps = Math.Clamp(steps, 10, 16);

            return base.SetFree();
        }

        /// <summary>
        /// Model size fills only unset sides, so 768 for one side and null for the other gives 768
        /// by model.size.
        /// </summary>
        public void SetDefaultResolution(OldModelMetadata model)
        {
            width ??= model.size;
            height ??= model.size;
        }

        public override Dictionary<string, string> Trim()
        {
            return ObjConversionExt.ObjToDict(this);
        }

        
    }
}
