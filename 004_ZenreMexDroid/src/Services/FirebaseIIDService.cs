/*
 * Reacts to Firebase instance-ID token refreshes. When the new token differs from the saved one,
 * or none is saved, it stores it and marks it unsent. If pushes are enabled, it waits in 2-second
 * steps until AutoUpdateService's SignalR client exists, then registers the device token through
 * it.
 */
using Android.App;
using Firebase.Iid;
using ZenreMex.Utils;
using System;
using System.Threading.Tasks;

namespace ZenreMex.Droid.Services
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : FirebaseInstanceIdService
    {
        public override async void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;

            var token = SettingsSaver.DeviceToken;
            if (string.IsNullOrEmpty(token) || !token.Equals(refreshedToken))
            {
                SettingsSaver.DeviceToken = refreshedToken;
                // Marked unsent so other code can tell the new token has not been registered yet.
                SettingsSaver.TokenSent = false;
                if (SettingsSaver.Pushes)
                {
                    // A do-while, so it waits at least 2 seconds even when the client already
                    // exists, and keeps waiting for as long as the client is null.
                    do
                    {
                        await Task.Delay(TimeSpan.FromSeconds(2));
                    } while (AutoUpdateService._signalRClient == null);

                    await AutoUpdateService._signalRClient.RegisterDeviceToken(SettingsSaver.Pushes);
                }
            }
        }
    }
}
