/*
 * Fills a flat listing card from the strings and flags passed to Setup, which depends on the named
 * XAML elements that InitializeComponent creates in the constructor. App-wide settings choose what
 * is shown: language or Poland decides which label gets each price, the Warsaw region picks the
 * metro type, and short mode replaces the date with floor, check-in and amenity indicators.
 */
using ZenreMex.Utils.Extensions;
using Bravetec.Common.Core.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Region = Bravetec.Common.Core.Entities.Region;

namespace ZenreMex.Views.FlattyControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FlatCardView : ContentView
	{
		public FlatCardView()
		{
			InitializeComponent();
		}

		public void Setup(string flatPriceUsd,
			string flatPriceByn,
			string size,
			string address,
			bool isOlx,
			string date,
			bool metroVisible,
			Metro metro,
			MetroWarsaw metroWarsaw,
			string metroText,
			double fontSize,
			int minutesToMetro,
			int square,
			int floorNumber = 0,
			int floorTotal = 0,
			bool showFloor = false,
			bool checkInAnyTime = false,
			int checkInTimeHour = 0,
			bool wifi = false,
			bool jakuzi = false,
			bool firePlace = false,
			bool animals = false,
			bool children = false,
			bool foreign = false,
			bool smoke = false)
		{
			// Here the USD string goes into PriceBynLabel and the BYN string into PriceUsdLabel.
			if (App.DisplayLanguage == Language.English || App.IsPoland)
			{
				PriceBynLabel.Text = flatPriceUsd;
				PriceUsdLabel.Text = flatPriceByn;
			}
			else
			{
				PriceUsdLabel.Text = flatPriceUsd;
				PriceBynLabel.Text = flatPriceByn;
			}			

			SizeLabel.Text = size;
			AddressLabel.Text = address;
			AddressLabel.FontSize = fontSize + 2;

			MetroLayout.IsVisible = metroVisible;
			OlxLabel.IsVisible = isOlx;

			DateLabel.VerticalOptions = isOlx ? LayoutOptions.Fill : LayoutOptions.EndAndExpand;

			if (metroVisible)
			{
				// Only the metro type matching the region is used for both icon and colour.
				MetroImage.Source = App.Region == Region.Warsaw ? 
					metroWarsaw.GetIcon() : 
					metro.GetIcon();
				MetroLabel.TextColor = App.Region == Region.Warsaw ? 
					metroWarsaw.GetColor() : 
					metro.GetColor();
				MetroLabel.Text = metroText;
				MetroLabel.FontSize = fontSize + 2;
			}

			// Zero or negative minutes hide the walking row, though its text is still set.
			WalkingStackLayout.IsVisible = minutesToMetro > 0;
			
			MetroWalkingLabel.Text = minutesToMetro.ToString();
			MetroWalkingLabel.FontSize = fontSize;
			MetroWalkingMinLabel.FontSize = fontSize;

			// For example, square 45 gives "45 " plus the translated unit, and 0 gives an empty
			// string.
			SquareLabel.Text = square > 0 ? $"{square} {TranslateExtension.ProvideValue("SquareMeter")}" : string.Empty;
			
			if (!App.IsShort)
			{
				DateLabel.Text = date;
				DateLabel.FontSize = fontSize;
				ShortOptions.IsVisible = false;
			}
			else
			{
				ShortOptions.IsVisible = true;
				DateLabel.IsVisible = false;

				Floor.Text = $"{floorNumber}/{floorTotal}";
				Floor.IsVisible = FloorImage.IsVisible = showFloor;
				
				// "24/7" takes precedence over the hour, and hour 9 shows as "09".
				CheckIn.Text = checkInAnyTime ? "24/7" : checkInTimeHour.ToString("00");
				WifiLabel.IsVisible = wifi;
				JakuziImage.IsVisible = jakuzi;
				FireplaceImage.IsVisible = firePlace;
				AnimalsImage.IsVisible = animals;
				ChildrenImage.IsVisible = children;
				ForeignersImage.IsVisible = foreign;
				SmokeImage.Source = smoke ? "smoke.png" : "nosmoke.png";
			}
		}
	}
}
