/*
 * Sampler names, spelled exactly as they appear in a request's sampler field.
 */
namespace Elnebex.Lib.Patterns;

public enum Samplers
{
    dpm,
    ddim,
    k_lms,
}
