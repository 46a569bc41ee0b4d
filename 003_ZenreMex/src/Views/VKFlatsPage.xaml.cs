/*
 * Code-behind for a page listing VK flats that wires taps to actions. A single tap marks the flat
 * viewed, saves it and opens its VK page in the launcher. A double tap opens the abuse flow and
 * blocks single taps for three seconds through a flag shared by both handlers. A prompt button
 * appears after a VK-page-inited message if the saved setting allows it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenreMex.Messages;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZenreMex.Entities.Base;

namespace ZenreMex.Views
{
    public partial class VKFlatsPage : BaseContentPage
    {
		private bool IsFlatClicked;
		private bool DoubleTapInvoked;
		private Timer dblTapTimer;
		VkFlatsPageViewModel ViewModelCasted => MViewModel as VkFlatsPageViewModel;

		public VKFlatsPage() : base(null, false)
		{
			InitializeComponent();

			// ViewModelCasted reads MViewModel, so it must be the same instance as the binding
			// context.
			this.BindingContext = this.MViewModel = new VkFlatsPageViewModel();

			// Unsubscribing first keeps the handler from being registered twice on this page.
			MessagingCenter.Unsubscribe<VkPageInitedMessage>(this, "VkPageInitedMessage");
			MessagingCenter.Subscribe<VkPageInitedMessage>(this, "VkPageInitedMessage",
				(message) =>
				{
					App.BeginOperation(GetType(), message.GetType(), ".ctor", 25);
					if (SettingsSaver.ShowVkPrompt)
					{
						App.BeginInvokeOnMainThread(() => { PromptButton.IsVisible = true; }, GetType(),
							false, ".ctor", 28);
					}
				});
		}

		private async void OnItemClicked(object sender, object item)
		{
			// On platforms other than Android, the wait lets a double tap set DoubleTapInvoked
			// before this tap is checked.
			if (!App.IsAndroid)
				await Task.Delay(TimeSpan.FromMilliseconds(400));

			if (!(item is FlatVk flat) || IsFlatClicked || DoubleTapInvoked)
				return;

			IsFlatClicked = true;
			flat.Viewed = true;
			await App.DbInstance.SaveChangesInTable<FlatVk>(flat);

			// The viewed flag is also set on the view model's copy and the data source's copy,
			// each matched by OwnerId.
			var flatVk = ViewModelCasted.FlatsVk.FirstOrDefault(x => x.OwnerId == flat.OwnerId);
			if (flatVk != null)
				flatVk.Viewed = true;

			flatVk = App.AppDataSource.GetVkFlat(flat.OwnerId);
			if (flatVk != null)
				flatVk.Viewed = true;

			// Closed flats open the owner's profile instead of the flat's link.
			var uriStr = flat.Closed ? $"https://vk.com/id{flat.OwnerId}" : flat.VkLink;
			IsFlatClicked = false;

			App.BeginInvokeOnMainThread(() => { Launcher.OpenAsync(new Uri(uriStr)); }, GetType(),
				false, nameof(OnItemClicked), 69);
		}

		void OnItemDoubleClicked(object sender, object item)
		{
			if (!(item is FlatVk flat))
				return;

			DoubleTapInvoked = true;
			ViewModelCasted.GoToAbuse(flat.Id);

			// One-shot timer: fires once after three seconds and never repeats.
			dblTapTimer = new Timer(ResetDoubleTap, null, TimeSpan.FromSeconds(3), Timeout.InfiniteTimeSpan);
		}

		private void ResetDoubleTap(object state)
		{
			DoubleTapInvoked = false;
		}

		void PromptButton_Clicked(object sender, EventArgs e)
		{
			// The first click shows the label; the second hides both and turns the prompt off for
			// later.
			if (!PromptLabel.IsVisible)
			{
				PromptLabel.IsVisible = true;
				PromptButton.Text = TranslateExtension.ProvideValue("HideAd");
			}
			else
			{
				PromptLabel.IsVisible = false;
				PromptButton.IsVisible = false;
				SettingsSaver.ShowVkPrompt = false;
			}
		}
    }
}
