/*
 * Creates the named worker threads of the bot; the caller starts them. Every thread is registered
 * under its name while it runs, so that an "onlyonce" request is refused (null) while a thread of
 * that name is alive. A worker's exception is logged instead of ending the process. The token
 * handed to a cancellable worker is cancelled when the process is asked to stop.
 */
using System.Collections.Concurrent;

namespace TorleLix.Common.Engine;

public static class PerformanceHelper
{
    private static readonly ConcurrentDictionary<string, Thread> _threads = new();

    private static readonly CancellationTokenSource _stopping = new();

    static PerformanceHelper()
    {
        AppDomain.CurrentDomain.ProcessExit += (_, _) => _stopping.Cancel();
    }

    /// <param name="onlyonce">refuse (return null) while a thread of this name is alive</param>
    /// <param name="saveBackground">run as a background thread, which does not keep the process
    /// alive</param>
    public static Thread? createThread(Action action, string name, bool onlyonce = false, bool saveBackground = false)
        => createThread(_ => action(), name, onlyonce, saveBackground);

    public static Thread? createThread(Action<CancellationToken> action, string name, bool onlyonce = false, bool saveBackground = false)
    {
        Thread? thread = null;
        thread = new Thread(() =>
        {
            try
            {
                action(_stopping.Token);
            }
            catch (OperationCanceledException) when (_stopping.IsCancellationRequested)
            {
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (Exception e)
            {
                Log.GeneralLog.writeLog($"Thread \"{name}\" failed: {e.Message}", LogWeight.Error, LogSource.Core, e);
            }
            finally
            {
                // Only this thread's own registration is removed; a later thread of the same name
                // keeps its entry.
                _threads.TryRemove(new KeyValuePair<string, Thread>(name, thread!));
            }
        })
        {
            Name = name,
            IsBackground = saveBackground
        };

        if (onlyonce)
        {
            // A registered thread blocks until it has ended; one not yet started counts as alive,
            // since its caller is about to start it.
            var registered = _threads.AddOrUpdate(name, thread,
                (_, old) => old.IsAlive || old.ThreadState.HasFlag(ThreadState.Unstarted) ? old : thread);
            if (registered != thread)
                return null;
        }
        else
        {
            _threads[name] = thread;
        }

        return thread;
    }
}
