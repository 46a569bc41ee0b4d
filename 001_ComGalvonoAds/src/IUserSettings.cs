/*
 * Binds a Java settings interface to C# so managed code can read and set age, gender and user id
 * on a Java object. Each Register attribute pairs a member with its Java method name and JNI
 * signature, plus a handler on IUserSettingsInvoker that routes calls between the two runtimes.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvono.Ads
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.galvono.ads']/interface[@name='UserSettings']"
	[Register ("com/galvono/ads/UserSettings", "", "Com.Galvono.Ads.IUserSettingsInvoker")]
	public partial interface IUserSettings : IJavaObject, IDisposable, IJavaPeerable
	{
		/// <summary>
		/// Typed as the boxed Java Integer to match the "()Ljava/lang/Integer;" signature, while
		/// SetAge takes a primitive int ("(I)").
		/// </summary>
		Java.Lang.Integer Age {
			[Register ("getAge", "()Ljava/lang/Integer;", "GetGetAgeHandler:Com.Galvono.Ads.IUserSettingsInvoker, Com.Galvono.Ads")]
			get;
		}

		UserSettingsGender Gender {
			[Register ("getGender", "()Lcom/galvono/ads/UserSettings$Gender;", "GetGetGenderHandler:Com.Galvono.Ads.IUserSettingsInvoker, Com.Galvono.Ads")]
			get;
		}

		string UserId {
			[Register ("getUserId", "()Ljava/lang/String;", "GetGetUserIdHandler:Com.Galvono.Ads.IUserSettingsInvoker, Com.Galvono.Ads")]
			get;
		}

		/// <summary>
		/// Each setter returns an IUserSettings, so calls can be chained, e.g.
		/// SetAge(30).SetUserId(id).
		/// </summary>
		[Register ("setAge", "(I)Lcom/galvono/ads/UserSettings;", "GetSetAge_IHandler:Com.Galvono.Ads.IUserSettingsInvoker, Com.Galvono.Ads")]
		IUserSettings SetAge (int age);

		[Register ("setGender", "(Lcom/galvono/ads/UserSettings$Gender;)Lcom/galvono/ads/UserSettings;", "GetSetGender_Lcom_galvono_ads_UserSettings_Gender_Handler:Com.Galvono.Ads.IUserSettingsInvoker, Com.Galvono.Ads")]
		IUserSettings SetGender (UserSettingsGender gender);

		[Register ("setUserId", "(Ljava/lang/String;)Lcom/galvono/ads/UserSettings;", "GetSetUserId_Ljava_lang_String_Handler:Com.Galvono.Ads.IUserSettingsInvoker, Com.Galvono.Ads")]
		IUserSettings SetUserId (string userId);
	}
}
