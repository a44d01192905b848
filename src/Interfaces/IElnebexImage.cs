namespace Elnebex.Lib.Interfaces;

/// <summary>
/// An image handed in as a job's input value.
/// </summary>
public interface IElnebexImage
{
    int Width { get; }
    int Height { get; }
}
