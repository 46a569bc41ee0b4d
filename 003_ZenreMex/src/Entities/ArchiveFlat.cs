/*
 * Display model for one listing in the related-ads lists: stored fields plus getters that turn
 * size, price, placed time and source into text, reading screen width and font sizes from App on
 * every access.
 */
using System;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Entities
{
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
		/// True when App reports a screen narrower than 350; re-evaluated on each read, not cached.
		/// </summary>
		public bool IsSmallScreen => App.ScreenWidth < 350;

		public string Url { get; set; }

		public double FontSizeSmall => App.FontSizeSmall;
		public double FontSizeMedium => App.FontSizeMedium;

		/// <summary>
		/// Size 0 or below gives the translated room label, or an empty string if that lookup
		/// returns null; sizes 1 to 4 give the translated Flat1 to Flat4 label plus ", "; anything
		/// larger is built inline, so Size 6 gives "6 Комнат, ".
		/// </summary>
		public string SizeFormatted => Size <= 0 ? (TranslateExtension.ProvideValue("Room") ?? "") :
		                                Size <= 1 ? TranslateExtension.ProvideValue("Flat1") + ", " :
		                                Size <= 2 ? TranslateExtension.ProvideValue("Flat2") + ", " :
		                                Size <= 3 ? TranslateExtension.ProvideValue("Flat3") + ", " :
		                                Size <= 4 ? TranslateExtension.ProvideValue("Flat4") + ", " : $"{Size} Комнат, ";

		public string Price => "$" + PriceUsd.FormatPrice();
		/// <summary>
		/// Converts to the device's local zone before formatting, so 09:30 UTC shows as 12:30 on a
		/// UTC+3 device, in day.month.year 24-hour form.
		/// </summary>
		public string PlacedTimeFormatted => PlacedTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm");

		/// <summary>
		/// Maps each listed source to its site domain; any other source falls back to the
		/// translated GoToSource label.
		/// </summary>
		public string SourceFormatted =>
			Source == FlatSource.Onliner ? "onliner.by" :
			Source == FlatSource.Neagent ? "neagent.by" :
			Source == FlatSource.Kufar ? "kufar.by" :
			Source == FlatSource.Hataby ? "hata.by" :
			Source == FlatSource.Irr ? "irr.by" :
			Source == FlatSource.Realt ? "realt.by" :
			Source == FlatSource.Domovita ? "domovita.by" :
			Source == FlatSource.GoHome ? "goHome.by" :
			Source == FlatSource.Place ? "place.ge" :
			Source == FlatSource.MyHome ? "myHome.ge" :
			Source == FlatSource.Ss ? "ss.ge" :
			Source == FlatSource.Otodom ? "otodom.pl" :
			Source == FlatSource.Olx ? "olx.pl" :
			Source == FlatSource.GetHome ? "getHome.pl" :
			Source == FlatSource.Morizon ? "morizon.pl" :
			Source == FlatSource.Gratka ? "gratka.pl" :
			TranslateExtension.ProvideValue("GoToSource");
	}
}
