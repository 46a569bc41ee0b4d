using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.OS;
using Launcher;
using Plugin.InAppBilling;
using Plugin.Settings;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using ZenreMex;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;

namespace ZenreMex.Tests
{
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }

    /// <summary>
    /// The server replacement, started once on a free loopback port, and the program, started
    /// through the launcher's Phone in a data folder of its own for each test.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        readonly Process _server;
        Stopwatch _started;

        public ProgramFixture()
        {
            // The program blocks pool threads on its server calls; on a two-core machine a small
            // pool would make those calls wait for new threads.
            ThreadPool.SetMinThreads(64, 64);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var serverDll = Path.Combine(AppContext.BaseDirectory.Replace(
                Path.Combine("tests", "ZenreMex.Tests"), Path.Combine("stubs", "ListingsServer")), "ListingsServer.dll");
            if (!File.Exists(serverDll))
            {
                var bin = AppContext.BaseDirectory;
                var at = bin.LastIndexOf("ZenreMex.Tests", StringComparison.Ordinal);
                serverDll = Path.Combine(bin.Substring(0, at) + "ListingsServer" + bin.Substring(at + "ZenreMex.Tests".Length), "ListingsServer.dll");
            }
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\" {port}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            ServerUrl = $"http://127.0.0.1:{port}/";
            Server = new HttpClient { BaseAddress = new Uri(ServerUrl) };
            var started = Until(() =>
            {
                try
                {
                    return Server.GetAsync("api/course").Result.IsSuccessStatusCode;
                }
                catch (AggregateException)
                {
                    return false;
                }
            }, 30000);
            if (!started)
            {
                throw new InvalidOperationException("The server replacement did not start: " + serverDll);
            }
        }

        public string ServerUrl { get; }
        public HttpClient Server { get; }
        public Phone Phone { get; private set; }

        /// <summary>
        /// Stops the program if it runs and starts it again, in a new data folder unless one is
        /// given. What the last run left subscribed or open is cleared first, and App's settings
        /// are read again from the folder, as a new process would.
        /// </summary>
        public Phone Start(string dataFolder = null)
        {
            Stop();
            dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "zenremex-tests", Guid.NewGuid().ToString("N"));
            CrossSettings.DataFolder = dataFolder;
            if (Xamarin.Forms.Application.Current != null)
            {
                UiThread.Invoke(() =>
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        PopupNavigation.Instance.PopAllAsync(false).Wait(1000);
                    }
                });
            }
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic)
                ?.Invoke(null, null);
            foreach (var property in typeof(App).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                var stored = typeof(SettingsSaver).GetProperty(property.Name, BindingFlags.Static | BindingFlags.Public);
                if (stored != null && property.CanWrite && stored.PropertyType == property.PropertyType)
                {
                    property.SetValue(null, stored.GetValue(null));
                }
            }
            Phone = new Phone();
            _started = Stopwatch.StartNew();
            Phone.Start(dataFolder, ServerUrl);
            return Phone;
        }

        public void Stop()
        {
            if (Phone != null && !Phone.Finished)
            {
                Phone.Stop();
            }
            // App's start waits 7 s before its fallback to the main page: let it pass while this
            // run's App is still the current one, so that it cannot reach the next run.
            if (_started != null && _started.ElapsedMilliseconds < 7500)
            {
                Thread.Sleep(7500 - (int)_started.ElapsedMilliseconds);
            }
            _started = null;
        }

        /// <summary>
        /// The store holds a subscription: the user restores it in the premium popup on top, as a
        /// paying user would, and closes the popup.
        /// </summary>
        public void RestorePremiumInPopup()
        {
            CrossInAppBilling.TestOwnedProducts.Add("flatty_month");
            Assert.True(Until(() => Phone.CurrentPage is PopupPage && Phone.Tap("RestorePurchases".ProvideValue())));
            Assert.True(Until(() => App.IsPremiumUser));
            var model = (SubscriptionsPageViewModelBase)OnMain(() => Phone.CurrentPage.BindingContext);
            OnMain(() => { model.CloseCommand.Execute(null); return 0; });
            Assert.True(Until(() => !(Phone.CurrentPage is PopupPage)));
            CrossInAppBilling.TestOwnedProducts.Clear();
        }

        public string Get(string path) => Server.GetStringAsync(path).Result;

        public string Post(string path, string json) => Server
            .PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json")).Result
            .Content.ReadAsStringAsync().Result;

        /// <summary>The element and all below it in the page's tree.</summary>
        public static IEnumerable<Element> Descendants(Element element) => new[] { element }
            .Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        /// <summary>Runs on the program's main thread and returns what it gives.</summary>
        public static T OnMain<T>(Func<T> func) => UiThread.Invoke(func);

        /// <summary>Waits until the condition holds; false when it never does in the time.</summary>
        public static bool Until(Func<bool> condition, int milliseconds = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        public void Dispose()
        {
            Stop();
            if (!_server.HasExited)
            {
                _server.Kill(true);
            }
        }
    }
}
