using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Elnebex.Func;
using Microsoft.AspNetCore.Http;
using SixLabors.ImageSharp;

namespace Elnebex.Lib.Patterns
{
    /// <summary>
    /// Scales an image up by 2x.
    /// </summary>
    public class Upscale : BasePattern, IApiInput
    {
        /// <summary>
        /// The input image.
        /// <b>Cannot</b> be larger than 2048x2048.
        /// </summary>
        [Required]
        public IFormFile image { get; set; }
        
        /// <summary>
        /// Each method here reloads the image from the uploaded stream. Images larger than 2048 on
        /// either side are refused.
        /// </summary>
        public bool Validate()
        {
            using var stream = image.OpenReadStream();
            using var img = SixLabors.ImageSharp.Image.Load(stream);
            // max 2048x2048
            if (img.Width > 2048 || img.Height > 2048)
                return false;

            return true;
        }

        public long ComputeCost()
        {
            using var stream = image.OpenReadStream();
            using var img = SixLabors.ImageSharp.Image.Load(stream);

            // The cost is based on the input size with a fixed factor of 2.
            return CostFunctions.ComputeUpscaleCost(img.Width, img.Height, 2);
        }

        public bool SetFree()
        {
            // The free tier allows at most 768 on each side, well below the 2048 paid limit.
            using var stream = image.OpenReadStream();
            using var img = SixLabors.ImageSharp.Image.Load(stream);
            // must be at most 768x768 to use upscaler for free:
            if (img.Width > 768 || img.Height > 768)
                return false;
            
            return true;
        }

        /// <summary>
        /// No parameters are passed on for upscaling.
        /// </summary>
        public Dictionary<string, string> Trim()
        {
            return new Dictionary<string, string>
            {

            };
        }
    }
}
