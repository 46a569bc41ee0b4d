// The program's start on a machine without a phone: plays the phone (see Phone) and reads commands
// from standard input: page, tap TEXT, pause, resume, stop.
using System;
using System.Linq;
using Android.OS;

namespace Launcher
{
    public static class Program
    {
        const string Usage = "commands: page | tap TEXT | pause | resume | stop";

        public static int Main(string[] args)
        {
            string data = null;
            string server = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else if (args[i] == "--server" && i + 1 < args.Length)
                {
                    server = args[++i];
                }
                else if (args[i] == "--email" && i + 1 < args.Length)
                {
                    Xamarin.Auth.OAuth2Authenticator.SignInEmail = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Launcher [--data DIR] [--server URL] [--email ADDRESS]");
                    return 2;
                }
            }

            var phone = new Phone();
            phone.Start(data, server);
            Console.WriteLine($"started: {Plugin.Settings.CrossSettings.DataFolder}, {ZenreMex.Web.DataProvider.BaseAddress}");
            Console.WriteLine(Usage);
            var crashes = ReportCrashes(0);
            string line;
            while (!phone.Finished && (line = Console.ReadLine()) != null)
            {
                var command = line.Trim();
                var word = command.Split(' ')[0];
                switch (word)
                {
                    case "":
                        break;
                    case "page":
                        Console.WriteLine($"page {phone.CurrentPage?.GetType().FullName ?? "(none)"}");
                        phone.Texts().ForEach(t => Console.WriteLine($"  {t}"));
                        break;
                    case "tap":
                        var text = command.Substring(3).Trim();
                        Console.WriteLine(phone.Tap(text) ? $"tapped {text}" : $"nothing to tap: {text}");
                        break;
                    case "pause":
                        phone.Pause();
                        Console.WriteLine("paused");
                        break;
                    case "resume":
                        phone.Resume();
                        Console.WriteLine("resumed");
                        break;
                    case "stop":
                        phone.Stop();
                        break;
                    default:
                        Console.WriteLine(Usage);
                        break;
                }
                crashes = ReportCrashes(crashes);
            }
            phone.Stop();
            ReportCrashes(crashes);
            Console.WriteLine("stopped");
            return 0;
        }

        /// <summary>Writes the main thread's crashes after the first `seen` ones to standard error.</summary>
        static int ReportCrashes(int seen)
        {
            var all = UiThread.Crashes;
            foreach (var crash in all.Skip(seen))
            {
                Console.Error.WriteLine($"crash: {crash}");
            }
            return all.Count;
        }
    }
}
