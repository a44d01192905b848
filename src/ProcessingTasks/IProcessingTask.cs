namespace Elnebex.Web.Client.ProcessingTasks;

/// <summary>
/// A unit of work that Retrier runs, and that tells which results and exceptions to retry on.
/// </summary>
public interface IProcessingTask<TOut>
{
    Task<TOut> Run();

    bool ShouldRetryOnResult(TOut result);

    bool ShouldRetryOnException(Exception exception);
}
