using System.Collections.Concurrent;

namespace Reply.Windows.Accessibility;

/// <summary>
/// Runs every UI Automation call on one dedicated STA thread. A call that times out or is
/// cancelled may leave that thread stuck in COM, so from then on, and after Dispose, every call
/// throws UiaWorkerUnavailableException and the worker must be replaced.
/// </summary>
public sealed class UiaWorker : IDisposable
{
    private readonly BlockingCollection<Action> queue = new();
    private int unavailable;

    public UiaWorker(string name)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(name);
        var thread = new Thread(Run) { Name = name, IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    public async Task<T> ExecuteAsync<T>(Func<T> work, TimeSpan timeout, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(work);
        cancellationToken.ThrowIfCancellationRequested();
        ThrowIfUnavailable();

        var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            queue.Add(() =>
            {
                // A call whose caller has already given up is not started.
                if (completion.Task.IsCompleted)
                {
                    return;
                }

                try
                {
                    completion.TrySetResult(work());
                }
                catch (Exception exception)
                {
                    completion.TrySetException(exception);
                }
            });
        }
        catch (InvalidOperationException)
        {
            // Dispose completed the queue after the check above.
            ThrowIfUnavailable();
            throw;
        }

        try
        {
            return await completion.Task.WaitAsync(timeout, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is TimeoutException or OperationCanceledException
            && !completion.Task.IsCompleted)
        {
            Volatile.Write(ref unavailable, 1);
            completion.TrySetCanceled(cancellationToken);
            throw;
        }
    }

    public void Dispose()
    {
        // The thread ends once the queue drains. It is not joined, since it may be stuck in COM.
        Volatile.Write(ref unavailable, 1);
        queue.CompleteAdding();
    }

    private void ThrowIfUnavailable()
    {
        if (Volatile.Read(in unavailable) != 0)
        {
            throw new UiaWorkerUnavailableException("The UI Automation worker is unavailable and must be replaced.");
        }
    }

    private void Run()
    {
        foreach (var action in queue.GetConsumingEnumerable())
        {
            action();
        }
    }
}

public sealed class UiaWorkerUnavailableException(string message) : Exception(message);
