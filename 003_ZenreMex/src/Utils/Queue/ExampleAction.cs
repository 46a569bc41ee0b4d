/*
 * Wraps one delegate so it can be held and run later on demand.
 */
using System;

namespace ZenreMex.Utils.Queue
{
    public class ExampleAction
    {
        private readonly Action action;
        public ExampleAction(Action action)
        {
            this.action = action;
        }

        public void Execute()
        {
            // A null delegate is skipped, so Execute then does nothing.
            action?.Invoke();
        }
    }
}
