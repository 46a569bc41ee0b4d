/*
 * Lets the user pick the interface language from six tappable options before going on. Each tap
 * handler writes the chosen language to the shared settings, rewrites the label and button text in
 * that language, records an event name, and fills the tapped option's circle while emptying the
 * other five. The continue button logs the recorded event name, shows a spinner and opens the
 * disclaimer popup. English is in force until a tap.
 */
using System;
using Bravetec.Common.Core.Entities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace ZenreMex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LanguagePage : PopupPage
	{
		/// <summary>
		/// Matches the English default set in the constructor, so continuing without any tap logs
		/// the English start event.
		/// </summary>
		string _eventName = "start_en";

		public LanguagePage()
		{
			InitializeComponent();
			// Runs on every construction, so any earlier stored language is replaced with English
			// until the user taps an option.
			Utils.SettingsSaver.DisplayLanguage = Language.English;
		}

		void Ua_OnTapped(object sender, EventArgs e)
		{
			_eventName = "start_ru";
			Utils.SettingsSaver.DisplayLanguage = Language.Ukrainian;
			LanguageLabel.Text = "Мова інтерфейсу 🌐";
			ContinueButton.Text = "Продовжити";
			SetImage(UaCircle, RuCircle, EnCircle, ByCircle, GeCircle, PlCircle);
		}

		void Ru_OnTapped(object sender, EventArgs e)
		{
			_eventName = "start_ru";
			Utils.SettingsSaver.DisplayLanguage = Language.Russian;
			LanguageLabel.Text = "Язык интерфейса 🌐";
			ContinueButton.Text = "Продолжить";
			SetImage(RuCircle, EnCircle, ByCircle, GeCircle, PlCircle, UaCircle);
		}

		void En_OnTapped(object sender, EventArgs e)
		{
			_eventName = "start_en";
			Utils.SettingsSaver.DisplayLanguage = Language.English;
			LanguageLabel.Text = "Interface language 🌐";
			ContinueButton.Text = "Continue";
			SetImage(EnCircle, RuCircle, ByCircle, GeCircle, PlCircle, UaCircle);
		}

		void By_OnTapped(object sender, EventArgs e)
		{
			_eventName = "start_by";
			Utils.SettingsSaver.DisplayLanguage = Language.Belarussian;
			LanguageLabel.Text = "Мова інтэрфейсу 🌐";
			ContinueButton.Text = "Працягнуць";
			SetImage(ByCircle, RuCircle, EnCircle, GeCircle, PlCircle, UaCircle);
		}

		void Ge_OnTapped(object sender, EventArgs e)
		{
			_eventName = "start_ge";
			Utils.SettingsSaver.DisplayLanguage = Language.Georgian;
			LanguageLabel.Text = "ინტერფეისის ენა 🌐";
			ContinueButton.Text = "განაგრძეთ";
			SetImage(GeCircle, RuCircle, EnCircle, ByCircle, PlCircle, UaCircle);
		}

		void Pl_OnTapped(object sender, EventArgs e)
		{
			_eventName = "start_pl";
			Utils.SettingsSaver.DisplayLanguage = Language.Polish;
			LanguageLabel.Text = "Język interfejsu 🌐";
			ContinueButton.Text = "Dalej";
			SetImage(PlCircle, GeCircle, RuCircle, EnCircle, ByCircle, UaCircle);
		}

		/// <summary>
		/// The first image gets the filled circle and the other five get the empty one, so each
		/// call must pass all six circles once to leave exactly one marked.
		/// </summary>
		private static void SetImage(Image active, Image inactive1, Image inactive2, Image inactive3, Image inactive4, Image inactive5)
		{
			active.Source = "full_circle.png";
			inactive1.Source = inactive2.Source = inactive3.Source = inactive4.Source = inactive5.Source = "empty_circle.png";
		}

		void ContinueButton_OnClicked(object sender, EventArgs e)
		{
			App.LogEvent(_eventName);
			Spinner.IsVisible = true;
			// The push is not awaited, and false turns off the open animation; the spinner is made
			// visible just before it.
			PopupNavigation.Instance.PushAsync(new DisclaimerPage(), false);
		}
	}
}
