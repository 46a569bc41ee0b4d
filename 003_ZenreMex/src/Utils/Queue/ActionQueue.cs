using System;
using System.Threading;

namespace ZenreMex.Utils.Queue
{
    public class ActionQueue : AbstractActionQueue<ExampleAction>
    {
        /// <summary>
        /// The app-wide queue that App.BeginInvokeOnMainThread feeds; its worker runs for the life
        /// of the process and logs what fails.
        /// </summary>
        private static readonly ActionQueue Shared = new ActionQueue(CancellationToken.None) { OnError = ex => Log.E(typeof(ActionQueue), nameof(QueueAction), ex) };

        public static void QueueAction(ExampleAction action) => Shared.Enqueue(action);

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
