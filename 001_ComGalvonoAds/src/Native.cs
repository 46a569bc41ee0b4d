/*
 * Exposes the Java class com/galvono/ads/Native and its two nested Java enums to C# through JNI,
 * so managed code can read and write two static fields, call one static method and look up enum
 * constants. Every member follows one path. It finds a Java field or method by its name plus JNI
 * signature in the type's shared _members table, passes arguments as JNI handles, and wraps the
 * returned local reference in a managed peer that takes it over. Nothing is cached in C#: each
 * getter reads the Java static field again, so a change made from Java shows up on the next read.
 */
using System;
using Android.Runtime;
using Android.Views;
using Java.Interop;

namespace Com.Galvono.Ads
{
	/// <summary>
	/// DoNotGenerateAcw marks a wrapper over a Java class that already exists, so no Java class is
	/// emitted for it. The registered name must match that class exactly, or lookups through
	/// _members fail at run time.
	/// </summary>
	[global::Android.Runtime.Register ("com/galvono/ads/Native", DoNotGenerateAcw = true)]
	public sealed class Native : global::Java.Lang.Object
	{
		/// <java-name>
		/// d
		/// </java-name>
		[global::Android.Runtime.Register ("d")]
		public static global::Com.Galvono.Ads.Native.NativeAdType D {
			// The lookup key is the field name, a dot, then its JNI type descriptor.
			// TransferLocalRef hands the returned local reference to the new peer, which releases
			// it, so repeated reads leave no reference open.
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.NativeAdType> (_members.StaticFields.GetObjectValue ("d.Lcom/galvono/ads/Native$NativeAdType;").Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// Java needs a JNI handle, so the managed value is turned into a fresh local
				// reference. The finally block deletes it even if the store throws, so repeated
				// sets do not fill the local reference table.
				IntPtr __dest = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.StaticFields.SetValue ("d.Lcom/galvono/ads/Native$NativeAdType;", new JniObjectReference (__dest));
				} finally {
					JNIEnv.DeleteLocalRef (__dest);
				}
			}
		}

		/// <java-name>
		/// e
		/// </java-name>
		[global::Android.Runtime.Register ("e")]
		public static global::Com.Galvono.Ads.Native.MediaAssetType E {
			get {
				// Same pattern as D, but for field e. Its descriptor must name the nested
				// MediaAssetType enum, or the field lookup finds nothing.
				return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.MediaAssetType> (_members.StaticFields.GetObjectValue ("e.Lcom/galvono/ads/Native$MediaAssetType;").Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				IntPtr __dest = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.StaticFields.SetValue ("e.Lcom/galvono/ads/Native$MediaAssetType;",  new JniObjectReference (__dest));
				} finally {
					JNIEnv.DeleteLocalRef (__dest);
				}
			}
		}

		/// <summary>
		/// Returns the handle of the Java class object that _members resolved, for code in this
		/// assembly.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// These three overrides tell the Java.Lang.Object base which member table, Java class and
		/// managed type belong to this peer. All of them point at the same _members, so lookups and
		/// dispatch agree.
		/// </summary>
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
		/// The runtime uses this to wrap a Java object that already exists. The transfer argument
		/// says whether the peer takes over the given reference or leaves it with the caller.
		/// </summary>
		internal Native (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Built once per type and shared by every member. It resolves the Java class by its
		/// slash-separated name and caches field and method IDs after their first lookup.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvono/ads/Native", typeof (Native));

		[global::Android.Runtime.Register ("a", "(Landroid/content/Context;)Landroid/widget/ImageView;", "")]
		public static unsafe global::Android.Widget.ImageView A (global::Android.Content.Context context)
		{
			// The id joins the Java method name and its JNI signature: one Context argument and an
			// ImageView result.
			const string __id = "a.(Landroid/content/Context;)Landroid/widget/ImageView;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is passed to Java as a null reference, IntPtr.Zero, instead of
				// failing here.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : context.Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Widget.ImageView> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the managed context alive until the Java call returns. Otherwise a
				// collection during the call could finalize the peer and invalidate the handle
				// already passed.
				global::System.GC.KeepAlive (context);
			}
		}

		/// <java-name>
		/// com/galvono/ads/Native$MediaAssetType
		/// </java-name>
		[global::Android.Runtime.Register ("com/galvono/ads/Native$MediaAssetType", DoNotGenerateAcw = true)]
		public sealed class MediaAssetType : global::Java.Lang.Enum
		{

			/// <java-name>
			/// ALL
			/// </java-name>
			[global::Android.Runtime.Register ("ALL")]
			public static global::Com.Galvono.Ads.Native.MediaAssetType All {
				// Each constant getter reads the enum's static field again and wraps the returned
				// reference. ALL, ICON and IMAGE are the constants exposed here.
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.MediaAssetType> (_members.StaticFields.GetObjectValue ("ALL.Lcom/galvono/ads/Native$MediaAssetType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <java-name>
			/// ICON
			/// </java-name>
			[global::Android.Runtime.Register ("ICON")]
			public static global::Com.Galvono.Ads.Native.MediaAssetType Icon {
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.MediaAssetType> (_members.StaticFields.GetObjectValue ("ICON.Lcom/galvono/ads/Native$MediaAssetType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <java-name>
			/// IMAGE
			/// </java-name>
			[global::Android.Runtime.Register ("IMAGE")]
			public static global::Com.Galvono.Ads.Native.MediaAssetType Image {
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.MediaAssetType> (_members.StaticFields.GetObjectValue ("IMAGE.Lcom/galvono/ads/Native$MediaAssetType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// new hides the class_ref inherited from Java.Lang.Enum, so this one returns the
			/// nested enum's own class handle.
			/// </summary>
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

			internal MediaAssetType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// The nested class is named with $, the JNI form of a Java inner class name. A dot
			/// here would make the class lookup fail.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvono/ads/Native$MediaAssetType", typeof (MediaAssetType));

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvono.ads']/class[@name='Native.MediaAssetType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/galvono/ads/Native$MediaAssetType;", "")]
			public static unsafe global::Com.Galvono.Ads.Native.MediaAssetType ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/galvono/ads/Native$MediaAssetType;";
				// Java's valueOf takes a Java string, so name is first copied into a new local
				// reference, which the finally block deletes even when the call throws.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					// Java's Enum.valueOf matches names exactly and with case. For example, "ICON"
					// returns the same constant as Icon, while "icon" makes Java throw.
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.MediaAssetType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvono.ads']/class[@name='Native.MediaAssetType']/method[@name='values' and count(parameter)=0]"
			[global::Android.Runtime.Register ("values", "()[Lcom/galvono/ads/Native$MediaAssetType;", "")]
			public static unsafe global::Com.Galvono.Ads.Native.MediaAssetType[] Values ()
			{
				const string __id = "values.()[Lcom/galvono/ads/Native$MediaAssetType;";
				// values takes no arguments, so null is passed in place of the argument pointer.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// The Java array's local reference is converted into a managed array of peers and
				// then released. Changing the returned array does not affect the Java enum.
				return (global::Com.Galvono.Ads.Native.MediaAssetType[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Galvono.Ads.Native.MediaAssetType));
			}

		}

		/// <java-name>
		/// com/galvono/ads/Native$NativeAdType
		/// </java-name>
		[global::Android.Runtime.Register ("com/galvono/ads/Native$NativeAdType", DoNotGenerateAcw = true)]
		public sealed class NativeAdType : global::Java.Lang.Enum
		{
			/// <java-name>
			/// Auto
			/// </java-name>
			[global::Android.Runtime.Register ("Auto")]
			public static global::Com.Galvono.Ads.Native.NativeAdType Auto {
				// These constant names are mixed-case in Java, unlike ALL, ICON and IMAGE, so each
				// field key must keep that exact casing.
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.NativeAdType> (_members.StaticFields.GetObjectValue ("Auto.Lcom/galvono/ads/Native$NativeAdType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <java-name>
			/// NoVideo
			/// </java-name>
			[global::Android.Runtime.Register ("NoVideo")]
			public static global::Com.Galvono.Ads.Native.NativeAdType NoVideo {
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.NativeAdType> (_members.StaticFields.GetObjectValue ("NoVideo.Lcom/galvono/ads/Native$NativeAdType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <java-name>
			/// Video
			/// </java-name>
			[global::Android.Runtime.Register ("Video")]
			public static global::Com.Galvono.Ads.Native.NativeAdType Video {
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.NativeAdType> (_members.StaticFields.GetObjectValue ("Video.Lcom/galvono/ads/Native$NativeAdType;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Hides the inherited class_ref, as in MediaAssetType, and returns this enum's class
			/// handle.
			/// </summary>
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

			internal NativeAdType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Resolves the nested NativeAdType class through its $-joined JNI name.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvono/ads/Native$NativeAdType", typeof (NativeAdType));

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvono.ads']/class[@name='Native.NativeAdType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/galvono/ads/Native$NativeAdType;", "")]
			public static unsafe global::Com.Galvono.Ads.Native.NativeAdType ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/galvono/ads/Native$NativeAdType;";
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					// For example, "NoVideo" returns the same constant as the NoVideo property,
					// while "NOVIDEO" makes Java throw because the case differs.
					return global::Java.Lang.Object.GetObject<global::Com.Galvono.Ads.Native.NativeAdType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// The finally block releases the Java copy of name whether valueOf returned or
					// threw.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvono.ads']/class[@name='Native.NativeAdType']/method[@name='values' and count(parameter)=0]"
			[global::Android.Runtime.Register ("values", "()[Lcom/galvono/ads/Native$NativeAdType;", "")]
			public static unsafe global::Com.Galvono.Ads.Native.NativeAdType[] Values ()
			{
				const string __id = "values.()[Lcom/galvono/ads/Native$NativeAdType;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// Builds a managed array from the Java array returned by values and releases that
				// reference.
				return (global::Com.Galvono.Ads.Native.NativeAdType[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Galvono.Ads.Native.NativeAdType));
			}
		}
	}
}
