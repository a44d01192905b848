namespace Elnebex.Lib;

/// <summary>
/// The outcome of WorkUtils.Search.
/// </summary>
public class WorkOutput
{
    public bool Found { get; set; }
    public ulong Nonce { get; set; }
    public ulong Hash { get; set; }
}
