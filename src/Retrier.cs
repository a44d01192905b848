/*
 * Runs an IProcessingTask repeatedly with capped exponential backoff and random jitter, as set by
 * RetryParameters. After each attempt the task itself decides, from its result or its exception,
 * whether another attempt is needed. A result it rejects is wrapped in WrongResultException, so
 * the last failure can be rethrown once attempts run out. Progress is written to the console.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Elnebex.Web.Client.ProcessingTasks;

namespace Elnebex.Lib;

public class RetryParameters
{
    public static RetryParameters DefaultNetwork => new();
    /// <summary>
    /// MaxRetries counts attempts, not extra retries, so this preset runs the task once.
    /// </summary>
    public static RetryParameters DefaultOnce => new()
    {
        MaxRetries = 1,
    };

    public static RetryParameters DefaultInfinite => new()
    {
        MaxRetries = int.MaxValue,
    };

    public int MaxRetries { get; set; } = 10;

    public TimeSpan InitialDelay { get; set; } = TimeSpan.FromSeconds(1);

    public TimeSpan MaxDelay { get; set; } = TimeSpan.FromSeconds(10);

    public double DelayMultiplier { get; set; } = 1.5;

    public double DelayJitter { get; set; } = 0.1;
}

public class WrongResultException : Exception
{
    public WrongResultException(object? result)
    {
        Result = result;
    }

    public object? Result { get; set; }
}

public class Retrier
{
    private readonly RetryParameters _parameters;
    private readonly Random _random = new();

    public Retrier(RetryParameters parameters)
    {
        _parameters = parameters;
    }

    public async Task<TOut> RunProcessing<TOut>(IProcessingTask<TOut> task, CancellationToken cancel)
    {
        var delay = _parameters.InitialDelay;
        Exception? lastException = null;
        var count = 0;
        // Cancellation is checked only here, between attempts; task.Run is not given the token.
        while (count < _parameters.MaxRetries && !cancel.IsCancellationRequested)
        {
            Console.WriteLine($"Try #{count}: {task.GetType().Name}");

            try
            {
                // Run the task.
                var result = await task.Run();

                // Collect outputs.
                var retry = task.ShouldRetryOnResult(result);
                
                Console.WriteLine($"Return: retry={retry}, result={result}");

                // Break flow and return result if the task succeeded.
                if (retry == false)
                {
                    return result;
                }

                // Update last retrieved exception.
                lastException = new WrongResultException(result);
            }
            catch (Exception e)
            {
                // Update last retrieved exception.
                lastException = e;

                // Ask the task for retrying.
                var retry = task.ShouldRetryOnException(e);

                Console.WriteLine($"Exception: retry={retry}, exception={e.GetType().Name} ({e.Message})");

                // Break flow and re-throw if the task should not retry.
                if (retry == false)
                {
                    // A plain throw keeps the original stack trace.
                    throw;
                }
            }

            // DelayOrCancel returns early on cancellation instead of throwing, so the loop ends at
            // the next condition check.
            await DelayOrCancel(ApplyJitter(delay), cancel);
            delay = GetNextDelay(delay);
            count++;
        }

        // A cancelled run ends with OperationCanceledException rather than the last task failure.
        cancel.ThrowIfCancellationRequested();

        // lastException is null only when no attempt ran, for example with MaxRetries of zero or
        // less.
        throw lastException ?? new NullReferenceException();
    }

    /// <summary>
    /// TaskCanceledException from the token is swallowed so that RunProcessing alone decides how
    /// cancellation is reported.
    /// </summary>
    private static async Task DelayOrCancel(TimeSpan wait, CancellationToken ct)
    {
        try
        {
            Console.WriteLine($"Sleep: {wait.TotalSeconds:N3} s");
            await Task.Delay(wait, ct);
        }
        catch (ObjectDisposedException)
        {
            // Ignore.
        }
        catch (TaskCanceledException)
        {
            // Ignore.
        }
    }

    /// <summary>
    /// Picks a uniform delay within plus or minus DelayJitter of the input: 2 s with jitter 0.1
    /// gives a 200 ms range, so a value in [1800, 2200) ms.
    /// </summary>
    private TimeSpan ApplyJitter(TimeSpan delay)
    {
        // Calculate range.
        var range = delay.TotalMilliseconds * _parameters.DelayJitter;
        var min = delay.TotalMilliseconds - range;
        var max = delay.TotalMilliseconds + range;

        // Sample from range.
        return TimeSpan.FromMilliseconds(_random.NextDouble() * (max - min) + min);
    }

    /// <summary>
    /// With the defaults the base delays run 1 s, 1.5 s, 2.25 s, 3.375 s, 5.06 s, 7.59 s, then 10 s
    /// for every later wait. Jitter is applied to each base value and does not compound.
    /// </summary>
    private TimeSpan GetNextDelay(TimeSpan currentDelay)
    {
        var nextDelay = currentDelay * _parameters.DelayMultiplier;

        if (nextDelay > _parameters.MaxDelay)
        {
            nextDelay = _parameters.MaxDelay;
        }

        return nextDelay;
    }
}
