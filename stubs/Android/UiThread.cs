// Stand-in for Android (Xamarin.Android): the main (UI) thread and its message queue. One dedicated
// thread runs the posted actions in order; it carries a SynchronizationContext, so an await in code on
// it comes back to it. A caller (launcher or test) runs code there with Invoke/Run and waits for the
// queue to drain with WaitIdle. An exception that escapes a posted action goes to
// AndroidEnvironment.UnhandledExceptionRaiser and, if no handler sets Handled, is kept in Crashes.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;

namespace Android.OS
{
    public static class UiThread
    {
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<Exception> crashes = new List<Exception>();
        static readonly Thread thread;
        static bool busy;

        static UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static int ManagedThreadId => thread.ManagedThreadId;

        public static SynchronizationContext Context { get; } = new UiSynchronizationContext();

        /// <summary>Exceptions that escaped the main thread and that no raiser handler marked Handled.</summary>
        public static IReadOnlyList<Exception> Crashes
        {
            get
            {
                lock (gate)
                {
                    return crashes.ToArray();
                }
            }
        }

        public static void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action after delay on the main thread.</summary>
        public static void PostDelayed(Action action, TimeSpan delay)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                Post(action);
            });
            timer.Change(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, Timeout.InfiniteTimeSpan);
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action action;
                lock (gate)
                {
                    busy = false;
                    Monitor.PulseAll(gate);
                    while (queue.Count == 0)
                        Monitor.Wait(gate);
                    action = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (!AndroidEnvironment.Raise(e))
                    {
                        lock (gate)
                        {
                            crashes.Add(e);
                        }
                    }
                }
            }
        }

        /// <summary>Runs the action on the main thread and waits for it; its exception is thrown here.</summary>
        public static void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }

        public static T Invoke<T>(Func<T> func)
        {
            var result = default(T);
            Invoke(() =>
            {
                result = func();
            });
            return result;
        }

        /// <summary>Starts the async function on the main thread and waits until its task completes.</summary>
        public static void Run(Func<Task> func)
        {
            ThrowIfCurrent();
            Invoke(func).GetAwaiter().GetResult();
        }

        public static T Run<T>(Func<Task<T>> func)
        {
            ThrowIfCurrent();
            return Invoke(func).GetAwaiter().GetResult();
        }

        /// <summary>Waits until the queue is empty and nothing runs on the main thread; false on timeout.</summary>
        public static bool WaitIdle(int millisecondsTimeout = Timeout.Infinite)
        {
            ThrowIfCurrent();
            var deadline = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
            lock (gate)
            {
                while (busy || queue.Count > 0)
                {
                    if (millisecondsTimeout == Timeout.Infinite)
                    {
                        Monitor.Wait(gate);
                        continue;
                    }
                    var left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0)
                        return false;
                    Monitor.Wait(gate, left);
                }
                return true;
            }
        }

        static void ThrowIfCurrent()
        {
            if (IsCurrent)
                throw new InvalidOperationException("Waiting on the main thread from the main thread would never end.");
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
