/*
 * Backs the settings screen: bound toggles, a language picker and a pin limit that save user edits
 * through SettingsSaver, plus commands for links, logout, clearing local data, sending logs and
 * diagnostics, restoring hidden ads and opening the news and FAQ pages. The ChangeProgramatically
 * flag separates loading from editing. OnAppearing sets it, copies the stored values into the
 * bound properties and clears it again. While the flag is set, the setters skip analytics events
 * and saving. Clear and ShowHidden change the local database and then notify other parts of the
 * app through App.SendMessage.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ZenreMex.DataBase;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;
using ZenreMex.Helpers;
using ZenreMex.Messages;
using ZenreMex.Resources;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.Views;
using MvvmHelpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenreMex.ViewModel
{
    public class SettingsPageViewModel : BaseSettingsPageViewModel
    {
        /// <summary>
        /// Backing fields for the bound properties below. They change only through SetProperty in
        /// the setters.
        /// </summary>
        private bool _withPhotoOnly;
        private bool _externalMap;
        private int _maxPins;
        private string _userMail;
        private int _displayLanguageIndex;
        /// <summary>
        /// Created once in the constructor. SendLogs uses it to upload the crash log stream.
        /// </summary>
        private readonly TgHelper _tgHelper;

        #region Properties
        
        /// <summary>
        /// Holds the last page pushed by News. Each call replaces it with a new instance.
        /// </summary>
        private NewsPage NewsPage { get; set; }

        private FaqPage FaqPage { get; set; }

        #endregion Properties

        #region UI Bindings

        public bool WithPhotoOnly
        {
            get => _withPhotoOnly;
            set
            {
                // The event is sent before SetProperty, so a user assignment that leaves the value
                // unchanged is still logged.
                if (!ChangeProgramatically)
                    OnEvent("settings_nophoto_click");
                
                // SetProperty returns false for an equal value. The ChangeProgramatically check
                // keeps values loaded in OnAppearing from being written back to SettingsSaver or
                // forcing a refresh.
                if (!SetProperty(ref _withPhotoOnly, value) || ChangeProgramatically) return;
                    
                App.ForceRefresh = true;
                SettingsSaver.WithPhotoOnly = value;
            }
        }

        public bool ExternalMap
        {
            get => _externalMap;
            set
            {
                if (!ChangeProgramatically)
                    OnEvent("settings_outsidemap_click");
                
                // Follows the WithPhotoOnly pattern but only persists the value. It does not set
                // App.ForceRefresh.
                if (!SetProperty(ref _externalMap, value) || ChangeProgramatically) return;

                SettingsSaver.ExternalMap = value;
            }
        }

        public int MaxPins
        {
            get => _maxPins;
            set
            {
                // This setter logs no analytics event, and it sets ForceRefresh rather than
                // App.ForceRefresh.
                if (!SetProperty(ref _maxPins, value)) return;
                
                if (ChangeProgramatically) return;
                
                ForceRefresh = true;
                SettingsSaver.MaxPins = value;
                // ShowDisclaimer depends on MaxPins, so it is raised here; on the programmatic
                // load path OnAppearing raises it.
                OnPropertyChanged(nameof(ShowDisclaimer));
            }
        }

        /// <summary>
        /// For example, MaxPins 500 gives false everywhere, while 501 gives true only when
        /// App.IsAndroid is false.
        /// </summary>
        public bool ShowDisclaimer => !App.IsAndroid && MaxPins > 500;
        
        public bool HasUser => !string.IsNullOrEmpty(UserMail);

        public string UserMail
        {
            get => _userMail;
            set
            {
                // An equal value returns early, so HasUser is raised only when the mail text
                // really changes, for example when LogOut sets it to null.
                if (!SetProperty(ref _userMail, value)) return;
                
                OnPropertyChanged(nameof(UserMail));
                OnPropertyChanged(nameof(HasUser));
            }
        }

        public ObservableCollection<string> Languages { get; } = new ObservableCollection<string>();
        
        /// <summary>
        /// The name of the current App.DisplayLanguage, passed through the same ProvideValue call
        /// this class uses on resource keys. It is re-raised after a picker change.
        /// </summary>
        public string DisplayLanguage => App.DisplayLanguage.ToString().ProvideValue();
        
        public int DisplayLanguageIndex
        {
            get => _displayLanguageIndex;
            set
            {
                // The index is a position in Languages, and OnAppearing sets it from
                // (int)App.DisplayLanguage. The order of the Languages.Add calls, these cases and
                // the Language enum values must therefore line up; for example, index 1 stores
                // Polish.
                if (!SetProperty(ref _displayLanguageIndex, value) || ChangeProgramatically) return;
                
                // An index outside 0 to 6 stores nothing and shows no toast. The message and the
                // DisplayLanguage notification below are still sent.
                switch (value)
                {
                    case 0:
                        OnEvent("language_english");
                        SettingsSaver.DisplayLanguage = Bravetec.Common.Core.Entities.Language.English;
                        App.ShowLongToast(nameof(AppResources.RestartRequired));
                        break;

                    case 1:
                        OnEvent("language_polish");
                        SettingsSaver.DisplayLanguage = Bravetec.Common.Core.Entities.Language.Polish;
                        App.ShowLongToast(nameof(AppResources.RestartRequired));
                        break;

                    case 2:
                        OnEvent("language_ukrainian");
                        SettingsSaver.DisplayLanguage = Bravetec.Common.Core.Entities.Language.Ukrainian;
                        App.ShowLongToast(nameof(AppResources.RestartRequired));
                        break;

                    case 3:
                        OnEvent("language_russian");
                        SettingsSaver.DisplayLanguage = Bravetec.Common.Core.Entities.Language.Russian;
                        App.ShowLongToast(nameof(AppResources.RestartRequired));
                        break;

                    case 4:
                        OnEvent("language_belarussian");
                        SettingsSaver.DisplayLanguage = Bravetec.Common.Core.Entities.Language.Belarussian;
                        App.ShowLongToast(nameof(AppResources.RestartRequired));
                        break;
                    
                    case 5:
                        OnEvent("language_belarussian");
                        SettingsSaver.DisplayLanguage = Bravetec.Common.Core.Entities.Language.Belaruskaja;
                        App.ShowLongToast(nameof(AppResources.RestartRequired));
                        break;

                    case 6:
                        OnEvent("language_georgian");
                        SettingsSaver.DisplayLanguage = Bravetec.Common.Core.Entities.Language.Georgian;
                        App.ShowLongToast(nameof(AppResources.RestartRequired));
                        break;
                }
                
                // Lets other listeners react to the new language and refreshes the DisplayLanguage
                // text bound on this page.
                App.SendMessage(new LanguageChangedMessage());
                OnPropertyChanged(nameof(DisplayLanguage));
            }
        }

        #endregion UI Bindings

        #region Commands

        /// <summary>
        /// For example, a SettingsSaver.Version of 42 yields "v 1.42".
        /// </summary>
        public string Version => $"v 1.{SettingsSaver.Version}";

        public ICommand LogOutCommand { get; }

        public ICommand TelegramCommand { get; }

        public ICommand VKCommand { get; }
        
        public ICommand ChatCommand { get; }
        
        public ICommand ClearCommand { get; }
        
        public ICommand SendLogsCommand { get; }

        public ICommand DiagnosticsCommand { get; }

        public ICommand AdBoardCommand { get; }

        public ICommand ShowHiddenCommand { get; }
        
        public ICommand NewsCommand { get; }
        
        public ICommand FaqCommand { get; }

        #endregion Commands
        
        /// <summary>
        /// Each command wraps a parameterless private method, so any command parameter from the
        /// view is ignored.
        /// </summary>
        public SettingsPageViewModel()
        {
            LogOutCommand = new Command(LogOut);
            TelegramCommand = new Command(OpenTelegram);
            VKCommand = new Command(OpenVk);
            ChatCommand = new Command(OpenChat);
            ClearCommand = new Command(Clear);
            SendLogsCommand = new Command(SendLogs);
            DiagnosticsCommand = new Command(SendDiagnostics);
            AdBoardCommand = new Command(AdBoard);
            ShowHiddenCommand = new Command(ShowHidden);
            NewsCommand = new Command(News);
            FaqCommand = new Command(Faq);

            _tgHelper = new TgHelper();
        }
        
        #region Command Impls
        
        /// <summary>
        /// The user is deleted first. Then clearing UserMail also flips HasUser to false, and only
        /// after that does the Exited toast show.
        /// </summary>
        private async void LogOut()
        {
            await App.UserManager.DeleteUser();
            UserMail = null;
            
            App.ShowToast(nameof(AppResources.Exited));
        }

        /// <summary>
        /// OpenAsync is started but not awaited, so the command returns at once.
        /// </summary>
        private static void OpenTelegram() => Launcher.OpenAsync(new Uri("https://t.me/example_channel"));

        private static void OpenVk() => Launcher.OpenAsync(new Uri("https://vk.com/example_group"));
        
        private static void OpenChat() => Launcher.OpenAsync(new Uri("https://t.me/joinchat/EXAMPLE_INVITE"));

        /// <summary>
        /// Each table is read whole with LiteDbEngine.ReadTable and emptied with
        /// App.DbInstance.RemoveMany, one awaited step after another. After each filter table is
        /// emptied, its inited flag and its enabled setting are reset. For the metro, wall material
        /// and building type filters, the view model's own flag is reset too. The pin clear message
        /// and the main-thread reset run only after every table is empty.
        /// </summary>
        private async void Clear()
        {
            var mobileFlats = await LiteDbEngine.ReadTable<FlatMobile>();
            
            await App.DbInstance.RemoveMany(mobileFlats);

            var vkFlats = await LiteDbEngine.ReadTable<FlatVk>();
            
            await App.DbInstance.RemoveMany(vkFlats);

            var positions = await LiteDbEngine.ReadTable<Entities.SqlItePosition>();
            
            await App.DbInstance.RemoveMany(positions);
            
            App.DbInstance.SavedPolygonIsInited = false;
            Utils.SettingsSaver.IsMapFilterEnabled = false;
            
            var metroMinskItems = await LiteDbEngine.ReadTable<Entities.MetroMinskFilterItem>();
            
            await App.DbInstance.RemoveMany(metroMinskItems);
            
            var metroWarsawItems = await LiteDbEngine.ReadTable<Entities.MetroWarsawFilterItem>();
            
            await App.DbInstance.RemoveMany(metroWarsawItems);
            
            LiteDbEngine.SavedMetroFilterIsInited = false;
            Utils.SettingsSaver.MetroFilterEnabled = false;
            MetroFilterEnabled = false;
            
            var wallMaterials = await LiteDbEngine.ReadTable<Entities.WallMaterialFilterItem>();
            
            await App.DbInstance.RemoveMany(wallMaterials);
            
            LiteDbEngine.SavedWallMaterialFilterIsInited = false;
            Utils.SettingsSaver.WallMaterialFilterEnabled = false;
            WallMaterialFilterEnabled = false;
            
            var buildingTypes = await LiteDbEngine.ReadTable<Entities.BuildingTypeFilterItem>();
            
            await App.DbInstance.RemoveMany(buildingTypes);
            
            LiteDbEngine.SavedBuildingTypeFilterIsInited = false;
            Utils.SettingsSaver.BuildingTypeFilterEnabled = false;
            BuildingTypeFilterEnabled = false;

            var systemMessages = await LiteDbEngine.ReadTable<SystemMessage>();
            
            await App.DbInstance.RemoveMany(systemMessages);

            App.SendMessage(new Messages.Map.Pins.ClearPinsMessage());

            // Queued to the main thread, so the data source reset and the Cleared toast run after
            // ClearPinsMessage has been sent.
            App.BeginInvokeOnMainThread(() =>
            {
                App.ForceRefresh = true;

                App.AppDataSource.ClearData();
                    
                App.FlatsVkPageIsInited = false;
                App.FlatsVkPageIsInited = false;
                
                App.ShowToast(nameof(AppResources.Cleared));
            });
        }
        
        /// <summary>
        /// Static with a count of 1, so it is shared by every instance. A second SendLogs waits for
        /// the running upload to finish instead of being dropped.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim locker = new System.Threading.SemaphoreSlim(1);

        private async void SendLogs()
        {
            await locker.WaitAsync();

            try
            {
                // The reader exists only to open the crash log file. Its BaseStream is what gets
                // uploaded, and the using disposes it before the file is deleted below.
                using (var sr = new System.IO.StreamReader(DependencyServiceExt.Get<ICrashLogManager>().GetFilePath()))
                {
                    await _tgHelper.SendFile(sr.BaseStream);
                }
                
                App.ShowLongToast(nameof(AppResources.LogsSent));

                // Deletion comes after the upload and the toast, so if SendFile throws, the log
                // file stays on disk for a later attempt.
                System.IO.File.Delete(DependencyServiceExt.Get<ICrashLogManager>().GetFilePath());
            }
            catch (System.IO.FileNotFoundException) { }
            catch (Exception e)
            {
                // A missing file can arrive directly or wrapped in an AggregateException. Both
                // cases end silently, and only other failures are logged.
                if (!(e is AggregateException && e.InnerException is System.IO.FileNotFoundException))
                {
                    Log.E(
                        target: this,
                        msg: $"{nameof(SendLogs)}",
                        e: e);
                }
            }
            finally
            {
                // Released in finally, so a failed upload does not block later SendLogs calls.
                locker.Release();
            }
        }

        /// <summary>
        /// Static and starting at MinValue, so the first call from any instance always passes the
        /// check below.
        /// </summary>
        private static DateTime _lastSentDiagnostics = DateTime.MinValue;

        private static async void SendDiagnostics()
        {
            // For example, a tap 20 seconds after the last send gives 20 < 30 and is ignored,
            // while a tap after 31 seconds goes through.
            if ((DateTime.Now - _lastSentDiagnostics).TotalSeconds < 30)
                return;

            // The timestamp is stamped before the await. A tap during a slow send is therefore
            // ignored too, and a failed send still starts the 30-second wait.
            _lastSentDiagnostics = DateTime.Now;
            
            await DiagnosticsSender.SendDiagnostics();

            App.ShowLongToast(nameof(AppResources.OK));
        }
        
        private static void AdBoard() => Launcher.OpenAsync(new Uri("https://vk.com/board00000000"));

        /// <summary>
        /// ResetHiddenMessage goes out first. Then each hidden flat is unhidden, saved, and sent on
        /// its own in an ApiUpdatesMessage so listeners can add it back. For example, three hidden
        /// flats give three saves, three messages and a DoneRestoreHidden toast with 3; none gives
        /// the NoHiddenAds toast.
        /// </summary>
        private async void ShowHidden()
        {
            OnEvent("settings_return_hided_click");
            
            // ToArray takes a snapshot of the table before the loop changes the Hidden flags.
            var flats = LiteDbEngine.ReadTable<FlatMobile>().Result.ToArray();

            bool hadChanges = false;

            int counter = 0;

            App.SendMessage(new ResetHiddenMessage());
            
            foreach (var flat in flats.Where(x => x.Hidden))
            {
                hadChanges = true;
                flat.Hidden = false;

                counter++;
                
                await App.DbInstance.SaveChangesInTable(flat);
                
                App.SendMessage(new ApiUpdatesMessage
                {
                    NewFlats = new System.Collections.Generic.List<FlatMobile>{ flat }
                });
            }

            App.ShowLongToast(hadChanges ? string.Format(nameof(AppResources.DoneRestoreHidden).ProvideValue(), counter) : nameof(AppResources.NoHiddenAds).ProvideValue());
        }
        
        private async void News()
        {
            OnEvent("settings_news_open");
            
            // The page currently on screen is told it is being covered before the new page becomes
            // App.CurrentPage and is pushed.
            App.CurrentPage?.OnNewViewOpenedOnStack();

            NewsPage = new NewsPage();

            App.CurrentPage = NewsPage;

            await Navigation.PushAsync(NewsPage);
        }
        
        private async void Faq()
        {
            OnEvent("settings_faq_click");
            
            App.CurrentPage?.OnNewViewOpenedOnStack();

            FaqPage = new FaqPage();

            App.CurrentPage = FaqPage;

            await Navigation.PushAsync(FaqPage);
        }
        
        #endregion Command Impls

        #region Base ViewModel Impl

        /// <summary>
        /// Runs on each appearance and can also re-run itself. Unless SkipSubscribe is set, it
        /// replaces any earlier PageChangedMessage handler, so repeated appearances never stack
        /// handlers. When the settings page is reported, the handler unsubscribes, sets
        /// SkipSubscribe and calls OnAppearing(null) once more.
        /// </summary>
        internal override async void OnAppearing(object lNavigationInParams)
        {
            base.OnAppearing(lNavigationInParams);
            
            if (!SkipSubscribe)
            {
                MessagingCenter.Unsubscribe<PageChangedMessage>(this, nameof(PageChangedMessage));
                MessagingCenter.Subscribe<PageChangedMessage>(this, nameof(PageChangedMessage),
                    message =>
                    {
                        if (message.PageType == Entities.PageType.SettingsPage)
                        {
                            MessagingCenter.Unsubscribe<PageChangedMessage>(this, nameof(PageChangedMessage));

                            SkipSubscribe = true;

                            OnAppearing(null);
                        }
                    });
            }

            // This path returns before the load block, before ChangeProgramatically is cleared and
            // before ProgressVisibility is reset.
            if (App.ReturningFromDetails)
                return;

            if (App.ShowsFlatCard)
                App.SendMessage(new Messages.Map.HideFlatCardMessage());

            // Loads on the first appearance, or whenever Inited is false. The language names are
            // added only while the list is empty, so a reload does not duplicate them.
            if (Languages.Count == 0 || !Inited)
            {
                if (App.CurrentPageType != Entities.PageType.SettingsPage)
                    OnPageChanged("navbar_settings_click", Entities.PageType.SettingsPage);
                
                // Set before any bound property is assigned, so the setters below neither log
                // events nor save values back.
                ChangeProgramatically = true;

                if (Languages.Count == 0)
                {
                    Languages.Add(nameof(AppResources.English).ProvideValue());
                    Languages.Add(nameof(AppResources.Polish).ProvideValue());
                    Languages.Add(nameof(AppResources.Ukrainian).ProvideValue());
                    Languages.Add(nameof(AppResources.Russian).ProvideValue());
                    Languages.Add(nameof(AppResources.Belarussian).ProvideValue());
                    Languages.Add(nameof(AppResources.Belaruskaja).ProvideValue());
                    Languages.Add(nameof(AppResources.Georgian).ProvideValue());
                }

                DisplayLanguageIndex = (int) App.DisplayLanguage;

                WithPhotoOnly = App.WithPhotoOnly;
                ExternalMap = App.ExternalMap;

                MaxPins = SettingsSaver.MaxPins;
                // Raised by hand because the MaxPins setter returns before raising ShowDisclaimer
                // while ChangeProgramatically is true.
                OnPropertyChanged(nameof(ShowDisclaimer));
                
                var user = await App.UserManager.GetActiveUser();

                // With no active user, UserMail keeps whatever value it already had.
                if (user != null)
                    UserMail = string.Format(nameof(AppResources.EmailFormat).ProvideValue(), user.Email);
            }
            
            // Cleared on every path that passes the ReturningFromDetails check, even when the load
            // block was skipped.
            ChangeProgramatically = false;

            BackgroundColor = Color.FromHex("#e5e5e5");

            ProgressVisibility = false;
        }
        
        #endregion Base ViewModel Impl
    }
}
