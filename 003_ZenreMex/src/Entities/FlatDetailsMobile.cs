/*
 * Extends FlatDetails with a copy constructor and read-only display properties for the details
 * view. Computed members are marked BsonIgnore so LiteDB neither stores nor reads them, and Ad,
 * also ignored, lives in memory only. The copy constructor transfers the listed properties one by
 * one by plain assignment.
 */
using ZenreMex.Entities.Base;
using ZenreMex.Utils.Extensions;
using Bravetec.Common.Core.Utils.Extensions;
using LiteDB;

namespace ZenreMex.Entities
{
	public class FlatDetailsMobile : FlatDetails
	{
		public FlatDetailsMobile() : base()
		{
		}
		
		/// <summary>
		/// Base members not listed here keep their default values in the copy.
		/// </summary>
		public FlatDetailsMobile(FlatDetailsMobile flatDetails) : base()
		{
			SqliteId = flatDetails.SqliteId;
			PlacedTime = flatDetails.PlacedTime;
			Url = flatDetails.Url;
			SiteId = flatDetails.SiteId;
			Source = flatDetails.Source;
			Phones = flatDetails.Phones;
			Name = flatDetails.Name;
			Info = flatDetails.Info;
			InfoEnglish = flatDetails.InfoEnglish;
			DateArchived = flatDetails.DateArchived;
			Email = flatDetails.Email;
			Photos = flatDetails.Photos;
			DateArchived = flatDetails.DateArchived;
			RelatedCount = flatDetails.RelatedCount;
			PriceRecordCount = flatDetails.PriceRecordCount;
			Ad = flatDetails.Ad;
			PriceInfo = flatDetails.PriceInfo;
			ContactInfo = flatDetails.ContactInfo;
		}

		[BsonIgnore] public string CallName => Name.FirstCharToUpper();
		[BsonIgnore] public bool InfoVisible => Info.IsNotNullOrEmpty();
		[BsonIgnore] public bool InfoEnglishVisible => InfoEnglish.IsNotNullOrEmpty();

		[BsonIgnore] public string InfoChecked => Info.CleanFromDigits();

		[BsonIgnore] public bool HasTelegram => ContactInfo != null && ContactInfo.TelegramNick.IsNotNullOrEmpty();
		[BsonIgnore] public bool HasViber => ContactInfo != null && ContactInfo.ViberPhone.IsNotNullOrEmpty();
		[BsonIgnore] public bool HasWhatsapp => ContactInfo != null && ContactInfo.WhatsAppPhone.IsNotNullOrEmpty();
		/// <summary>
		/// Both hours must be above zero, so CallFrom 0 with CallTo 18 hides the call time.
		/// </summary>
		[BsonIgnore] public bool CallTimeVisible => ContactInfo != null && ContactInfo.CallFrom > 0 && ContactInfo.CallTo > 0;
		[BsonIgnore] public bool PriceInfoVisible => !string.IsNullOrEmpty(PriceInfo);
		/// <summary>
		/// Requires ContactInfo to be non-null. With CallFrom 9 and CallTo 18 it yields the start
		/// label, CallTime1, 9, CallTime2, 18, separated by spaces.
		/// </summary>
		[BsonIgnore] public string CallTimeFormatted =>
			$"{TranslateExtension.ProvideValue("CallTimeStart")} {TranslateExtension.ProvideValue("CallTime1")} {ContactInfo.CallFrom} {TranslateExtension.ProvideValue("CallTime2")} {ContactInfo.CallTo}";

		/// <summary>
		/// Returns null without contact info; otherwise prefixes the contact name and ". ", even
		/// when CallTimeVisible is false.
		/// </summary>
		public string NameCallTimeFormatted => ContactInfo == null ? null : ContactInfo.Name + ". " + CallTimeFormatted;

		[BsonIgnore] public Ad Ad { get; set; }
	}
}
