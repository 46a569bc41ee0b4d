using System;
using System.Threading;

namespace ZenreMex.Utils.Queue
{
    public class ActionQueue : AbstractActionQueue<ExampleAction>
    {
        public ActionQueue(CancellationToken token) : base(token)
        {
        }

        /// <summary>
        /// Receives every exception passed to LogException. If no handler is set, such exceptions
        /// are dropped.
        /// </summary>
        public Action<Exception> OnError { get; set; }
        protected override void LogException(Exception ex)
        {
            OnError?.Invoke(ex);
        }
        protected override void ProcessItem(ExampleAction item)
        {
            item.Execute();
        }
    }
}
