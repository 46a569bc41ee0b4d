using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Services;
using ZenreMex.Utils;
using ZenreMex.Web;

namespace ZenreMex.Droid.Services
{
    /// <summary>
    /// Runs AutoUpdateTaskProcessor (an auto-update message every 15 minutes) and keeps the live-update
    /// client connected to the server while the service runs.
    /// </summary>
    [Service]
    public class AutoUpdateService : Service
    {
        private CancellationTokenSource _cts;

        /// <summary>The live-update client; null while the service is not running.</summary>
        public static SignalRClient _signalRClient;

        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // A repeated start keeps the running loop.
            if (_cts == null)
            {
                _cts = new CancellationTokenSource();
                var token = _cts.Token;
                Task.Run(() => AutoUpdateTaskProcessor.Run(token));
                var client = new SignalRClient(DataProvider.BaseAddress);
                _signalRClient = client;
                client.ConnectAsync().Forget();
                // A stored token the hub has not taken yet goes at this start.
                if (!SettingsSaver.TokenSent && !string.IsNullOrEmpty(SettingsSaver.DeviceToken))
                {
                    client.RegisterDeviceToken(SettingsSaver.Pushes).Forget();
                }
            }
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            _cts?.Cancel();
            _cts = null;
            _signalRClient?.DisposeAsync().Forget();
            _signalRClient = null;
            base.OnDestroy();
        }
    }
}
