using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using ZenreMex.Services;

namespace ZenreMex.Droid.Services
{
    /// <summary>
    /// Runs AutoUpdateTaskProcessor (an auto-update message every 15 minutes) while the service runs.
    /// </summary>
    [Service]
    public class AutoUpdateService : Service
    {
        private CancellationTokenSource _cts;

        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // A repeated start keeps the running loop.
            if (_cts == null)
            {
                _cts = new CancellationTokenSource();
                var token = _cts.Token;
                Task.Run(() => AutoUpdateTaskProcessor.Run(token));
            }
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            _cts?.Cancel();
            _cts = null;
            base.OnDestroy();
        }
    }
}
