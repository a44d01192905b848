/*
 * The errors DeserializeSafetensors returns: a header length above MaxSize, or a header that is
 * not valid JSON.
 */
namespace Elnebex.Lib.Safetensors;

public enum StDeserializationError
{
    HeaderTooLarge,
    InvalidJson,
}
