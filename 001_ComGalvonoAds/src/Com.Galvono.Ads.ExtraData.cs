/*
 * Binds a Java class for .NET on Android: the managed type wraps a Java peer registered under the
 * same JNI class name, exposes one string constant, and creates its Java counterpart when
 * constructed from managed code. A shared static member table resolves the JNI class reference
 * that the threshold properties return.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvono.Ads {
	[global::Android.Runtime.Register ("com/galvono/ads/ExtraData", DoNotGenerateAcw=true)]
	public partial class ExtraData : global::Java.Lang.Object {
		internal new static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer decides whether this wrapper takes over the
		/// given reference.
		/// </summary>
		protected ExtraData (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Lookup table for the Java class and its members, used by class_ref, the threshold
		/// properties and the constructor.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members =  new global::Android.Runtime.XAPeerMembers ("com/galvono/ads/ExtraData", typeof (ExtraData));

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galvono.ads']/class[@name='ExtraData']/field[@name='APPSFLYER_ID']"
		[Register ("APPSFLYER_ID")]
		public const string AppsflyerId = "appsflyer_id";

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvono.ads']/class[@name='ExtraData']/constructor[@name='ExtraData' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe ExtraData () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a Java peer is already attached to this object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniObjectReference o;
				o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// The new object comes back as a local reference, and TransferLocalRef hands it to
				// this wrapper before FinishCreateInstance completes the Java-side construction.
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

	}
}
