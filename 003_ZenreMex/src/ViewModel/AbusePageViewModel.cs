/*
 * Runs the complaint page for one listing or VK post. OnAppearing looks up the stored user. The
 * three sign-in commands start an OAuth2 flow, and its Completed handler saves the e-mail.
 * SendAbuseCommand builds the message with ComposeMessage and posts it. The pickers write
 * SelectedAbuseType and SelectedSize. AbuseType follows from the first and decides which checks
 * run on Text, the currency pair or the size. IsBusy is shared by sign-in and sending, so neither
 * starts while the other is under way. A report goes out only while HasUser is true, and a
 * successful post closes the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;
using ZenreMex.Entities;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.Web;
using Xamarin.Auth;
using Xamarin.Forms;

namespace ZenreMex.ViewModel
{
    /// <summary>
    /// Report of a listing (or of a VK post) to the moderators. A signed-out user signs in first
    /// (Apple, Google or VK; the e-mail is stored through UserManager); then a complaint type is
    /// chosen, its panel filled in and the report posted to the server, which closes the page.
    /// </summary>
    public class AbusePageViewModel : BaseViewModel
    {
        /// <summary>
        /// The app's OAuth client ids and redirect address are not part of the source; the sign-in
        /// only needs the e-mail the provider gives back.
        /// </summary>
        private const string GoogleClientId = "";
        private const string VkClientId = "";
        private const string AppleClientId = "";

        /// <summary>
        /// Picker rows for a listing report. Row i of AbuseItems is FlatTypes[i]. Default sits at
        /// row 0 as the "nothing chosen" row, which ComposeMessage refuses.
        /// </summary>
        private static readonly AbuseType[] FlatTypes =
        {
            AbuseType.Default, AbuseType.Agency, AbuseType.NonActual, AbuseType.Price, AbuseType.Size,
            AbuseType.Phone, AbuseType.Rent, AbuseType.Other
        };

        /// <summary>
        /// The shorter list for VK posts, also with Default as the first row so that row 0 means
        /// the same thing in both lists.
        /// </summary>
        private static readonly AbuseType[] VkTypes =
        {
            AbuseType.Default, AbuseType.VkAgency, AbuseType.VkNonActual, AbuseType.VkRent, AbuseType.VkOther
        };

        private readonly string _flatId;
        private readonly bool _isVk;
        /// <summary>
        /// Either FlatTypes or VkTypes, picked once in the constructor. AbuseItems and
        /// SelectedAbuseType both index into it.
        /// </summary>
        private readonly AbuseType[] _types;
        private readonly DataProvider _dataProvider = new DataProvider();

        /// <summary>
        /// Filled from the active user in OnAppearing or from a fresh sign-in, and sent as the
        /// reporter's e-mail.
        /// </summary>
        private string _userEmail;
        private bool _hasUser;
        private int _selectedAbuseType;
        private AbuseType _abuseType;
        private string _text;
        /// <summary>
        /// -1 means no room count picked yet; ComposeMessage refuses a size complaint until it is 0
        /// or more.
        /// </summary>
        private int _selectedSize = -1;
        /// <summary>
        /// USD starts ticked, so a price complaint has a currency until the user switches to the
        /// local one.
        /// </summary>
        private bool _isUsd = true;
        private bool _isByn;
        private bool _isCurrencyMismatch;

        public AbusePageViewModel(string flatId, bool isVk = false)
        {
            _flatId = flatId;
            _isVk = isVk;
            _types = isVk ? VkTypes : FlatTypes;
            // The descriptions come out in the same order as _types, so a picker index maps
            // straight back to a type.
            AbuseItems = _types.Select(x => x.GetShortDescription()).ToList();
            // The translated label itself, in the display language, becomes the message of a size
            // complaint.
            SizeItems = new[] { "Room", "Flat1", "Flat2", "Flat3", "Flat4", "Flat5" }.Select(x => x.ProvideValue()).ToList();

            // Each command opens its provider's authorize page with the "email" scope, and all
            // three share OnSignInCompleted.
            AppleLoginCommand = new Command(() => SignIn(AppleClientId, "https://appleid.apple.com/auth/authorize"));
            GoogleLoginCommand = new Command(() => SignIn(GoogleClientId, "https://accounts.google.com/o/oauth2/auth"));
            VkLoginCommand = new Command(() => SignIn(VkClientId, "https://oauth.vk.com/authorize"));
            SendAbuseCommand = new Command(SendAbuse);
        }

        public ICommand AppleLoginCommand { get; }
        public ICommand GoogleLoginCommand { get; }
        public ICommand VkLoginCommand { get; }
        public ICommand SendAbuseCommand { get; }

        /// <summary>
        /// Sign in with Apple exists on iOS only.
        /// </summary>
        public bool IsAppleSignInAvailable => Device.RuntimePlatform == Device.iOS;

        public bool HasUser
        {
            get => _hasUser;
            set => SetProperty(ref _hasUser, value);
        }

        public List<string> AbuseItems { get; }

        /// <summary>
        /// The picker's index into AbuseItems; it sets AbuseType, which picks the panel.
        /// </summary>
        public int SelectedAbuseType
        {
            get => _selectedAbuseType;
            set
            {
                if (SetProperty(ref _selectedAbuseType, value))
                {
                    // An index outside the list, such as -1 from a picker with no selection, falls
                    // back to Default, which ComposeMessage turns into the "WhatIsTheProblem"
                    // toast.
                    AbuseType = value >= 0 && value < _types.Length ? _types[value] : AbuseType.Default;
                }
            }
        }

        public AbuseType AbuseType
        {
            get => _abuseType;
            private set => SetProperty(ref _abuseType, value);
        }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public List<string> SizeItems { get; }

        public int SelectedSize
        {
            get => _selectedSize;
            set => SetProperty(ref _selectedSize, value);
        }

        /// <summary>
        /// The two currency boxes act as a pair: ticking one clears the other.
        /// </summary>
        public bool IsUsd
        {
            get => _isUsd;
            set
            {
                if (!SetProperty(ref _isUsd, value)) return;
                // Only ticking clears the partner. Setting IsByn false does not touch IsUsd, so
                // there is no loop. Unticking leaves both off, SelectedCurrency is then empty, and
                // a price complaint is refused.
                if (value) IsByn = false;
                OnPropertyChanged(nameof(SelectedCurrency));
            }
        }

        public bool IsByn
        {
            get => _isByn;
            set
            {
                if (!SetProperty(ref _isByn, value)) return;
                if (value) IsUsd = false;
                OnPropertyChanged(nameof(SelectedCurrency));
            }
        }

        /// <summary>
        /// Poland gives "zł", Georgia gives "GEL", and every other country gives "BYN".
        /// </summary>
        public string LocalCurrency => App.Country == Country.Poland ? "zł" : App.Country == Country.Georgia ? "GEL" : "BYN";

        /// <summary>
        /// USD wins if both flags were ever true at once. The result is empty when neither is
        /// ticked, which ComposeMessage checks.
        /// </summary>
        public string SelectedCurrency => IsUsd ? "$" : IsByn ? LocalCurrency : string.Empty;

        /// <summary>
        /// The amount is right and only the currency is wrong: the amount row is hidden.
        /// </summary>
        public bool IsCurrencyMismatch
        {
            get => _isCurrencyMismatch;
            set => SetProperty(ref _isCurrencyMismatch, value);
        }

        public string CurrencyMismatchText => "AbuseCurrencyMismatch".ProvideValue();

        /// <summary>
        /// A failed lookup is only logged, and HasUser keeps its previous value.
        /// </summary>
        internal override async void OnAppearing(object lNavigationInParams)
        {
            try
            {
                var user = await App.UserManager.GetActiveUser();
                _userEmail = user?.Email;
                HasUser = !string.IsNullOrEmpty(_userEmail);
            }
            catch (Exception e)
            {
                Log.E(this, "OnAppearing", e);
            }
        }

        private void SignIn(string clientId, string authorizeUrl)
        {
            // IsBusy stays true until OnSignInCompleted runs; its finally block clears it.
            if (IsBusy) return;
            IsBusy = true;

            var authenticator = new OAuth2Authenticator(clientId, "email", new Uri(authorizeUrl), new Uri("https://localhost/oauth2redirect"));
            authenticator.Completed += OnSignInCompleted;
            authenticator.SignIn();
        }

        /// <summary>
        /// The handler unhooks itself from the authenticator that raised it, so each sign-in is
        /// handled once.
        /// </summary>
        private async void OnSignInCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {
            ((OAuth2Authenticator)sender).Completed -= OnSignInCompleted;
            try
            {
                if (!e.IsAuthenticated) return;

                // The "email" property of the returned account is used when present, otherwise its
                // user name. An empty result leaves the user signed out.
                var email = e.Account.Properties.TryGetValue("email", out var mail) ? mail : e.Account.Username;
                if (string.IsNullOrEmpty(email)) return;

                // The user is stored before the fields change, so if saving throws, HasUser stays
                // false and the error is logged.
                await App.UserManager.SaveNewUser(email);
                _userEmail = email;
                HasUser = true;
            }
            catch (Exception exception)
            {
                Log.E(this, "SignIn", exception);
            }
            finally
            {
                // This runs on every path, including a sign-in that was not authenticated, so the
                // buttons respond again.
                IsBusy = false;
            }
        }

        /// <summary>
        /// The message the chosen panel asks for; null with the key of the toast to show when a
        /// required field is empty or wrong.
        /// </summary>
        internal string ComposeMessage(out string errorKey)
        {
            errorKey = null;
            var text = Text?.Trim() ?? string.Empty;
            switch (AbuseType)
            {
                case AbuseType.Price:
                    // Checked before the mismatch box, so a mismatch report still needs a ticked
                    // currency.
                    if (SelectedCurrency.Length == 0)
                    {
                        errorKey = "ContentCantBeEmpty";
                        return null;
                    }

                    // With the mismatch box ticked, the typed amount is not read. The message is
                    // the translated mismatch text followed by the currency, for example "...: $".
                    if (IsCurrencyMismatch) return $"{CurrencyMismatchText}: {SelectedCurrency}";
                    if (text.Length == 0)
                    {
                        errorKey = "ContentCantBeEmpty";
                        return null;
                    }

                    // A comma is read as the decimal point: "1250,5" parses as 1250.5 and gives
                    // "1250.5 $". A value of "0", "-3" or "abc" gives AbuseWrongValue.
                    if (!decimal.TryParse(text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var price) || price <= 0)
                    {
                        errorKey = "AbuseWrongValue";
                        return null;
                    }

                    return $"{price.ToString(CultureInfo.InvariantCulture)} {SelectedCurrency}";
                case AbuseType.Size:
                    // The index must fall inside the six labels, 0 to 5.
                    if (SelectedSize < 0 || SelectedSize >= SizeItems.Count)
                    {
                        errorKey = "ContentCantBeEmpty";
                        return null;
                    }

                    return SizeItems[SelectedSize];
                case AbuseType.Phone:
                    if (text.Length == 0)
                    {
                        errorKey = "ContentCantBeEmpty";
                        return null;
                    }

                    // A phone number: digits with an optional "+", spaces, dashes and brackets.
                    if (text.Count(char.IsDigit) < 7 || text.Any(c => !char.IsDigit(c) && "+-() ".IndexOf(c) < 0))
                    {
                        // Fewer than seven digits, or any character other than digits and "+-() ",
                        // ends here.
                        errorKey = "AbuseWrongValue";
                        return null;
                    }

                    // A value such as "+375 (29) 123-45-67" passes and is sent exactly as typed,
                    // after trimming.
                    return text;
                case AbuseType.Agency:
                case AbuseType.VkAgency:
                case AbuseType.Other:
                case AbuseType.VkOther:
                    if (text.Length == 0)
                    {
                        errorKey = "ContentCantBeEmpty";
                        return null;
                    }

                    return text;
                case AbuseType.Default:
                    // The placeholder row is refused with its own prompt rather than
                    // "ContentCantBeEmpty".
                    errorKey = "WhatIsTheProblem";
                    return null;
                // The empty string is not null, so SendAbuse posts these types with no message
                // text.
                default:
                    // Not actual, rent: their panels have no text field.
                    return string.Empty;
            }
        }

        private async void SendAbuse()
        {
            // Sending needs a signed-in user, and a tap while a send or sign-in runs is ignored.
            if (IsBusy || !HasUser) return;

            var message = ComposeMessage(out var errorKey);
            if (message == null)
            {
                // errorKey is always set whenever message is null, so the toast always has a key.
                App.ShowToast(errorKey);
                return;
            }

            // IsBusy is raised only around the post, so a failed check never locks the page.
            IsBusy = true;
            var sent = await _dataProvider.SendAbuseAsync(new Abuse
            {
                FlatId = _flatId,
                UserEmail = _userEmail,
                Type = AbuseType,
                UserMessage = message,
                IsVk = _isVk,
                ClientId = SettingsSaver.ClientId
            });
            IsBusy = false;

            // The page stays open with the user's input so the send can be retried.
            if (!sent)
            {
                App.ShowToast("ErrorWhileSending");
                return;
            }

            App.ShowToast("SuccessfulySent");
            // The page is closed by calling GoBack through App.BeginInvokeOnMainThread.
            App.BeginInvokeOnMainThread(() => GoBack(true), GetType());
        }
    }
}
