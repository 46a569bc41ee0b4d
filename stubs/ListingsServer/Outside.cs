// Stand-in for the app's backend server (and the Telegram/DeepL/Google endpoints it calls), which can't be had here:
// the Telegram Bot API (getMe, sendMessage, sendDocument; messages and files kept per chat), DeepL's /v2/translate and
// Google's gtx /translate_a/t (no translator here: they answer the text marked with the target language, "[EN] ..."),
// and the SignalR hub where the app's live-update client registers its push token. Routes are listed in Program.cs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;

namespace ListingsServer
{
    public record DeviceToken(string Token, string ClientId, bool PushesEnabled, string ConnectionId, DateTime Registered);

    /// <summary>The latest push token of each client (its client id, or its connection when it gives none).</summary>
    public sealed class TokenStore
    {
        public ConcurrentDictionary<string, DeviceToken> Tokens { get; } = new ConcurrentDictionary<string, DeviceToken>();
    }

    public sealed class UpdatesHub : Hub
    {
        readonly TokenStore _tokens;

        public UpdatesHub(TokenStore tokens)
        {
            _tokens = tokens;
        }

        public int RegisterDeviceToken(string token, string clientId, bool pushesEnabled)
        {
            var key = string.IsNullOrEmpty(clientId) ? Context.ConnectionId : clientId;
            _tokens.Tokens[key] = new DeviceToken(token, clientId, pushesEnabled, Context.ConnectionId, DateTime.UtcNow);
            return _tokens.Tokens.Count;
        }
    }

    public static class Outside
    {
        record TgFile(string FileId, string FileName, long FileSize, string MimeType, string Content);

        record TgMessage(int MessageId, DateTime Date, string Text, string Caption, TgFile Document);

        static readonly object Gate = new object();
        static readonly Dictionary<string, List<TgMessage>> Chats = new Dictionary<string, List<TgMessage>>();
        static readonly Dictionary<string, long> ChatIds = new Dictionary<string, long>();

        public static void Map(WebApplication app)
        {
            app.MapMethods("/bot{token}/{method}", new[] { "GET", "POST" }, Telegram);
            app.MapGet("/admin/telegram", () =>
            {
                lock (Gate)
                    return Results.Json(Chats.ToDictionary(c => c.Key, c => c.Value.Count), Store.Json);
            });
            app.MapGet("/admin/telegram/{chatId}", (string chatId) =>
            {
                lock (Gate)
                {
                    if (!Chats.TryGetValue(chatId, out var messages))
                        return Results.NotFound();
                    return Results.Json(messages.Select(m => new
                    {
                        m.MessageId, m.Date, m.Text, m.Caption, FileName = m.Document?.FileName,
                        FileSize = m.Document?.FileSize, FileContent = m.Document?.Content
                    }).ToList(), Store.Json);
                }
            });
            app.MapPost("/v2/translate", Deepl);
            app.MapGet("/translate_a/t", (string sl, string tl, string q) =>
                string.IsNullOrEmpty(q) || string.IsNullOrEmpty(tl)
                    ? Results.BadRequest()
                    : Results.Text(JsonSerializer.Serialize(new[] { Mark(q, tl) }, Store.Json), "application/json", Encoding.UTF8));
        }

        static string Mark(string text, string language) => $"[{language.ToUpperInvariant()}] {text}";

        /// <summary>Parameters from the query, a form or a JSON body, as the Bot API and DeepL take them.</summary>
        static async Task<(Dictionary<string, List<string>> Fields, IFormFileCollection Files)> ReadFields(HttpRequest request)
        {
            var fields = request.Query.ToDictionary(p => p.Key, p => p.Value.ToList());
            IFormFileCollection files = null;
            if (request.HasFormContentType)
            {
                var form = await request.ReadFormAsync();
                foreach (var field in form)
                    fields[field.Key] = field.Value.ToList();
                files = form.Files;
            }
            else if (request.ContentType?.Contains("json") == true)
            {
                using var doc = await JsonDocument.ParseAsync(request.Body);
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    fields[p.Name] = p.Value.ValueKind == JsonValueKind.Array
                        ? p.Value.EnumerateArray().Select(Text).ToList()
                        : new List<string> { Text(p.Value) };
                }
            }
            return (fields, files);
        }

        static string Text(JsonElement e) => e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();

        static string Field(Dictionary<string, List<string>> fields, string name) =>
            fields.TryGetValue(name, out var values) ? values.FirstOrDefault() : null;

        static IResult TgError(int code, string description) =>
            Results.Json(new { ok = false, error_code = code, description }, statusCode: code);

        static async Task<IResult> Telegram(string token, string method, HttpRequest request)
        {
            var (fields, files) = await ReadFields(request);
            // Any token is accepted, where Telegram answers 401 to a token it does not know; the
            // bot id is the number before the colon, or 1 when that part is no number, so
            // "123:abc" gives bot 123.
            var botId = long.TryParse(token.Split(':')[0], out var id) ? id : 1;
            var bot = new JsonObject { ["id"] = botId, ["is_bot"] = true, ["first_name"] = "Stand-in bot", ["username"] = "standin_bot" };
            switch (method.ToLowerInvariant())
            {
                case "getme":
                    return Results.Json(new JsonObject { ["ok"] = true, ["result"] = bot });
                case "sendmessage":
                    var text = Field(fields, "text");
                    if (string.IsNullOrEmpty(text))
                        return TgError(400, "Bad Request: message text is empty");
                    return Post(Field(fields, "chat_id"), bot, text, null, null);
                case "senddocument":
                    var document = Field(fields, "document");
                    var file = document?.StartsWith("attach://") == true
                        ? files?.GetFile(document.Substring(9))
                        : files?.GetFile("document") ?? files?.FirstOrDefault();
                    TgFile sent = null;
                    if (file != null)
                    {
                        using var reader = new StreamReader(file.OpenReadStream(), Encoding.UTF8);
                        sent = new TgFile(Guid.NewGuid().ToString("N"), file.FileName, file.Length,
                            file.ContentType ?? "application/octet-stream", await reader.ReadToEndAsync());
                    }
                    else if (!string.IsNullOrEmpty(document))
                    {
                        // A document given by file_id or URL is kept as that string, with size 0
                        // and no content, where Telegram would resend the stored file or fetch the
                        // URL.
                        sent = new TgFile(document, Path.GetFileName(document), 0, "application/octet-stream", null);
                    }
                    if (sent == null)
                        return TgError(400, "Bad Request: there is no document in the request");
                    return Post(Field(fields, "chat_id"), bot, null, Field(fields, "caption"), sent);
                default:
                    return TgError(404, "Not Found");
            }
        }

        /// <summary>Keeps a message in its chat and answers the Message the Bot API returns.</summary>
        static IResult Post(string chat, JsonObject bot, string text, string caption, TgFile file)
        {
            if (string.IsNullOrEmpty(chat))
                return TgError(400, "Bad Request: chat not found");
            TgMessage message;
            long chatId;
            lock (Gate)
            {
                // Any non-empty chat_id gets its chat here on first use, where Telegram answers
                // "chat not found" to a chat the bot cannot write to.
                if (!Chats.TryGetValue(chat, out var messages))
                    Chats[chat] = messages = new List<TgMessage>();
                if (!ChatIds.TryGetValue(chat, out chatId))
                    ChatIds[chat] = chatId = long.TryParse(chat, out var n) ? n : -1000000000001 - ChatIds.Count;
                message = new TgMessage(messages.Count + 1, DateTime.UtcNow, text, caption, file);
                messages.Add(message);
            }
            var chatNode = new JsonObject { ["id"] = chatId, ["type"] = chatId > 0 ? "private" : chat.StartsWith("@") ? "channel" : "supergroup" };
            if (chat.StartsWith("@"))
                chatNode["username"] = chat.Substring(1);
            var result = new JsonObject
            {
                ["message_id"] = message.MessageId,
                ["from"] = bot.DeepClone(),
                ["date"] = new DateTimeOffset(message.Date).ToUnixTimeSeconds(),
                ["chat"] = chatNode
            };
            if (text != null)
                result["text"] = text;
            if (caption != null)
                result["caption"] = caption;
            if (file != null)
            {
                result["document"] = new JsonObject
                {
                    ["file_id"] = file.FileId, ["file_unique_id"] = file.FileId.Substring(0, Math.Min(16, file.FileId.Length)),
                    ["file_name"] = file.FileName, ["mime_type"] = file.MimeType, ["file_size"] = file.FileSize
                };
            }
            return Results.Json(new JsonObject { ["ok"] = true, ["result"] = result });
        }

        /// <summary>DeepL's translate: form or JSON with text (one or more), target_lang, source_lang, key.</summary>
        static async Task<IResult> Deepl(HttpRequest request)
        {
            var (fields, _) = await ReadFields(request);
            var auth = request.Headers.Authorization.ToString();
            // Only the presence of a key is checked, so any key passes, where DeepL answers 403 to
            // a key it does not know.
            if (!auth.StartsWith("DeepL-Auth-Key ") && string.IsNullOrEmpty(Field(fields, "auth_key")))
                return Results.Json(new { message = "Authorization failure, check auth_key" }, statusCode: 403);
            var target = Field(fields, "target_lang");
            if (string.IsNullOrEmpty(target))
                return Results.Json(new { message = "Value for 'target_lang' not supported." }, statusCode: 400);
            if (!fields.TryGetValue("text", out var texts) || texts.Count == 0)
                return Results.Json(new { message = "Parameter 'text' not specified." }, statusCode: 400);
            var source = Field(fields, "source_lang");
            // Without source_lang, Guess only ever gives PL, UK, RU or EN, so "Привіт" gives UK by
            // its і, where DeepL detects among many languages.
            var translations = texts.Select(t => new
            {
                detected_source_language = string.IsNullOrEmpty(source) ? Guess(t) : source.ToUpperInvariant(),
                text = Mark(t, target)
            });
            return Results.Json(new { translations }, Store.Json);
        }

        /// <summary>The source language a text is most likely in, by its letters.</summary>
        static string Guess(string text) =>
            text.Any(c => "ąćęłńśźżĄĆĘŁŃŚŹŻ".Contains(c)) ? "PL"
            : text.Any(c => "іїєґІЇЄҐ".Contains(c)) ? "UK"
            : text.Any(c => c >= 'Ѐ' && c <= 'ӿ') ? "RU"
            : "EN";
    }
}
