using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace ZenreMex.Utils.Queue
{
    /// <summary>
    /// Runs queued items one at a time, in queue order, on one background worker that starts with
    /// the queue and stops when the token is cancelled. An item that throws is handed to
    /// LogException and the worker goes on with the next one.
    /// </summary>
    public abstract class AbstractActionQueue<T>
    {
        private readonly BlockingCollection<T> _items = new BlockingCollection<T>();

        protected AbstractActionQueue(CancellationToken token)
        {
            Task.Factory.StartNew(() => Work(token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void Enqueue(T item) => _items.Add(item);

        private void Work(CancellationToken token)
        {
            try
            {
                foreach (var item in _items.GetConsumingEnumerable(token))
                {
                    try
                    {
                        ProcessItem(item);
                    }
                    catch (Exception ex)
                    {
                        LogException(ex);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        protected abstract void LogException(Exception ex);

        protected abstract void ProcessItem(T item);
    }
}
