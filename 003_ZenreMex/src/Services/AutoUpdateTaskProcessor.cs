/*
 * Runs a background loop that posts an AutoUpdateMessage(false) through App on the main thread
 * every 15 minutes until the token is cancelled. Run queues the loop with Task.Run and returns
 * without awaiting it. The static _started flag is checked and set under StartLock, so repeat
 * calls do not start a second loop. Cancellation clears the flag so a later Run can start again.
 * The other caught exceptions end the loop and leave the flag set.
 */
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Messages;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenreMex.Services
{
    public class AutoUpdateTaskProcessor
    {
        private static bool _started;
        private static readonly object StartLock = new object();

        public static async Task Run(CancellationToken token)
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                // The check and the set share one lock, so two quick calls start one loop.
                lock (StartLock)
                {
                    if (_started)
                    {
                        return;
                    }
                    _started = true;
                }

                try
                {
                    while (true)
                    {
                        // Cancellation during the wait throws TaskCanceledException. The next line
                        // catches a cancel that arrives just as the delay completes, and that case
                        // is handled as OperationCanceledException.
                        await System.Threading.Tasks.Task.Delay(TimeSpan.FromMinutes(15), token);
                        token.ThrowIfCancellationRequested();
                        App.BeginInvokeOnMainThread(() =>
                        {
                            App.SendMessage(new AutoUpdateMessage(false));
                        });
                    }
                }
                catch (TaskCanceledException)
                {
                    _started = false;
                }
                catch (AggregateException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                catch (OperationCanceledException)
                {
                    _started = false;
                }
                catch (Exception)
                {
                }
            }, token).Forget(); // we dont need any continuation
        }
    }
}
