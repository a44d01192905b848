/*
 * Model names for generation and for inpainting; Trim reports them by name.
 */
namespace Elnebex.Lib.Patterns;

public enum DiffusionModels
{
    stablediffusion_1_5,
}

public enum DiffusionInpaintingModels
{
    stablediffusion_inpaint_1,
}
