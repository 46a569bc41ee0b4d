using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using ZenreMex.Utils;

namespace ZenreMex.Droid.Services
{
    /// <summary>
    /// The live-update client: a connection to the server's updates hub (hubs/updates), through
    /// which the phone registers its push token. A registration connects first if it is not connected.
    /// </summary>
    public class SignalRClient
    {
        private readonly HubConnection _connection;
        private readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);

        public SignalRClient(string baseAddress)
        {
            _connection = new HubConnectionBuilder()
                .WithUrl(baseAddress.TrimEnd('/') + "/hubs/updates")
                .Build();
        }

        /// <summary>
        /// Sends the stored token with this phone's client id and whether it wants pushes. A failure
        /// is written out and leaves the token unsent (TokenSent): the next start or message sends again.
        /// </summary>
        public async Task RegisterDeviceToken(bool pushesEnabled)
        {
            try
            {
                await ConnectAsync().ConfigureAwait(false);
                await _connection.InvokeAsync<int>("RegisterDeviceToken", SettingsSaver.DeviceToken, SettingsSaver.ClientId, pushesEnabled)
                    .ConfigureAwait(false);
                SettingsSaver.TokenSent = true;
            }
            catch (Exception e)
            {
                SettingsSaver.TokenSent = false;
                Console.WriteLine(e);
            }
        }

        /// <summary>Connects unless connected; a failure is written out and leaves it disconnected.</summary>
        public async Task ConnectAsync()
        {
            await _gate.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_connection.State == HubConnectionState.Disconnected)
                {
                    await _connection.StartAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                _gate.Release();
            }
        }

        public Task DisposeAsync() => _connection.DisposeAsync().AsTask();
    }
}
