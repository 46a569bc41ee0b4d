/*
 * Shows one listing's details and acts on them. The constructor reads the stored listing, works
 * out how long its phone still waits, wires the commands and message handlers, and starts
 * LoadAsync. LoadAsync fetches the server's details, then the listings related by phone, then the
 * price history, and posts each result to the main thread. The static _shown marks the instance
 * that answers like and share taps and watched ads, so an older details instance that is still
 * subscribed ignores them. Likes, notes and hiding save the stored listing to the database and
 * send a message so that other screens can update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;
using Bravetec.Common.Core.Utils.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;
using ZenreMex.Helpers;
using ZenreMex.Messages;
using ZenreMex.Messages.Ads;
using ZenreMex.Messages.CallControl;
using ZenreMex.Messages.UserNotes;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.Views;
using ZenreMex.Web;

namespace ZenreMex.ViewModel
{
    /// <summary>
    /// A listing's details: the stored listing (FlatIncluded) and the server's details with its
    /// phones and photos (FlatDetails). Like, note, hide, share, source, translation, related
    /// listings by phone, price history and report. For a free user a fresh listing's phone waits
    /// App.Delay minutes after it was found, or until an ad is watched.
    /// </summary>
    public class FlatDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// The id used for every server call, stat, report and outgoing message. It is set once and
        /// never changes.
        /// </summary>
        private readonly string _flatId;
        /// <summary>
        /// Null when the store has no listing with this id, so every method that uses it checks for
        /// null first.
        /// </summary>
        private FlatMobile _flatIncluded;
        private FlatDetailsMobile _flatDetails;
        /// <summary>
        /// These lists start empty rather than null, so their Count checks work before LoadAsync
        /// fills them.
        /// </summary>
        private List<FlatDetailsPhoto> _photos = new List<FlatDetailsPhoto>();
        private List<ArchiveFlat> _relatedFlats = new List<ArchiveFlat>();
        private List<PriceRecord> _priceRecords = new List<PriceRecord>();
        private bool _adProtected;
        private string _adRemained;
        private bool _isRelatedLoading;
        private bool _isCalled;
        private bool _isAgentTapped;
        private bool _isNotActualTapped;
        private bool _isNoteEditing;
        private string _noteText;
        private string _translatedInfo;
        /// <summary>
        /// Set while a translation is pending, so a second tap on translate does nothing until the
        /// first returns.
        /// </summary>
        private bool _isTranslating;

        /// <summary>
        /// The details on show: only they answer the taps of their controls (like, share) and a watched ad.
        /// </summary>
        private static FlatDetailViewModel _shown;

        public FlatDetailViewModel(string flatId)
        {
            _flatId = flatId;
            // Claimed at construction, so the newest details answer taps even before OnAppearing
            // runs.
            _shown = this;
            _flatIncluded = App.AppDataSource.GetFlat(flatId);
            _noteText = _flatIncluded?.UserNote;
            // ProtectionLeft reads FlatIncluded, so these lines must follow the read above. They
            // set the fields directly, so no change notices are raised.
            _adProtected = ProtectionLeft > TimeSpan.Zero;
            _adRemained = FormatRemained(ProtectionLeft);
            // The spinner stays on until LoadAsync posts the server's details.
            ProgressVisibility = true;

            CallCommand = new Command(Call);
            ShowAdCommand = new Command(ShowAd);
            LikeCommand = new Command(ChangeLike);
            SaveNoteCommand = new Command(SaveNote);
            DeleteNoteCommand = new Command(DeleteNote);
            ShareCommand = new Command(Share);
            TranslateCommand = new Command(async () => await TranslateAsync());
            OpenAdUrlCommand = new Command(() => OpenUrl(App.Ad?.LeadUrl));
            ShowAbuseViewCommand = new Command(() => Navigate(new AbusePage(new AbusePageViewModel(_flatId))).Forget());
            PriceInfoCommand = new Command(() => App.ShowLongToast(FlatDetails?.PriceInfo));
            MapCommand = new Command(OpenMap);
            AgentTappedCommand = new Command(() => SendFeedback(AbuseType.Agency));
            NotActualTappedCommand = new Command(() => SendFeedback(AbuseType.NonActual));

            // Like and share taps arrive as messages, and Subscribe passes them only to the
            // instance in _shown.
            Subscribe<LikeTappedMessage>(message => ChangeLike());
            Subscribe<ShareTappedMessage>(message => Share());
            Subscribe<RelatedTappedMessage>(message => App.LogEvent("card_related_click"));
            Subscribe<AdWatchedMessage>(message =>
            {
                // Cleared for every instance, whatever the result. Only the shown instance, and
                // only on success, marks the listing as ad-viewed, saves it and recomputes the
                // wait.
                App.ShowsAd = false;
                if (message.Result && _flatIncluded != null && _shown == this)
                {
                    _flatIncluded.IsAdViewed = true;
                    App.DbInstance.SaveChangesInTable(_flatIncluded).Forget();
                    UpdateProtection();
                }
            });

            // Not awaited: the page opens at once and fills in as each fetch returns.
            LoadAsync().Forget();

            // The countdown of a protected phone, once a second until it ends.
            if (_adProtected)
            {
                // Device.StartTimer repeats while the callback returns true. Returning AdProtected
                // stops the countdown once the wait hits zero or a watched ad lifts it.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    UpdateProtection();
                    return AdProtected;
                });
            }
        }

        public ICommand CallCommand { get; }
        public ICommand ShowAdCommand { get; }
        public ICommand LikeCommand { get; }
        public ICommand SaveNoteCommand { get; }
        public ICommand DeleteNoteCommand { get; }
        public ICommand ShareCommand { get; }
        public ICommand TranslateCommand { get; }
        public ICommand OpenAdUrlCommand { get; }
        public ICommand ShowAbuseViewCommand { get; }
        public ICommand PriceInfoCommand { get; }
        public ICommand MapCommand { get; }
        public ICommand AgentTappedCommand { get; }
        public ICommand NotActualTappedCommand { get; }

        public FlatMobile FlatIncluded
        {
            get => _flatIncluded;
            private set => SetProperty(ref _flatIncluded, value);
        }

        public FlatDetailsMobile FlatDetails
        {
            get => _flatDetails;
            private set => SetProperty(ref _flatDetails, value);
        }

        public List<FlatDetailsPhoto> Photos
        {
            get => _photos;
            private set => SetProperty(ref _photos, value);
        }

        public List<ArchiveFlat> RelatedFlats
        {
            get => _relatedFlats;
            private set => SetProperty(ref _relatedFlats, value);
        }

        public List<PriceRecord> PriceRecords
        {
            get => _priceRecords;
            private set => SetProperty(ref _priceRecords, value);
        }

        /// <summary>
        /// Needs at least two records; a single record leaves it false.
        /// </summary>
        public bool HasPriceRecords => PriceRecords.Count > 1;

        /// <summary>
        /// False while the details are still loading, so the empty-photo state appears only after
        /// the server has answered.
        /// </summary>
        public bool NoPhotos => FlatDetails != null && Photos.Count == 0;

        /// <summary>
        /// The phone is kept back (the call frame greyed, AdRemained shown) until the wait ends
        /// or an ad is watched.
        /// </summary>
        public bool AdProtected
        {
            get => _adProtected;
            private set
            {
                // SetProperty returns true only on a real change. Phone depends on AdProtected, so
                // its notice is raised here as well.
                if (SetProperty(ref _adProtected, value))
                {
                    OnPropertyChanged(nameof(Phone));
                }
            }
        }

        public string AdRemained
        {
            get => _adRemained;
            private set => SetProperty(ref _adRemained, value);
        }

        public string AdButtonText => "WatchAd".ProvideValue();

        /// <summary>
        /// The number to call; null while the phone is protected or unknown.
        /// </summary>
        public string Phone => AdProtected ? null : PhoneNumber;

        /// <summary>
        /// Ignores protection, so a listing whose phone is still held back still reports that it
        /// has one.
        /// </summary>
        public bool HasPhone => PhoneNumber.IsNotNullOrEmpty();

        /// <summary>
        /// 1 when the details show a call time; 2 otherwise, including while the details are null.
        /// </summary>
        public int NameRowSpan => FlatDetails?.CallTimeVisible == true ? 1 : 2;

        public string RelatedText => App.RelatedText;

        /// <summary>
        /// True during the related search even with an empty list, so the section can show its
        /// loading state.
        /// </summary>
        public bool IsRelatedVisible => RelatedFlats.Count > 0 || IsRelatedLoading;

        public bool IsRelatedHasValues => RelatedFlats.Count > 0;

        public bool IsRelatedLoading
        {
            get => _isRelatedLoading;
            private set => SetProperty(ref _isRelatedLoading, value);
        }

        public bool IsCalled
        {
            get => _isCalled;
            private set => SetProperty(ref _isCalled, value);
        }

        public bool IsAgentTapped
        {
            get => _isAgentTapped;
            private set => SetProperty(ref _isAgentTapped, value);
        }

        public bool IsNotActualTapped
        {
            get => _isNotActualTapped;
            private set => SetProperty(ref _isNotActualTapped, value);
        }

        public bool IsNoteEditing
        {
            get => _isNoteEditing;
            set => SetProperty(ref _isNoteEditing, value);
        }

        public string NoteText
        {
            get => _noteText;
            set => SetProperty(ref _noteText, value);
        }

        /// <summary>
        /// Reads the saved note, not NoteText, so unsaved edits don't count until SaveNote stores
        /// them.
        /// </summary>
        public bool HasNote => FlatIncluded?.UserNote.IsNotNullOrEmpty() == true;

        public string TranslatedInfo
        {
            get => _translatedInfo;
            private set
            {
                if (SetProperty(ref _translatedInfo, value))
                {
                    // IsTranslated is derived from TranslatedInfo, so it is notified only when the
                    // text actually changes.
                    OnPropertyChanged(nameof(IsTranslated));
                }
            }
        }

        public bool IsTranslated => TranslatedInfo.IsNotNullOrEmpty();

        public string FavoriteToolbarText => (FlatIncluded?.IsLiked == true ? "FavoriteRemove" : "FavoriteAdd").ProvideValue();

        /// <summary>
        /// Shown only to a free user, and only when an ad is set, is a banner, and has a creative
        /// URL.
        /// </summary>
        public bool ShowAdBanner => !App.IsPremiumUser && App.Ad != null && App.Ad.IsBanner && App.Ad.CreativeUrl.IsNotNullOrEmpty();

        public string AdImage => ShowAdBanner ? App.Ad.CreativeUrl : null;

        public double FontSizeSupraBig => App.FontSizeSupraBig;

        public double IconSize => App.FontSizeBig;

        public double IconSizeBig => App.FontSizeExtraBig;

        /// <summary>
        /// One third of the screen height.
        /// </summary>
        public double PhotoHeight => App.ScreenHeight / 3.0;

        /// <summary>
        /// Null without a stored listing. Warsaw listings take the icon from the Warsaw metro
        /// field, and all others from the other metro field.
        /// </summary>
        public string MetroIcon =>
            FlatIncluded == null ? null
            : FlatIncluded.Region == Bravetec.Common.Core.Entities.Region.Warsaw ? FlatIncluded.Location.MetroWarsaw.GetIcon()
            : FlatIncluded.Location.Metro.GetIcon();

        /// <summary>
        /// Prefers the contact phone. Otherwise it takes the first non-empty entry of Phones. It is
        /// null until the details have loaded.
        /// </summary>
        private string PhoneNumber => FlatDetails?.ContactInfo?.Phone.IsNotNullOrEmpty() == true
            ? FlatDetails.ContactInfo.Phone
            : FlatDetails?.Phones?.FirstOrDefault(x => x.IsNotNullOrEmpty());

        /// <summary>
        /// How long the phone still waits: only for a free user with ads on who has not watched
        /// an ad for this listing, until App.Delay minutes after it was found (on the server's
        /// clock).
        /// </summary>
        private TimeSpan ProtectionLeft
        {
            get
            {
                if (FlatIncluded == null || !FlatIncluded.NeedToProtect)
                {
                    return TimeSpan.Zero;
                }

                // The device's UTC time shifted by App.SecondsOffset. For example, found at 12:00
                // UTC with Delay 15 and the shifted now at 12:10:30 gives 4:30 left, shown as
                // "04:30".
                var now = DateTime.UtcNow.AddSeconds(App.SecondsOffset);
                var left = FlatIncluded.DateParsed.ToUniversalTime().AddMinutes(App.Delay) - now;
                // Clamped, so a listing found long ago yields zero rather than a negative wait.
                return left > TimeSpan.Zero ? left : TimeSpan.Zero;
            }
        }

        internal override void OnAppearing(object lNavigationInParams)
        {
            base.OnAppearing(lNavigationInParams);
            // Reclaimed on return, so after a later details page closes, this one answers taps and
            // watched ads again.
            _shown = this;
            App.IsDetailsScreen = true;
            // Coming back from a page of the same type logs no second card_open.
            if (App.CurrentPageType != PageType.FlatDetailsPage)
            {
                OnPageChanged("card_open", PageType.FlatDetailsPage);
            }
        }

        internal override void OnDisappearing()
        {
            base.OnDisappearing();
            App.IsDetailsScreen = false;
        }

        public void UrlTapped()
        {
            App.LogEvent("card_source_click");
            // The server's URL is preferred, and the stored listing's URL is the fallback.
            OpenUrl(FlatDetails?.Url ?? FlatIncluded?.Url);
        }

        public void AddNoteTapped()
        {
            App.LogEvent("card_note_click");
            IsNoteEditing = true;
        }

        /// <summary>
        /// Hides the listing for good: the feed, the favourites and the map drop it as archived.
        /// stayOnPage keeps the details open (a report hides it without leaving).
        /// </summary>
        public void Hide(bool stayOnPage)
        {
            if (FlatIncluded == null)
            {
                return;
            }

            App.LogEvent("card_hide_click");
            FlatIncluded.Hidden = true;
            App.DbInstance.SaveChangesInTable(FlatIncluded).Forget();
            App.SendMessage(new ApiUpdatesMessage { ArchivedFlats = new List<string> { _flatId } }, GetType());
            if (!stayOnPage)
            {
                GoBack(true);
            }
        }

        private void Subscribe<T>(Action<T> action) where T : MessageBase
        {
            // Unsubscribing first stops the same instance from holding two handlers for one
            // message type. The key is the type's name.
            MessagingCenter.Unsubscribe<T>(this, typeof(T).Name);
            MessagingCenter.Subscribe<T>(this, typeof(T).Name, message =>
            {
                // Like and share messages reach only the shown instance. Every other message
                // reaches each subscribed instance, so the ad handler checks _shown itself.
                if (_shown == this || !(message is LikeTappedMessage || message is ShareTappedMessage))
                {
                    action(message);
                }
            });
        }

        private async Task LoadAsync()
        {
            // Marked as viewed once, before the fetch, so the mark survives even if the request
            // fails.
            if (FlatIncluded != null && !FlatIncluded.Viewed)
            {
                FlatIncluded.Viewed = true;
                App.DbInstance.SaveChangesInTable(FlatIncluded).Forget();
            }

            // ConfigureAwait(false) lets the rest run off the UI thread. Every bound property is
            // therefore set inside BeginInvokeOnMainThread.
            var details = await App.AppDataSource.GetFlatDetailsAsync(_flatId).ConfigureAwait(false);
            Device.BeginInvokeOnMainThread(() =>
            {
                FlatDetails = details;
                // A null photo list gives no photos, and empty entries are dropped.
                Photos = (details?.Photos ?? new List<string>()).Where(x => x.IsNotNullOrEmpty())
                    .Select(x => new FlatDetailsPhoto { Photo = x }).ToList();
                ProgressVisibility = false;
                // An empty property name refreshes every binding. This covers the derived values
                // Phone, HasPhone, NoPhotos, NameRowSpan and the texts.
                OnPropertiesChanged();
            });

            // The same choice as PhoneNumber, but made from the local result, because FlatDetails
            // may not be set yet on this thread. If the first listed phone is empty, no related
            // search is made.
            var phone = details?.ContactInfo?.Phone.IsNotNullOrEmpty() == true ? details.ContactInfo.Phone : details?.Phones?.FirstOrDefault();
            if (phone.IsNotNullOrEmpty())
            {
                Device.BeginInvokeOnMainThread(() => IsRelatedLoading = true);
                var related = await App.AppDataSource.GetRelatedFlats(phone).ConfigureAwait(false);
                // Active listings come before archived ones, and the current listing is left out.
                // For example, active [A, this] and archived [B] give [A, B].
                var list = (related?.ActiveAds ?? new List<ArchiveFlat>()).Concat(related?.ArchivedAds ?? new List<ArchiveFlat>())
                    .Where(x => x.Id != _flatId).ToList();
                Device.BeginInvokeOnMainThread(() =>
                {
                    RelatedFlats = list;
                    IsRelatedLoading = false;
                    // These two are derived from RelatedFlats and IsRelatedLoading, so they are
                    // raised by hand.
                    OnPropertyChanged(nameof(IsRelatedVisible));
                    OnPropertyChanged(nameof(IsRelatedHasValues));
                });
            }

            // Fetched with or without a phone, but only after the related search has finished.
            var prices = await App.AppDataSource.GetPriceHistory(_flatId).ConfigureAwait(false);
            Device.BeginInvokeOnMainThread(() =>
            {
                PriceRecords = prices ?? new List<PriceRecord>();
                OnPropertyChanged(nameof(HasPriceRecords));
            });
        }

        /// <summary>
        /// Called by the countdown timer each second and by a successful watched ad. It changes
        /// AdProtected, and with it Phone.
        /// </summary>
        private void UpdateProtection()
        {
            var left = ProtectionLeft;
            AdRemained = FormatRemained(left);
            AdProtected = left > TimeSpan.Zero;
        }

        /// <summary>
        /// Whole minutes are not capped at 59, and D2 only pads. For example, 1 min 5 s gives
        /// "01:05", 125 min 3 s gives "125:03", and zero gives "00:00".
        /// </summary>
        private static string FormatRemained(TimeSpan left) => $"{(int)left.TotalMinutes:D2}:{left.Seconds:D2}";

        private void ShowAd()
        {
            App.LogEvent("card_watch_ad_click");
            // Stays true until an AdWatchedMessage arrives, whose handler clears it.
            App.ShowsAd = true;
            App.SendMessage(new ShowAdMessage(), GetType());
        }

        private void Call()
        {
            // Does nothing while the phone is held back or missing.
            if (AdProtected || !HasPhone)
            {
                return;
            }

            App.LogEvent("card_call_click");
            // The stat and IsCalled are recorded before dialling, so both stand even if the dialer
            // fails.
            new DataProvider().SendFlatStat(_flatId, StatsContext.Phone).Forget();
            IsCalled = true;
            try
            {
                // PhoneDialer.Open can throw, for example on a device without a dialer, so the
                // error is logged instead.
                PhoneDialer.Open(Phone);
            }
            catch (Exception e)
            {
                Log.E(this, nameof(Call), e);
            }
        }

        private void ChangeLike()
        {
            if (FlatIncluded == null)
            {
                return;
            }

            // A toggle. For example, not liked gives liked = true: it logs card_like_click, saves,
            // switches the toolbar text to FavoriteRemove and tells other screens.
            var liked = !FlatIncluded.IsLiked;
            App.LogEvent(liked ? "card_like_click" : "card_unlike_click");
            App.AppDataSource.ChangeLike(_flatId, liked);
            FlatIncluded.IsLiked = liked;
            App.DbInstance.SaveChangesInTable(FlatIncluded).Forget();
            OnPropertyChanged(nameof(FavoriteToolbarText));
            App.SendMessage(new ChangeLikeMessage(_flatId, liked), GetType());
        }

        private void SaveNote()
        {
            if (FlatIncluded == null)
            {
                return;
            }

            // Trimmed, so an empty or whitespace-only note deletes the saved one instead.
            var text = NoteText?.Trim();
            if (text.IsNullOrEmpty())
            {
                DeleteNote();
                return;
            }

            FlatIncluded.UserNote = text;
            App.DbInstance.SaveChangesInTable(FlatIncluded).Forget();
            IsNoteEditing = false;
            OnPropertyChanged(nameof(HasNote));
            // Other screens learn of the note through this message. The same holds for
            // NoteRemovedMessage below.
            App.SendMessage(new NoteAddedMessage(_flatId, text), GetType());
        }

        private void DeleteNote()
        {
            if (FlatIncluded == null)
            {
                return;
            }

            FlatIncluded.UserNote = null;
            // NoteText is cleared too, so the editor opens empty next time.
            NoteText = null;
            App.DbInstance.SaveChangesInTable(FlatIncluded).Forget();
            IsNoteEditing = false;
            OnPropertyChanged(nameof(HasNote));
            App.SendMessage(new NoteRemovedMessage(_flatId), GetType());
        }

        private void Share()
        {
            App.LogEvent("card_share_click");
            // The same URL choice as UrlTapped. Without a URL, nothing is shared but the event is
            // still logged.
            var url = FlatDetails?.Url ?? FlatIncluded?.Url;
            if (url.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest { Uri = url, Title = "ZenreMex" }).Forget();
            }
            catch (Exception e)
            {
                Log.E(this, nameof(Share), e);
            }
        }

        /// <summary>
        /// The description into the display language: DeepL for the languages it knows, Google
        /// for the others. Listings are written in Polish in Poland, in Russian elsewhere.
        /// </summary>
        private async Task TranslateAsync()
        {
            var text = FlatDetails?.Info;
            // No description, or a translation already pending, means no request.
            if (text.IsNullOrEmpty() || _isTranslating)
            {
                return;
            }

            _isTranslating = true;
            App.LogEvent("card_translate_click");
            // Polish when the listing's region is Polish or the app is set to Poland, otherwise
            // Russian.
            var source = FlatIncluded?.Region.IsPolish() == true || App.IsPoland ? Language.Polish : Language.Russian;
            var target = App.DisplayLanguage;
            var deepl = new[] { Language.Polish, Language.Russian, Language.English, Language.Ukrainian };
            // Polish, Russian, English and Ukrainian targets go to DeepL, and any other display
            // language goes to Google.
            var translated = deepl.Contains(target)
                ? await DeeplTranslateHelper.TranslateText(source, target, text).ConfigureAwait(false)
                : await GoogleTranslateHelper.TranslateText(source, target, text).ConfigureAwait(false);
            _isTranslating = false;
            // An empty result keeps any earlier translation on screen.
            if (translated.IsNotNullOrEmpty())
            {
                Device.BeginInvokeOnMainThread(() => TranslatedInfo = translated);
            }
        }

        private void SendFeedback(AbuseType type)
        {
            // Each flag marks its own button as tapped, and the report is sent without waiting for
            // an answer.
            if (type == AbuseType.Agency)
            {
                IsAgentTapped = true;
            }
            else
            {
                IsNotActualTapped = true;
            }

            new DataProvider().SendAbuseAsync(new Abuse
            {
                FlatId = _flatId,
                Type = type,
                ClientId = SettingsSaver.ClientId,
                UserEmail = SettingsSaver.Email
            }).Forget();
        }

        private void OpenMap()
        {
            var location = FlatIncluded?.Location;
            // A point at 0,0 counts as having no coordinates. && binds tighter than ||, so both
            // must be zero.
            if (location == null || location.Latitude == 0 && location.Longitude == 0)
            {
                return;
            }

            App.LogEvent("card_map_click");
            try
            {
                // The phone's map app when the user chose it in the settings; else the app's own
                // map, centred on the listing.
                if (App.ExternalMap)
                {
                    Map.OpenAsync(location.Latitude, location.Longitude, new MapLaunchOptions { Name = location.Address }).Forget();
                }
                else
                {
                    // The last argument tells the map page whether the listing's source is
                    // FlatSource.Olx.
                    Navigate(new MapPage(new MapPageViewModel(new Xamarin.Forms.GoogleMaps.Position(location.Latitude, location.Longitude),
                        location.Address, FlatIncluded.Source == FlatSource.Olx))).Forget();
                }
            }
            catch (Exception e)
            {
                Log.E(this, nameof(OpenMap), e);
            }
        }

        private void OpenUrl(string url)
        {
            if (url.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                // new Uri throws on a malformed address. That error is caught and logged like a
                // failed launch.
                Launcher.OpenAsync(new Uri(url)).Forget();
            }
            catch (Exception e)
            {
                Log.E(this, nameof(OpenUrl), e);
            }
        }
    }
}
