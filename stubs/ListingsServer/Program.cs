// Stand-in for the app's backend server (and the Telegram/DeepL/Google endpoints it calls), which can't be had here:
// a small ASP.NET Core server on 127.0.0.1 that serves listings, VK posts and news from data.json, keeps what the app
// sends, and lets an admin add, change and archive listings while it runs. All state is in memory.
//
// Start: dotnet run --project stubs/ListingsServer -- 5080     (or: -- --port 5080; default 5080)
//
// JSON: property names as the app's entities spell them (PascalCase); enums as numbers, as Newtonsoft.Json writes
// them (the server also reads names, e.g. "Region":"Minsk"); times are UTC ISO 8601 ("2025-05-01T10:00:00Z").
// `region`, `adType` and `context` take a name or a number. Unknown ids answer 404.
//
// The app's server (what ZenreMex.Web.DataProvider calls):
//   GET  /api/flats?region=Minsk&adType=Rent&since=<time>&offset=0&limit=0&forMap=false
//        -> ApiFlatsResponse {Ad, NewFlats[], ArchivedFlats[], FixedFlats[], VkFlats[], ArchivedFlatsVk[], SystemMessages[]}
//        NewFlats: live listings of the region and deal type placed after `since` (all when it is left out), newest
//        first, Skip(offset).Take(limit) (limit 0 = all); forMap=true keeps only those with coordinates. The other
//        lists come with offset 0 only: FixedFlats = listings placed before `since` and changed after it,
//        ArchivedFlats = ids archived after it, VkFlats = VK posts of the region posted after it (50 newest),
//        ArchivedFlatsVk = VK ids archived after it, SystemMessages = news posted after it.
//        Header X-Server-Time: the server time of the answer; send it back as the next `since` (LastUpdated) and
//        take SecondsOffset = X-Server-Time - device time.
//        A listing is the app's Flat: SiteId, Size, Photo, PriceByn (local currency: BYN, or PLN in Poland),
//        PriceUsd, Czynsz, CzynszUsd, MeterPrice, MeterPricePln, Source, AdType, Region, IsPhoneNew, Zashkvar,
//        Zashkvared, DateParsed, PlacedTime, Id ("<Source>_<SiteId>"), Url, Rank, IsActive, Location {Address,
//        Latitude, Longitude, MinskDistrict, WarsawDistrict, MinskSubDistricts[], Metro, MetroWarsaw,
//        MinutesToMetro}, Options {FlatOptions fields}, Capacity {People, SleepingPlaces}, Conditions {...}.
//        VK post: Id, VkLink, Message, DatePosted, OwnerName, OwnerId, OwnerPhoto, Closed, DateArchived, Archived,
//        Region. News: Id, Title, Text, DatePosted.
//   GET  /api/vk?region=Minsk&offset=0&limit=20          -> ApiFlatsResponse with VkFlats only (a page, newest first)
//   GET  /api/vk?region=Minsk&search=text                -> the same, posts whose Message or OwnerName holds the text
//   GET  /api/flats/{id}                                 -> FlatDetails {Id, Url, SiteId, Source, PlacedTime, Name,
//        Phones[], Photos[], Info, InfoEnglish, Email, PriceInfo, ContactInfo {Id, Phone, ViberPhone, WhatsAppPhone,
//        TelegramNick, Name, CallFrom, CallTo}, Archived, DateArchived, Zashkvared, RelatedCount, PriceRecordCount,
//        Clicks}
//   GET  /api/related?phone=+375291112233[&exclude={id}] -> ApiRelatedResponse {ActiveAds[], ArchivedAds[]} of
//        ArchiveFlat {Id, Size, PriceUsd, Source, PlacedTime, Address, StillActive, Url}: the listings, live and
//        archived, with that phone (compared by the last 9 digits)
//   GET  /api/flats/{id}/prices                          -> PriceRecord[] {Price (USD), Symbol ("", "↑", "↓"),
//        PriceFormatted ("$55 000"), ChangedOn ("dd.MM.yyyy")}, oldest first
//   GET  /api/course                                     -> the dollar course, a number (BYN for 1 USD), e.g. 3.27
//   POST /api/flats/{id}/stats/{context}                 -> {FlatId, Context, Count}; counts one StatsContext event
//   POST /api/abuse    body Abuse {FlatId, UserEmail, Type (AbuseType), UserMessage, IsVk, ClientId} -> {Count}
//   SignalR hub /hubs/updates: invoke RegisterDeviceToken(string token, string clientId, bool pushesEnabled)
//        (clientId may be null: the connection then stands for the client); answers the number of clients known.
//
// Outside services (point the helpers' base addresses here):
//   GET|POST /bot{token}/getMe | sendMessage | sendDocument   Telegram Bot API: sendMessage takes chat_id and text
//        from the query, a form or JSON; sendDocument a multipart form with chat_id, document (a file, or
//        attach://<part>) and caption. Answers {"ok":true,"result":Message{message_id, from, date, chat{id,type},
//        text | caption, document{file_id, file_unique_id, file_name, mime_type, file_size}}}.
//   POST /v2/translate   DeepL: form or JSON with text (repeatable), target_lang, source_lang; key in the header
//        "Authorization: DeepL-Auth-Key <key>" or the auth_key field -> {"translations":[{"detected_source_language",
//        "text"}]}. No translator here: the text comes back marked, "[EN] original text".
//   GET  /translate_a/t?client=gtx&sl=ru&tl=en&q=...     Google gtx -> ["[EN] original text"]
//
// Admin (for tests and for changing the data while the app runs):
//   GET  /admin/flats                          all listings with their server fields (Details, UpdatedTime, ArchivedTime)
//   POST /admin/flats         body listing     add, or change the fields given of a known one (by Source+SiteId or
//        Id); new: PlacedTime = now unless PlacedTime or AgeHours (hours ago) is given; changed: UpdatedTime = now
//        (sent as FixedFlats), a new price adds a price record. Details {Name, Phones[], Photos[], Info, ...} hold
//        the phones. Answers the listing.
//   POST /admin/flats/{id}/archive             archives a listing (sent among ArchivedFlats)
//   GET  /admin/vk; POST /admin/vk body VK post (upsert; DatePosted = now unless given); POST /admin/vk/{id}/archive
//   POST /admin/messages      body {Id?, Title, Text, DatePosted?}   adds a news message
//   POST /admin/course?value=3.3               sets the dollar course
//   POST /admin/ad            body Ad {IsBanner, CreativeUrl, LeadUrl, CampaignId} or null
//   GET  /admin/stats, /admin/abuse, /admin/tokens   what the app sent
//   GET  /admin/telegram  (chats and message counts), /admin/telegram/{chatId}  (its messages, with file contents)
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Bravetec.Common.Core.Entities;
using ListingsServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

var port = 5080;
for (var i = 0; i < args.Length; i++)
{
    var value = args[i] == "--port" && i + 1 < args.Length ? args[++i] : args[i].StartsWith("--port=") ? args[i].Substring(7) : args[i];
    if (int.TryParse(value, out var number))
        port = number;
}

var store = new Store(Path.Combine(AppContext.BaseDirectory, "data.json"));
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => Store.Configure(o.SerializerOptions));
builder.Services.AddSignalR();
builder.Services.AddSingleton(store);
builder.Services.AddSingleton<TokenStore>();
var app = builder.Build();

T Parse<T>(string text) where T : struct, Enum => (T)EnumNumberConverter.Parse(typeof(T), text);
T? Optional<T>(string text) where T : struct, Enum => string.IsNullOrEmpty(text) ? null : Parse<T>(text);
DateTime Since(string text) => string.IsNullOrEmpty(text) ? DateTime.MinValue
    : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
IResult Found(object answer) => answer == null ? Results.NotFound() : Results.Ok(answer);

// Bad parameters (a region that is no Region, a time that is no time, a listing without Source) answer 400.
app.Use(async (context, next) =>
{
    try
    {
        await next(context);
    }
    catch (Exception e) when (e is FormatException || e is JsonException || e is ArgumentException)
    {
        context.Response.StatusCode = 400;
        await context.Response.WriteAsync(e.Message);
    }
});

app.MapGet("/api/flats", (HttpResponse response, string region, string adType, string since, int? offset, int? limit, bool? forMap) =>
{
    var (answer, time) = store.Feed(Optional<Region>(region), Optional<AdType>(adType), Since(since), offset ?? 0, limit ?? 0, forMap ?? false);
    response.Headers["X-Server-Time"] = time.ToString("O");
    return answer;
});
app.MapGet("/api/vk", (string region, int? offset, int? limit, string search) =>
    new FlatsResponse { VkFlats = store.Vk(Optional<Region>(region), offset ?? 0, limit ?? 20, search) });
app.MapGet("/api/flats/{id}", (string id) => Found(store.Details(id)));
app.MapGet("/api/related", (string phone, string exclude) => store.RelatedByPhone(phone, exclude));
app.MapGet("/api/flats/{id}/prices", (string id) => Found(store.Prices(id)));
app.MapGet("/api/course", () => store.Course);
app.MapPost("/api/flats/{id}/stats/{context}", (string id, string context) =>
{
    var (name, count) = store.AddStat(id, context);
    return new { FlatId = id, Context = name, Count = count };
});
app.MapPost("/api/abuse", (Abuse abuse) => new { Count = store.AddAbuse(abuse) });
app.MapHub<UpdatesHub>("/hubs/updates");

app.MapGet("/admin/flats", () => store.AllFlats());
app.MapPost("/admin/flats", (JsonObject body) =>
{
    var flat = store.Upsert(body);
    return flat;
});
app.MapPost("/admin/flats/{id}/archive", (string id) =>
{
    var flat = store.ArchiveFlat(id);
    return Found(flat);
});
app.MapGet("/admin/vk", () => store.AllVk());
app.MapPost("/admin/vk", (VkPost post) =>
{
    var saved = store.UpsertVk(post);
    return saved;
});
app.MapPost("/admin/vk/{id}/archive", (string id) =>
{
    var post = store.ArchiveVk(id);
    return Found(post);
});
app.MapPost("/admin/messages", (SystemMessage message) =>
{
    var saved = store.AddMessage(message);
    return saved;
});
app.MapPost("/admin/course", (float value) =>
{
    store.Course = value;
    return value;
});
app.MapPost("/admin/ad", (JsonElement ad) =>
{
    store.SetAd(ad.ValueKind == JsonValueKind.Null ? null : ad.Clone());
    return Results.Ok();
});
app.MapGet("/admin/stats", () => store.AllStats());
app.MapGet("/admin/abuse", () => store.Abuses());
app.MapGet("/admin/tokens", (TokenStore tokens) => tokens.Tokens);

Outside.Map(app);

Console.WriteLine($"ListingsServer on http://127.0.0.1:{port}: {store.Summary}");
app.Run();
