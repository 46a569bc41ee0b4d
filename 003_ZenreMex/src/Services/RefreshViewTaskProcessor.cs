/*
 * Every GlobalSettings.RefreshViewDelaySec seconds, sends a RefreshViewMessage and logs how many
 * have been sent. It stops when cancellation or any exception ends the loop, and that clears
 * _started so Run can start it again. Run awaits the loop itself, and the _started check takes no
 * lock.
 */
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenreMex.Services
{
    public class RefreshViewTaskProcessor
    {
        /// <summary>
        /// Static and never reset, so the logged count keeps growing across restarted loops.
        /// </summary>
        private static int _hitCounter;
        private static bool _started;

        public static async Task Run(CancellationToken token)
        {
            if (_started)
            {
                return;
            }

            _started = true;

            try
            {
                while (true)
                {
                    await Task.Delay(TimeSpan.FromSeconds(GlobalSettings.RefreshViewDelaySec), token);
                    token.ThrowIfCancellationRequested();
                  
                    App.SendMessage(new RefreshViewMessage());

                    _hitCounter++;
                    Log.D(typeof(RefreshViewTaskProcessor), $"{DateTime.Now.ToShortTimeString()}: Refresh view was hit {_hitCounter} times");
                }
            }
            catch (Exception)
            {
                _started = false;
            }
        }
    }
}
