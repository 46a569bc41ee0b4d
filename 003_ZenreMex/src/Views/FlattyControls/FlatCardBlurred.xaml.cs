/*
 * Counts down once a second to a target time, shifted by a stored seconds offset, showing minutes
 * and seconds over a photo. The countdown pauses with a spinner while the image loads. When the
 * time passes or Stop is called, the card hides and sends a ShowFlatImageMessage. Tapping unlock
 * logs events and opens a trial subscription popup.
 */
using System;
using System.Threading.Tasks;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Messages.Map;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FlatCardBlurred : ContentView
	{
		public bool IsRunning = false;
		private bool _stop;

		public FlatCardBlurred()
		{
			InitializeComponent();
		}

		public async void Setup(DateTime date, string photo)
		{
			// The mask is half opaque only for the no-photo placeholder.
			Mask.Opacity = photo == TranslateExtension.GetNoPhotoName() ? 0.5 : 0;
			BlurredFlatImage.Source = photo;
			while ((date - DateTime.Now.AddSeconds(SettingsSaver.SecondsOffset)).TotalSeconds > 0)
			{
				if (BlurredFlatImage.IsLoading && !Spinner.IsVisible)
				{
					Spinner.IsVisible = true;
					Spinner.IsRunning = true;
				}

				while (BlurredFlatImage.IsLoading)
					await Task.Delay(100);
				if (Spinner.IsVisible)
				{
					Spinner.IsVisible = false;
					Spinner.IsRunning = false;
				}

				// The flag is reset so a later Setup call is not cancelled at once.
				if (_stop)
				{
					_stop = false;
					TimeLabel.Text = string.Empty;
					break;
				}

				IsRunning = true;
				var delta = date - DateTime.Now.AddSeconds(SettingsSaver.SecondsOffset);

				// Hours are dropped, so a delta of 1h 5m 3s shows "05:03".
				App.BeginInvokeOnMainThread(() => { TimeLabel.Text = $"{delta.Minutes:D2}:{delta.Seconds:D2}"; });

				await Task.Delay(1000);
			}

			IsRunning = false;
			IsVisible = false;
			App.SendMessage(new ShowFlatImageMessage());
		}

		public void Stop()
		{
			// Setup sees this only on its next loop pass, after any image loading ends.
			_stop = true;
		}

		private void Unlock_OnTapped(object sender, EventArgs e)
		{
			App.IsPopupPresenting = true;
			App.LogEvent("map_unlock_click");
			App.Trigger = "map_unlock_click";
			App.LogEvent("popup_3day_showed");
			App.IsPopupPresenting = true;
			PopupNavigation.Instance.PushAsync(new TrialSubscriptionsPage()).Forget();
		}
	}
}
