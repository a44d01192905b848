/*
 * The reasons CompareDefinition gives for rejecting another header: different tensor keys, or a
 * tensor that does not match.
 */
namespace Elnebex.Lib.Safetensors;

public enum StCompareError
{
    UnexpectedTensorKeys,
    TensorMismatch,
}
