/*
 * Wraps a Java enum class as a managed peer so C# can call its static valueOf and values methods
 * through JNI. The static _members table, built once from the JNI class name, supplies the class
 * handle, the peer type and the static-method dispatch that every member here goes through.
 * ValueOf turns the name into a Java string, calls the method by its name-and-signature id and
 * wraps the returned reference. Values does the same with no arguments and converts the returned
 * Java array.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvono.Ads
{
	/// <summary>
	/// The Java enum UserSettings$Gender that IUserSettings reads and sets, wrapped as the binding
	/// generator wraps Native.MediaAssetType. No file names its constants, so none are bound here;
	/// ValueOf and Values reach whatever constants the Java class holds.
	/// </summary>
	/// <java-name>
	/// com/galvono/ads/UserSettings$Gender
	/// </java-name>
	[global::Android.Runtime.Register ("com/galvono/ads/UserSettings$Gender", DoNotGenerateAcw = true)]
	public sealed class UserSettingsGender : global::Java.Lang.Enum
	{
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java reference; transfer says whether this peer
		/// takes ownership of the handle.
		/// </summary>
		internal UserSettingsGender (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvono/ads/UserSettings$Gender", typeof (UserSettingsGender));

		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/galvono/ads/UserSettings$Gender;", "")]
		public static unsafe global::Com.Galvono.Ads.UserSettingsGender ValueOf (string name)
		{
			// The id must match the Java method's name and JNI signature exactly, or the lookup
			// fails.
			const string __id = "valueOf.(Ljava/lang/String;)Lcom/galvono/ads/UserSettings$Gender;";
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.UserSettingsGender> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// The local reference made for the name is released here even when the call
				// throws.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		[global::Android.Runtime.Register ("values", "()[Lcom/galvono/ads/UserSettings$Gender;", "")]
		public static unsafe global::Com.Galvono.Ads.UserSettingsGender[] Values ()
		{
			const string __id = "values.()[Lcom/galvono/ads/UserSettings$Gender;";
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
			// TransferLocalRef hands the returned array reference to the conversion, which turns
			// each element into a UserSettingsGender peer.
			return (global::Com.Galvono.Ads.UserSettingsGender[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Galvono.Ads.UserSettingsGender));
		}
	}
}
