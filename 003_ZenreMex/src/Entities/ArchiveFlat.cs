using System;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Entities
{
	/// <summary>
	/// Listing data shaped for display, with formatted size, price, date and source text.
	/// </summary>
	public class ArchiveFlat
	{
		public string Id { get; set; }
		public int Size { get; set; }
		public float PriceUsd { get; set; }
		public FlatSource Source { get; set; }
		public DateTime PlacedTime { get; set; }
		public string Address { get; set; }
		public bool StillActive { get; set; }
		/// <summary>
		/// Screens narrower than 350 units count as small, so layouts can switch to a compact form.
		/// </summary>
		public bool IsSmallScreen => App.ScreenWidth < 350;

		public string Url { get; set; }

		public double FontSizeSmall => App.FontSizeSmall;
		public double FontSizeMedium => App.FontSizeMedium;

		/// <summary>
		/// Zero or negative sizes read as a room rather than a flat; 1 to 4 use translated labels
		/// with a trailing comma and space, so 5 gives "5 Комнат, ".
		/// </summary>
		public string SizeFormatted => Size <= 0 ? (TranslateExtension.ProvideValue("Room") ?? "") :
		                                Size <= 1 ? TranslateExtension.ProvideValue("Flat1") + ", " :
		                                Size <= 2 ? TranslateExtension.ProvideValue("Flat2") + ", " :
		                                Size <= 3 ? TranslateExtension.ProvideValue("Flat3") + ", " :
		                                Size <= 4 ? TranslateExtension.ProvideValue("Flat4") + ", " : $"{Size} Комнат, ";

		public string Price => "$" + PriceUsd.FormatPrice();
		/// <summary>
		/// Stored time is converted to device local time before formatting, e.g. "05.03.2024
		/// 14:30".
		/// </summary>
		public string PlacedTimeFormatted => PlacedTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm");

		/// <summary>
		/// Sources without a mapped site name fall back to the translated "GoToSource" label.
		/// </summary>
		public string SourceFormatted => FormatSource(Source);

		public static string FormatSource(FlatSource source) =>
			source == FlatSource.Onliner ? "onliner.by" :
			source == FlatSource.Neagent ? "neagent.by" :
			source == FlatSource.Kufar ? "kufar.by" :
			source == FlatSource.Hataby ? "hata.by" :
			source == FlatSource.Irr ? "irr.by" :
			source == FlatSource.Realt ? "realt.by" :
			source == FlatSource.Domovita ? "domovita.by" :
			source == FlatSource.GoHome ? "goHome.by" :
			source == FlatSource.Place ? "place.ge" :
			source == FlatSource.MyHome ? "myHome.ge" :
			source == FlatSource.Ss ? "ss.ge" :
			source == FlatSource.Otodom ? "otodom.pl" :
			source == FlatSource.Olx ? "olx.pl" :
			source == FlatSource.GetHome ? "getHome.pl" :
			source == FlatSource.Morizon ? "morizon.pl" :
			source == FlatSource.Gratka ? "gratka.pl" :
			TranslateExtension.ProvideValue("GoToSource");
	}
}
