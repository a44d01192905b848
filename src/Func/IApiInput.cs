namespace Elnebex.Func;

/// <summary>
/// A request the service takes: checked, priced and passed on as plain parameters.
/// </summary>
public interface IApiInput
{
    /// <summary>
    /// Checks the request and corrects what can be corrected; false rejects it.
    /// </summary>
    bool Validate();

    /// <summary>
    /// The price of the request, in credits.
    /// </summary>
    long ComputeCost();

    /// <summary>
    /// Brings the request within the free tier; false when it cannot be run for free.
    /// </summary>
    bool SetFree();

    /// <summary>
    /// The request's parameters, by name, as they are passed on for processing.
    /// </summary>
    Dictionary<string, string> Trim();
}
