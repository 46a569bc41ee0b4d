// Stand-in for the app's backend server (and the Telegram/DeepL/Google endpoints it calls), which can't be had here:
// the data it serves (listings, VK posts, news, price history, statistics, complaints, dollar course), kept
// in memory under one lock, loaded from data.json beside the program. Routes are listed in Program.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;

namespace ListingsServer
{
    /// <summary>
    /// A listing: the fields of the app's Flat (Location, Options, Capacity, Conditions) plus what only the server
    /// keeps: Details (phones, text, photos), AgeHours (data file: placed that many hours before start), and the
    /// update and archive times. The feed sends a copy without the server-only fields.
    /// </summary>
    public class Listing
    {
        public int SiteId { get; set; }
        public int Size { get; set; }
        public string Photo { get; set; }
        public float PriceByn { get; set; }
        public float PriceUsd { get; set; }
        public float Czynsz { get; set; }
        public float CzynszUsd { get; set; }
        public float MeterPrice { get; set; }
        public float MeterPricePln { get; set; }
        public FlatSource Source { get; set; }
        public AdType AdType { get; set; }
        public Region Region { get; set; }
        public bool IsPhoneNew { get; set; }
        public int Zashkvar { get; set; }
        public bool Zashkvared { get; set; }
        public DateTime DateParsed { get; set; }
        public DateTime PlacedTime { get; set; }
        public string Id => $"{Source}_{SiteId}";
        public string Url { get; set; }
        public int Rank { get; set; }
        public bool IsActive { get; set; } = true;
        public Location Location { get; set; } = new Location();
        public Dictionary<string, JsonElement> Options { get; set; }
        public Capacity Capacity { get; set; }
        public Dictionary<string, JsonElement> Conditions { get; set; }

        public Details Details { get; set; }
        public double? AgeHours { get; set; }
        public DateTime? UpdatedTime { get; set; }
        public DateTime? ArchivedTime { get; set; }

        public Listing ForFeed()
        {
            var copy = (Listing)MemberwiseClone();
            copy.Details = null;
            copy.AgeHours = null;
            copy.UpdatedTime = null;
            copy.ArchivedTime = null;
            return copy;
        }
    }

    public class Location
    {
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public MinskDistrict MinskDistrict { get; set; }
        public WarsawDistrict WarsawDistrict { get; set; }
        public List<MinskSubDistrict> MinskSubDistricts { get; set; }
        public Metro Metro { get; set; }
        public MetroWarsaw MetroWarsaw { get; set; }
        public int MinutesToMetro { get; set; }
    }

    public class Capacity
    {
        public int People { get; set; }
        public int SleepingPlaces { get; set; }
    }

    public class Details
    {
        public string Name { get; set; }
        public List<string> Phones { get; set; } = new List<string>();
        public List<string> Photos { get; set; }
        public string Info { get; set; }
        public string InfoEnglish { get; set; }
        public string Email { get; set; }
        public string PriceInfo { get; set; }
        public ContactInfo ContactInfo { get; set; }
    }

    public class ContactInfo
    {
        public string Id { get; set; }
        public string Phone { get; set; }
        public string ViberPhone { get; set; }
        public string WhatsAppPhone { get; set; }
        public string TelegramNick { get; set; }
        public string Name { get; set; }
        public int CallFrom { get; set; }
        public int CallTo { get; set; }
    }

    /// <summary>The app's FlatDetails as GET /api/flats/{id} answers it.</summary>
    public class FlatDetailsOut
    {
        public string Id { get; set; }
        public string Url { get; set; }
        public int SiteId { get; set; }
        public FlatSource Source { get; set; }
        public DateTime PlacedTime { get; set; }
        public string Name { get; set; }
        public List<string> Phones { get; set; }
        public List<string> Photos { get; set; }
        public string Info { get; set; }
        public string InfoEnglish { get; set; }
        public string Email { get; set; }
        public string PriceInfo { get; set; }
        public ContactInfo ContactInfo { get; set; }
        public bool Archived { get; set; }
        public DateTime DateArchived { get; set; }
        public bool Zashkvared { get; set; }
        public int RelatedCount { get; set; }
        public int PriceRecordCount { get; set; }
        public int Clicks { get; set; }
    }

    /// <summary>A VK post: the fields of 002's IFlatVk.</summary>
    public class VkPost
    {
        public string Id { get; set; }
        public string VkLink { get; set; }
        public string Message { get; set; }
        public DateTime DatePosted { get; set; }
        public string OwnerName { get; set; }
        public int OwnerId { get; set; }
        public string OwnerPhoto { get; set; }
        public bool Closed { get; set; }
        public DateTime DateArchived { get; set; }
        public bool Archived { get; set; }
        public Region Region { get; set; }
        public double? AgeHours { get; set; }
    }

    public class SystemMessage
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime DatePosted { get; set; }
        public double? AgeHours { get; set; }
    }

    /// <summary>The app's ApiFlatsResponse.</summary>
    public class FlatsResponse
    {
        public JsonElement? Ad { get; set; }
        public List<Listing> NewFlats { get; set; } = new List<Listing>();
        public List<string> ArchivedFlats { get; set; } = new List<string>();
        public List<Listing> FixedFlats { get; set; } = new List<Listing>();
        public List<VkPost> VkFlats { get; set; } = new List<VkPost>();
        public List<string> ArchivedFlatsVk { get; set; } = new List<string>();
        public List<SystemMessage> SystemMessages { get; set; } = new List<SystemMessage>();
    }

    /// <summary>The app's ArchiveFlat (an item of ApiRelatedResponse).</summary>
    public record ArchiveFlatOut(string Id, int Size, float PriceUsd, FlatSource Source, DateTime PlacedTime,
        string Address, bool StillActive, string Url);

    public record RelatedOut(List<ArchiveFlatOut> ActiveAds, List<ArchiveFlatOut> ArchivedAds);

    /// <summary>The app's PriceRecord (its Color is left to the app).</summary>
    public record PriceRecordOut(float Price, string Symbol, string PriceFormatted, string ChangedOn);

    public class Abuse
    {
        public string FlatId { get; set; }
        public string UserEmail { get; set; }
        public AbuseType Type { get; set; }
        public string UserMessage { get; set; }
        public bool IsVk { get; set; }
        public string ClientId { get; set; }
        public DateTime Received { get; set; }
    }

    class DataFile
    {
        public float DollarCourse { get; set; }
        public JsonElement? Ad { get; set; }
        public List<Listing> Flats { get; set; } = new List<Listing>();
        public List<VkPost> VkFlats { get; set; } = new List<VkPost>();
        public List<SystemMessage> SystemMessages { get; set; } = new List<SystemMessage>();
    }

    /// <summary>
    /// Enums as the app's Newtonsoft.Json writes them: numbers. Reads numbers, member names or [EnumMember] values.
    /// </summary>
    public sealed class EnumNumberConverter : JsonConverterFactory
    {
        public override bool CanConvert(Type type) => type.IsEnum;

        public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options) =>
            (JsonConverter)Activator.CreateInstance(typeof(Converter<>).MakeGenericType(type));

        public static object Parse(Type type, string text)
        {
            if (Enum.TryParse(type, text, true, out var value))
                return value;
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (string.Equals(field.GetCustomAttribute<EnumMemberAttribute>()?.Value, text, StringComparison.OrdinalIgnoreCase))
                    return field.GetValue(null);
            }
            throw new JsonException($"'{text}' is not a {type.Name}");
        }

        sealed class Converter<T> : JsonConverter<T> where T : struct, Enum
        {
            public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) =>
                reader.TokenType == JsonTokenType.Number
                    ? (T)Enum.ToObject(typeof(T), reader.GetInt64())
                    : (T)Parse(typeof(T), reader.GetString());

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) =>
                writer.WriteNumberValue(Convert.ToInt64(value));
        }
    }

    public sealed class Store
    {
        public const string NoPhoto = "http://i.piccy.info/i9/2e65dd1d52b4a45f2cbfc8cd7e9d9265/1569073766/225629/1338523/empty.png";

        public static readonly JsonSerializerOptions Json = Configure(new JsonSerializerOptions());

        static readonly Dictionary<string, Type> OptionEnums = new Dictionary<string, Type>
        {
            ["WallMaterial"] = typeof(WallMaterial),
            ["Renovation"] = typeof(Renovation),
            ["Status"] = typeof(Status),
            ["Project"] = typeof(Project),
            ["BuildingTypeNew"] = typeof(BuildingType)
        };

        readonly object _gate = new object();
        readonly Dictionary<string, Listing> _flats = new Dictionary<string, Listing>();
        readonly Dictionary<string, VkPost> _vk = new Dictionary<string, VkPost>();
        readonly List<SystemMessage> _messages = new List<SystemMessage>();
        readonly Dictionary<string, List<(float Price, DateTime At)>> _prices = new Dictionary<string, List<(float, DateTime)>>();
        readonly Dictionary<string, SortedDictionary<string, int>> _stats = new Dictionary<string, SortedDictionary<string, int>>();
        readonly List<Abuse> _abuses = new List<Abuse>();
        float _course;
        JsonElement? _ad;
        DateTime _last;

        public static JsonSerializerOptions Configure(JsonSerializerOptions o)
        {
            o.PropertyNamingPolicy = null;
            o.PropertyNameCaseInsensitive = true;
            o.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            o.NumberHandling = JsonNumberHandling.AllowReadingFromString;
            o.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            o.ReadCommentHandling = JsonCommentHandling.Skip;
            o.AllowTrailingCommas = true;
            o.Converters.Add(new EnumNumberConverter());
            return o;
        }

        public Store(string path)
        {
            var data = JsonSerializer.Deserialize<DataFile>(File.ReadAllText(path), Json);
            lock (_gate)
            {
                var start = Now();
                _course = data.DollarCourse;
                _ad = data.Ad;
                foreach (var flat in data.Flats)
                {
                    Place(flat, start);
                    if (!flat.IsActive)
                        flat.ArchivedTime ??= start.AddHours(-1);
                    _flats[flat.Id] = flat;
                    _prices[flat.Id] = new List<(float, DateTime)> { (flat.PriceUsd, flat.PlacedTime) };
                }
                foreach (var post in data.VkFlats)
                    _vk[post.Id] = PlaceVk(post, start);
                foreach (var message in data.SystemMessages)
                    _messages.Add(PlaceMessage(message, start));
            }
        }

        public string Summary
        {
            get
            {
                lock (_gate)
                    return $"{_flats.Count} listings, {_vk.Count} VK posts, {_messages.Count} news";
            }
        }

        /// <summary>Server time, strictly increasing, so "after the time of my last answer" never misses a change.</summary>
        DateTime Now()
        {
            var now = DateTime.UtcNow;
            if (now <= _last)
                now = _last.AddTicks(1);
            return _last = now;
        }

        static DateTime Utc(DateTime time) =>
            time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);

        static DateTime Placed(DateTime given, double? ageHours, DateTime now) =>
            given != default ? Utc(given) : ageHours != null ? now.AddHours(-ageHours.Value) : now;

        /// <summary>Fills the times and the derived fields of a listing.</summary>
        void Place(Listing flat, DateTime now)
        {
            flat.PlacedTime = Placed(flat.PlacedTime, flat.AgeHours, now);
            flat.AgeHours = null;
            flat.DateParsed = flat.DateParsed == default ? flat.PlacedTime : Utc(flat.DateParsed);
            flat.UpdatedTime ??= flat.PlacedTime;
            if (string.IsNullOrEmpty(flat.Photo))
                flat.Photo = flat.Details?.Photos?.FirstOrDefault() ?? NoPhoto;
            if (flat.Options != null)
            {
                foreach (var key in flat.Options.Keys.ToList())
                {
                    if (OptionEnums.TryGetValue(key, out var type) && flat.Options[key].ValueKind == JsonValueKind.String)
                        flat.Options[key] = JsonSerializer.SerializeToElement(Convert.ToInt64(EnumNumberConverter.Parse(type, flat.Options[key].GetString())));
                }
                if (flat.AdType == AdType.Sale && flat.Options.TryGetValue("TotalSquare", out var square) && square.TryGetInt32(out var meters) && meters > 0)
                {
                    if (flat.MeterPrice == 0)
                        flat.MeterPrice = MathF.Round(flat.PriceUsd / meters);
                    if (flat.MeterPricePln == 0 && flat.Region >= Region.Warsaw)
                        flat.MeterPricePln = MathF.Round(flat.PriceByn / meters);
                }
            }
        }

        static VkPost PlaceVk(VkPost post, DateTime now)
        {
            post.DatePosted = Placed(post.DatePosted, post.AgeHours, now);
            post.AgeHours = null;
            return post;
        }

        static SystemMessage PlaceMessage(SystemMessage message, DateTime now)
        {
            message.DatePosted = Placed(message.DatePosted, message.AgeHours, now);
            message.AgeHours = null;
            return message;
        }

        /// <summary>
        /// The feed: live listings of the region and deal type placed after `since`, newest first, paged; on the
        /// first page (offset 0) also the listings changed and the ids archived after `since`, VK posts, the ids of
        /// VK posts archived and news posted after it. Returns the answer and the server time it was taken at.
        /// </summary>
        public (FlatsResponse Answer, DateTime Time) Feed(Region? region, AdType? adType, DateTime since, int offset, int limit, bool forMap)
        {
            lock (_gate)
            {
                var now = Now();
                bool Match(Listing f) => (region == null || f.Region == region) && (adType == null || f.AdType == adType);
                var live = _flats.Values
                    .Where(f => f.ArchivedTime == null && Match(f) && (!forMap || f.Location.Latitude != 0 && f.Location.Longitude != 0))
                    .ToList();
                var answer = new FlatsResponse
                {
                    Ad = _ad,
                    NewFlats = live.Where(f => f.PlacedTime > since).OrderByDescending(f => f.PlacedTime)
                        .Skip(Math.Max(offset, 0)).Take(limit > 0 ? limit : int.MaxValue).Select(f => f.ForFeed()).ToList()
                };
                if (offset <= 0)
                {
                    answer.FixedFlats = live.Where(f => f.PlacedTime <= since && f.UpdatedTime > since)
                        .OrderByDescending(f => f.UpdatedTime).Select(f => f.ForFeed()).ToList();
                    answer.ArchivedFlats = _flats.Values.Where(f => f.ArchivedTime > since && Match(f))
                        .OrderByDescending(f => f.ArchivedTime).Select(f => f.Id).ToList();
                    answer.VkFlats = _vk.Values.Where(v => !v.Archived && (region == null || v.Region == region) && v.DatePosted > since)
                        .OrderByDescending(v => v.DatePosted).Take(50).ToList();
                    answer.ArchivedFlatsVk = _vk.Values.Where(v => v.Archived && v.DateArchived > since && (region == null || v.Region == region))
                        .Select(v => v.Id).ToList();
                    answer.SystemMessages = _messages.Where(m => m.DatePosted > since).OrderByDescending(m => m.DatePosted).ToList();
                }
                return (answer, now);
            }
        }

        /// <summary>Live VK posts of the region, newest first: a page, or those whose text or owner holds `search`.</summary>
        public List<VkPost> Vk(Region? region, int offset, int limit, string search)
        {
            lock (_gate)
            {
                return _vk.Values
                    .Where(v => !v.Archived && (region == null || v.Region == region))
                    .Where(v => string.IsNullOrWhiteSpace(search)
                                || (v.Message ?? "").Contains(search.Trim(), StringComparison.OrdinalIgnoreCase)
                                || (v.OwnerName ?? "").Contains(search.Trim(), StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(v => v.DatePosted)
                    .Skip(Math.Max(offset, 0)).Take(limit > 0 ? limit : int.MaxValue).ToList();
            }
        }

        public FlatDetailsOut Details(string id)
        {
            lock (_gate)
            {
                if (!_flats.TryGetValue(id, out var f))
                    return null;
                var d = f.Details ?? new Details();
                return new FlatDetailsOut
                {
                    Id = f.Id, Url = f.Url, SiteId = f.SiteId, Source = f.Source, PlacedTime = f.PlacedTime,
                    Name = d.Name, Phones = d.Phones ?? new List<string>(),
                    Photos = d.Photos ?? (f.Photo == NoPhoto ? new List<string>() : new List<string> { f.Photo }),
                    Info = d.Info, InfoEnglish = d.InfoEnglish, Email = d.Email, PriceInfo = d.PriceInfo,
                    ContactInfo = d.ContactInfo ?? new ContactInfo { Id = f.Id, Phone = d.Phones?.FirstOrDefault(), Name = d.Name },
                    Archived = f.ArchivedTime != null, DateArchived = f.ArchivedTime ?? default, Zashkvared = f.Zashkvared,
                    RelatedCount = RelatedTo(f).Count(), PriceRecordCount = _prices.TryGetValue(id, out var p) ? p.Count : 0,
                    Clicks = _stats.TryGetValue(id, out var s) ? s.Values.Sum() : 0
                };
            }
        }

        /// <summary>Last 9 digits of a phone, so "+375 29 111-22-33" and "80291112233" match.</summary>
        static string PhoneKey(string phone)
        {
            var digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
            return digits.Length > 9 ? digits.Substring(digits.Length - 9) : digits;
        }

        IEnumerable<Listing> WithPhone(string phone, string exceptId)
        {
            var key = PhoneKey(phone);
            return key.Length == 0
                ? Enumerable.Empty<Listing>()
                : _flats.Values.Where(f => f.Id != exceptId && f.Details?.Phones != null && f.Details.Phones.Any(p => PhoneKey(p) == key));
        }

        IEnumerable<Listing> RelatedTo(Listing flat) =>
            (flat.Details?.Phones ?? new List<string>()).SelectMany(p => WithPhone(p, flat.Id)).Distinct();

        static RelatedOut Related(IEnumerable<Listing> flats)
        {
            ArchiveFlatOut Out(Listing f) => new ArchiveFlatOut(f.Id, f.Size, f.PriceUsd, f.Source, f.PlacedTime, f.Location?.Address, f.ArchivedTime == null, f.Url);
            var list = flats.ToList();
            return new RelatedOut(
                list.Where(f => f.ArchivedTime == null).OrderByDescending(f => f.PlacedTime).Select(Out).ToList(),
                list.Where(f => f.ArchivedTime != null).OrderByDescending(f => f.ArchivedTime).Select(Out).ToList());
        }

        /// <summary>Listings, live and archived, with this phone (other than `exceptId`).</summary>
        public RelatedOut RelatedByPhone(string phone, string exceptId)
        {
            lock (_gate)
                return Related(WithPhone(phone, exceptId));
        }

        public List<PriceRecordOut> Prices(string id)
        {
            lock (_gate)
            {
                if (!_prices.TryGetValue(id, out var records))
                    return null;
                var list = new List<PriceRecordOut>();
                for (var i = 0; i < records.Count; i++)
                {
                    var (price, at) = records[i];
                    var symbol = i == 0 ? "" : price > records[i - 1].Price ? "↑" : "↓";
                    list.Add(new PriceRecordOut(price, symbol, "$" + price.ToString("#,0", Number), at.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture)));
                }
                return list;
            }
        }

        static readonly NumberFormatInfo Number = new NumberFormatInfo { NumberGroupSeparator = " " };

        public (string Context, int Count) AddStat(string id, string context)
        {
            var name = int.TryParse(context, out var n) ? ((StatsContext)n).ToString()
                : Enum.TryParse<StatsContext>(context, true, out var known) ? known.ToString() : context;
            lock (_gate)
            {
                if (!_stats.TryGetValue(id, out var counts))
                    _stats[id] = counts = new SortedDictionary<string, int>();
                counts.TryGetValue(name, out var count);
                return (name, counts[name] = count + 1);
            }
        }

        public Dictionary<string, SortedDictionary<string, int>> AllStats()
        {
            lock (_gate)
                return _stats.ToDictionary(p => p.Key, p => new SortedDictionary<string, int>(p.Value));
        }

        public int AddAbuse(Abuse abuse)
        {
            lock (_gate)
            {
                abuse.Received = Now();
                _abuses.Add(abuse);
                return _abuses.Count;
            }
        }

        public List<Abuse> Abuses()
        {
            lock (_gate)
                return _abuses.ToList();
        }

        public float Course
        {
            get { lock (_gate) return _course; }
            set { lock (_gate) _course = value; }
        }

        public void SetAd(JsonElement? ad)
        {
            lock (_gate)
                _ad = ad;
        }

        public List<Listing> AllFlats()
        {
            lock (_gate)
                return _flats.Values.OrderByDescending(f => f.PlacedTime).ToList();
        }

        /// <summary>
        /// Adds a listing, or changes the fields given of a known one (keyed by Source and SiteId, or by Id). A new
        /// one is placed now unless PlacedTime or AgeHours is given; a changed one keeps its PlacedTime and gets
        /// UpdatedTime now, so the feed sends it among FixedFlats; a price change adds a price record.
        /// </summary>
        public Listing Upsert(JsonObject body)
        {
            if (body["Id"] is JsonValue idValue && Find(body, "Source") == null && Find(body, "SiteId") == null)
            {
                var parts = idValue.ToString().Split('_');
                body["Source"] = parts[0];
                body["SiteId"] = parts.Length > 1 ? parts[1] : "0";
            }
            var probe = body.Deserialize<Listing>(Json);
            if (probe.Source == FlatSource.Default || probe.SiteId <= 0)
                throw new ArgumentException("a listing needs Source and SiteId (or Id \"<Source>_<SiteId>\")");
            lock (_gate)
            {
                var now = Now();
                var known = _flats.TryGetValue(probe.Id, out var old);
                var node = known ? JsonSerializer.SerializeToNode(old, Json).AsObject() : new JsonObject();
                Merge(node, body);
                var flat = node.Deserialize<Listing>(Json);
                // A live listing keeps its place in time; a new one, or an archived one given again, is placed anew.
                var keep = known && old.ArchivedTime == null && Find(body, "PlacedTime") == null && Find(body, "AgeHours") == null;
                if (Find(body, "PlacedTime") == null)
                    flat.PlacedTime = keep ? old.PlacedTime : default;
                if (Find(body, "DateParsed") == null)
                    flat.DateParsed = keep ? old.DateParsed : default;
                flat.UpdatedTime = null;
                Place(flat, now);
                flat.UpdatedTime = now;
                flat.ArchivedTime = null;
                flat.IsActive = true;
                if (!known)
                    _prices[flat.Id] = new List<(float, DateTime)> { (flat.PriceUsd, flat.PlacedTime) };
                else if (flat.PriceUsd != old.PriceUsd)
                    _prices[flat.Id].Add((flat.PriceUsd, now));
                _flats[flat.Id] = flat;
                return flat;
            }
        }

        static string Find(JsonObject node, string name) =>
            node.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Copies the fields of `from` onto `to`; objects (Location, Options, Details...) field by field.</summary>
        static void Merge(JsonObject to, JsonObject from)
        {
            foreach (var (name, value) in from.ToList())
            {
                var key = Find(to, name) ?? name;
                if (value is JsonObject inner && to[key] is JsonObject target)
                    Merge(target, inner);
                else
                    to[key] = value?.DeepClone();
            }
        }

        public Listing ArchiveFlat(string id)
        {
            lock (_gate)
            {
                if (!_flats.TryGetValue(id, out var flat))
                    return null;
                if (flat.ArchivedTime == null)
                {
                    flat.ArchivedTime = flat.UpdatedTime = Now();
                    flat.IsActive = false;
                }
                return flat;
            }
        }

        /// <summary>Adds or replaces a VK post; posted now unless DatePosted or AgeHours is given.</summary>
        public VkPost UpsertVk(VkPost post)
        {
            lock (_gate)
            {
                var now = Now();
                post.Id ??= $"vk_{post.OwnerId}_{_vk.Count + 1}";
                if (_vk.TryGetValue(post.Id, out var old) && post.DatePosted == default && post.AgeHours == null)
                    post.DatePosted = old.DatePosted;
                post.Archived = false;
                post.DateArchived = default;
                return _vk[post.Id] = PlaceVk(post, now);
            }
        }

        public VkPost ArchiveVk(string id)
        {
            lock (_gate)
            {
                if (!_vk.TryGetValue(id, out var post))
                    return null;
                if (!post.Archived)
                {
                    post.Archived = true;
                    post.DateArchived = Now();
                }
                return post;
            }
        }

        public List<VkPost> AllVk()
        {
            lock (_gate)
                return _vk.Values.OrderByDescending(v => v.DatePosted).ToList();
        }

        /// <summary>Adds a news message; posted now unless DatePosted or AgeHours is given.</summary>
        public SystemMessage AddMessage(SystemMessage message)
        {
            lock (_gate)
            {
                message.Id ??= $"sys-{_messages.Count + 1}";
                _messages.RemoveAll(m => m.Id == message.Id);
                _messages.Add(PlaceMessage(message, Now()));
                return message;
            }
        }
    }
}
