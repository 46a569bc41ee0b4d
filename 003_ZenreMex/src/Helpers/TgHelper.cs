/*
 * Sends diagnostic text to Telegram chats through the Bot API's sendMessage URL, passing the text
 * in the query string. Exceptions are flattened with their inner chain, deduplicated against the
 * previous message, filtered by substring and cut to fit one message. Plain text, reviews and log
 * streams share the same per-message header. On Android a log stream goes out as one uploaded
 * document; elsewhere it is split into numbered messages sent one second apart. Send failures are
 * written to the console and never rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ZenreMex.Interfaces;
using ZenreMex.Utils;
using Telegram.Bot;
using Telegram.Bot.Types;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenreMex.Helpers
{
    public class TgHelper
    {
        /// <summary>
        /// Matched as plain substrings against the whole description, so a hit in any stack frame
        /// or inner exception suppresses the post.
        /// </summary>
        private string[] ignoreList = new[]
        {
            "GetSizeRequest",
            "Disk full",
            "OutOfMemoryError",
            "TimePickerRendererBase",
            "CalculateAutoCells",
            "ConnectToHost",
            "MobileAuthenticatedStream",
            "Not allowed to start",
            "You MUST call",
            "AndroidTicker",
            "LiteDB.StreamExtensions",
            "WindowManagerBadTokenException",
            "HandleGmsTappedMarker",
            "ExecutionContext.RunInternal",
            "PerformWaitCallback",
            "No space left on device",
            "activate JNI Handle",
            "SslStream.CheckDisposed",
            "UIScrollViewDelegate.Scrolled",
            "Notificator.CancelNotify",
            "NSInvalidArgumentException",
            "EnsureRowsColumnsInitialized",
            "System.Net.Http.NSUrlSessionHandler",
            "FastGridViewRenderer.DataCollectionChanged",
            "DataService.GetBlock",
            "PopAsync",
            "OnPopped",
            "OutOfMemoryException",
            "ResolveLayoutChanges",
            "IOnClickListenerInvoker",
            "PushAsync",
            "FinishedLaunching",
            "UrlTapped",
            "DropDataBaseFileAndExit",
            "ParentingViewController.Dispose",
            "MonoTouchException",
            "Map_PinClicked",
            "RGPopupStackInvalidException",
            "ShowLongToast",
            "KeyNotFoundException"

        };

        /// <summary>
        /// The Telegram Bot API; the launcher and the tests point it at the server replacement.
        /// </summary>
        public static string BotApiUrl { get; set; } = "https://api.telegram.org/";

        /// <summary>
        /// Recomputed on each read, so a changed BotApiUrl applies to the next send; the
        /// placeholders take the token, the chat id and the already escaped text.
        /// </summary>
        static string urlFormat => BotApiUrl + "bot{0}/sendMessage?chat_id={1}&text={2}";

        /// <summary>
        /// The bot and its chats. The Bot API client takes only a token shaped "bot id:key" and a
        /// numeric chat id (or "@name").
        /// </summary>
        public static string Token { get; set; } = "1000000001:ZenreMexLogsBot";
        /// <summary>
        /// Receives exception reports, plain text and log files; reviews go to ReviewsChatId
        /// instead.
        /// </summary>
        public static string ChatId { get; set; } = "-1000000000001";
        public static string ReviewsChatId { get; set; } = "-1000000000002";

        /// <summary>
        /// Held per instance, so duplicates are suppressed only within one TgHelper and only
        /// against the single most recent message.
        /// </summary>
        Exception LastKnownEx;

        public void PostToChat(Exception ex, int line = 0)
        {
            // Only consecutive repeats are dropped: A, A, B posts A then B, while A, B, A posts
            // all three.
            if(LastKnownEx != null && LastKnownEx.Message.Equals(ex.Message))
                return;

            // Set before the ignore check, so an ignored exception still becomes the one later
            // repeats are compared against.
            LastKnownEx = ex;

            var text = GetExceptionDescription(ex, new StringBuilder());

            // The ignore check runs on the whole text, before it is cut to 2899 characters.
            if (ignoreList.Any(x => text.Contains(x)))
            {
                return;
            }

            // A 2900-character text is kept whole, while a 2901-character one is cut to 2899,
            // leaving room for the header and line note.
            if ( text.Length > 2900)
            {
                text = text.Substring(0, 2899);
            }

            var addition = line > 0 ? " Line: " + line + ". " : null;
            var textToPost = GetHeader() + addition + Environment.NewLine + text;
            // Percent-encodes newlines, quotes and the ampersand so the whole text stays one query
            // value.
            var escapedText = Uri.EscapeDataString(textToPost);

            var url = string.Format(urlFormat, Token, ChatId, escapedText);

            var req = WebRequest.Create(url);
            try
            {
                // The request is sent when the response is fetched; the body is disposed unread
                // because only delivery matters.
                using (var response = req.GetResponse().GetResponseStream())
                { }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
        }

        public void PostToChat(string textToPost)
        {
            // Unlike the exception overload, this one has no deduplication, ignore list or length
            // cut.
            textToPost = GetHeader() + Environment.NewLine + textToPost;
            var escapedText = Uri.EscapeDataString(textToPost);

            var url = string.Format(urlFormat, Token, ChatId, escapedText);

            var req = WebRequest.Create(url);
            try
            {
                using (var response = req.GetResponse().GetResponseStream())
                {
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
        }

        public void PostReview(string review)
        {
            // The header, a blank line and a label line come before the review text, all escaped
            // together before sending.
            var textToPost = GetHeader() + Environment.NewLine + Environment.NewLine + "Отзыв:" + Environment.NewLine + review;

            var escapedText = Uri.EscapeDataString(textToPost);

            PostEscapedReview(escapedText);
        }

        /// <summary>
        /// Posts a review whose text is already escaped for the query string to the reviews chat.
        /// </summary>
        public void PostEscapedReview(string escapedText)
        {
            // Goes to ReviewsChatId rather than ChatId, and the text gets no header here, so
            // callers must add one themselves.
            var url = string.Format(urlFormat, Token, ReviewsChatId, escapedText);

            var req = WebRequest.Create(url);
            try
            {
                using (var response = req.GetResponse().GetResponseStream())
                {
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Recurses into inner exceptions with the same builder, so each level returns everything
        /// appended so far and the outermost call returns the full chain.
        /// </summary>
        static string GetExceptionDescription(Exception ex, StringBuilder builder)
        {
            builder.AppendLine(ex.GetType().ToString());

            var message = string.IsNullOrEmpty(ex.Message) ? null : Environment.NewLine + "Message:" + "'" + ex.Message + "'.";
            builder.Append(message);

            var stackTrace = string.IsNullOrEmpty(ex.StackTrace) ? null : Environment.NewLine + "StackTrace:" + "'" + ex.StackTrace + "'.";
            builder.Append(stackTrace);

            if (ex.InnerException != null)
            {
                builder.AppendLine(Environment.NewLine + Environment.NewLine + "InnerException:");
                GetExceptionDescription(ex.InnerException, builder);
            }

            return builder.ToString();
        }

        public async Task SendFile(Stream value)
        {
            if (App.IsAndroid)
            {
                // The client takes the base address without its trailing slash, while urlFormat
                // relies on that slash being present.
                var bot = new TelegramBotClient(new TelegramBotClientOptions(Token, BotApiUrl.TrimEnd('/')));
                // The file name carries the client id so uploads from different installs can be
                // told apart.
                var path = "Log_" + SettingsSaver.ClientId + ".txt";
                var fileContent = InputFile.FromStream(value, path);
                try
                {
                    await bot.SendDocument(ChatId, fileContent, caption: GetHeader());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                return;
            }

            StreamReader sr = new StreamReader(value);
            var text = sr.ReadToEnd();
            sr.Dispose();

            // For example, 6000 characters yield pieces of 2899, 2899 and 202, and the next empty
            // piece ends the loop.
            var chunks = GetChunks(text, 2899);
            int count = 1;
            var header = GetHeader();
            foreach (var chunk in chunks)
            {
                // GetChunks keeps yielding empty strings once the text runs out, so this break is
                // what ends the loop.
                if (string.IsNullOrEmpty(chunk))
                {
                    break;
                }

                // Each piece is numbered, and only the first carries the header: "1) header", then
                // "2) ", "3) ".
                var textToPost = $"{count}) {(count == 1 ? header : string.Empty)}{Environment.NewLine}{chunk}";
                var escapedText = Uri.EscapeDataString(textToPost);

                string url = string.Format(urlFormat, Token, ChatId, escapedText);

                var req = WebRequest.Create(url);
                try
                {
                    using (var response = (await req.GetResponseAsync()).GetResponseStream())
                    {
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                }

                // Waits one second between parts to space out consecutive posts.
                await Task.Delay(TimeSpan.FromSeconds(1));
                count++;
            }

            return;
        }

        IEnumerable<string> GetChunks(string sourceString, int chunkLength)
        {
            using (var sr = new StringReader(sourceString))
            {
                var buffer = new char[chunkLength];
                int count;

                // Read never returns more than chunkLength, so the condition holds every time and
                // the iterator stops only when the caller stops asking.
                while ((count = sr.Read(buffer, 0, chunkLength)) <= chunkLength)
                {
                    yield return new string(buffer, 0, count);
                }
            }
        }

        string GetHeader()
        {
            string deviceId = null;
            int version = 0;
            int sessionsCount = 0;

            string deviceInfo = null;
            string osVersion = null;
            string platform = null;

            // The reads run in order, so a failure leaves that value and every later one at its
            // default, null or 0.
            try
            {
                version = SettingsSaver.Version;
                deviceId = SettingsSaver.ClientId;
                deviceInfo = DependencyService.Get<IAppVersionAndBuild>().DeviceModel();
                osVersion = DependencyService.Get<IAppVersionAndBuild>().GetOsVersion();
                platform = Device.RuntimePlatform;
                sessionsCount = SettingsSaver.SessionsCount;
            }
            catch (Exception)
            {
                //NOTE: No-op.
            }

            return
                $"Runtime: #{platform}. Os version: {osVersion}. ClientId: {deviceId}. Model: {deviceInfo}. SessionsCount: {sessionsCount}. #Version{version}";
        }
    }
}
