/*
 * Tests Retrier.RunProcessing with a task whose Body receives the zero-based attempt number. A
 * retriable exception followed by a success returns the result. Any other exception is rethrown
 * after one run. A result that keeps failing is retried until MaxRetries and then raises
 * WrongResultException. Cancelling the token stops the runs after the first.
 */
using Elnebex.Web.Client.ProcessingTasks;

namespace Elnebex.Lib.Tests;

[Collection("Console")]
public class RetrierTests
{
    /// <summary>
    /// Runs Body with the attempt's number; retries TimeoutException and negative results.
    /// </summary>
    private class TestTask : IProcessingTask<int>
    {
        public required Func<int, int> Body { get; init; }
        public int Runs { get; private set; }

        /// <summary>
        /// Runs++ hands Body the count from before the increment, so the first attempt gets 0.
        /// </summary>
        public Task<int> Run() => Task.FromResult(Body(Runs++));

        public bool ShouldRetryOnResult(int result) => result < 0;

        public bool ShouldRetryOnException(Exception exception) => exception is TimeoutException;
    }

    /// <summary>
    /// Short delays keep the tests fast. With MaxRetries 3 there are three runs in all, as
    /// wrong.Runs shows.
    /// </summary>
    private static readonly Retrier Retrier = new(new RetryParameters
    {
        MaxRetries = 3,
        InitialDelay = TimeSpan.FromMilliseconds(2),
        MaxDelay = TimeSpan.FromMilliseconds(5),
    });

    [Fact]
    public async Task RunProcessing_RetriesThenReturns()
    {
        var task = new TestTask { Body = n => n == 0 ? throw new TimeoutException() : 7 };

        Assert.Equal(7, await Retrier.RunProcessing(task, CancellationToken.None));
        Assert.Equal(2, task.Runs);
    }

    [Fact]
    public async Task RunProcessing_FailurePaths()
    {
        var fatal = new TestTask { Body = _ => throw new InvalidOperationException() };
        await Assert.ThrowsAsync<InvalidOperationException>(() => Retrier.RunProcessing(fatal, CancellationToken.None));
        Assert.Equal(1, fatal.Runs);

        var wrong = new TestTask { Body = _ => -1 };
        var exception = await Assert.ThrowsAsync<WrongResultException>(() => Retrier.RunProcessing(wrong, CancellationToken.None));
        Assert.Equal(-1, exception.Result);
        Assert.Equal(3, wrong.Runs);

        using var cancel = new CancellationTokenSource();
        // Body cancels the token during the first run and returns a result that would be retried,
        // so no second run happens.
        var cancelled = new TestTask { Body = _ => { cancel.Cancel(); return -1; } };
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Retrier.RunProcessing(cancelled, cancel.Token));
        Assert.Equal(1, cancelled.Runs);
    }
}
