// Stand-in for Android (Xamarin.Android): the Java.Lang, Java.Interop, Android.Runtime, Java.IO and
// Java.Util.Concurrent.Atomic types that the ad binding (001) and the Android head (004) call. There is
// no Java VM and no JNI: a handle is a number that names a managed value in a table, static fields are
// kept in a dictionary, and a Java enum's constants are made from the binding's own [Register]
// properties when first read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Java.Interop;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property
        | AttributeTargets.Field | AttributeTargets.Constructor | AttributeTargets.Struct | AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
            : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType)
            : base(jniPeerTypeName, managedPeerType)
        {
        }
    }

    /// <summary>
    /// The handle table that plays the JNI reference table. Peers are held weakly (their static fields
    /// or owners keep them alive); strings and arrays are held until their local reference is deleted.
    /// </summary>
    internal static class Handles
    {
        static readonly Dictionary<IntPtr, object> table = new Dictionary<IntPtr, object>();
        static long next;

        public static IntPtr Reserve()
        {
            return new IntPtr(Interlocked.Increment(ref next));
        }

        public static IntPtr Add(object value)
        {
            var handle = Reserve();
            Bind(handle, value);
            return handle;
        }

        public static void Bind(IntPtr handle, object value)
        {
            lock (table)
            {
                table[handle] = value is Java.Lang.Object ? new WeakReference(value) : value;
            }
        }

        public static object Get(IntPtr handle)
        {
            lock (table)
            {
                if (handle == IntPtr.Zero || !table.TryGetValue(handle, out var value))
                    return null;
                return value is WeakReference weak ? weak.Target : value;
            }
        }

        public static void DeleteLocal(IntPtr handle)
        {
            lock (table)
            {
                if (table.TryGetValue(handle, out var value) && !(value is WeakReference))
                    table.Remove(handle);
            }
        }
    }

    public static class JNIEnv
    {
        public static IntPtr ToLocalJniHandle(IJavaObject value)
        {
            return value == null ? IntPtr.Zero : value.Handle;
        }

        public static void DeleteLocalRef(IntPtr handle)
        {
            Handles.DeleteLocal(handle);
        }

        public static IntPtr NewString(string text)
        {
            return text == null ? IntPtr.Zero : Handles.Add(text);
        }

        public static Array GetArray(IntPtr arrayHandle, JniHandleOwnership transfer, Type elementType)
        {
            if (!(Handles.Get(arrayHandle) is Array source))
                return null;
            var result = Array.CreateInstance(elementType, source.Length);
            Array.Copy(source, result, source.Length);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                Handles.DeleteLocal(arrayHandle);
            return result;
        }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>
        /// Offers an exception that reached the Java side to the raiser's handlers; true if one of them
        /// set Handled.
        /// </summary>
        internal static bool Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }
}

namespace Java.Interop
{
    public interface IJavaPeerable
    {
        JniObjectReference PeerReference { get; }
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
        public bool IsValid => Handle != IntPtr.Zero;
    }

    public struct JniArgumentValue
    {
        internal readonly IntPtr Value;

        public JniArgumentValue(IntPtr value)
        {
            Value = value;
        }
    }

    public sealed class JniType
    {
        internal JniType(string name)
        {
            Name = name;
            PeerReference = new JniObjectReference(Android.Runtime.Handles.Add(this));
        }

        public string Name { get; }
        public JniObjectReference PeerReference { get; }
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods();
            StaticFields = new JniStaticFields(this);
            StaticMethods = new JniStaticMethods(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticFields StaticFields { get; }
        public JniStaticMethods StaticMethods { get; }

        bool IsEnum => typeof(Java.Lang.Enum).IsAssignableFrom(ManagedPeerType);

        /// <summary>
        /// The constants of a Java enum, as the binding lists them: its static [Register] properties of
        /// its own type, in declaration order.
        /// </summary>
        internal Java.Lang.Enum[] EnumConstants()
        {
            return ManagedPeerType.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == ManagedPeerType && p.GetCustomAttribute<Android.Runtime.RegisterAttribute>() != null)
                .Select(p => (Java.Lang.Enum)p.GetValue(null))
                .ToArray();
        }

        internal object CreateEnumConstant(string name)
        {
            var handle = Android.Runtime.Handles.Reserve();
            var constant = (Java.Lang.Enum)Activator.CreateInstance(ManagedPeerType, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                null, new object[] { handle, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
            var names = ManagedPeerType.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == ManagedPeerType)
                .Select(p => p.GetCustomAttribute<Android.Runtime.RegisterAttribute>()?.Name)
                .ToList();
            constant.name = name;
            // A name that no [Register] property carries gives ordinal -1 here; a real Java
            // ordinal is never negative.
            constant.ordinal = names.IndexOf(name);
            return constant;
        }

        public sealed class JniInstanceMethods
        {
            public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
            {
                return new JniObjectReference(Android.Runtime.Handles.Reserve());
            }

            /// <summary>
            /// Empty body: no Java constructor runs and the parameters are ignored, whereas in
            /// Xamarin.Android this call invokes the constructor named by the signature.
            /// </summary>
            public unsafe void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            {
            }
        }

        public sealed class JniStaticFields
        {
            readonly JniPeerMembers members;
            readonly Dictionary<string, object> values = new Dictionary<string, object>();

            internal JniStaticFields(JniPeerMembers members)
            {
                this.members = members;
            }

            /// <summary>
            /// Reads a field kept by SetValue. A field of a Java enum's own type that was never set is
            /// one of its constants, which the enum class makes on first read.
            /// </summary>
            public JniObjectReference GetObjectValue(string encodedMember)
            {
                lock (values)
                {
                    if (!values.TryGetValue(encodedMember, out var value) && members.IsEnum
                        && encodedMember.EndsWith(".L" + members.JniPeerTypeName + ";"))
                    {
                        value = members.CreateEnumConstant(encodedMember.Substring(0, encodedMember.IndexOf('.')));
                        values[encodedMember] = value;
                    }
                    return new JniObjectReference(value is Java.Lang.Object peer ? peer.Handle : IntPtr.Zero);
                }
            }

            public void SetValue(string encodedMember, JniObjectReference value)
            {
                lock (values)
                {
                    values[encodedMember] = Android.Runtime.Handles.Get(value.Handle);
                }
            }
        }

        public sealed class JniStaticMethods
        {
            readonly JniPeerMembers members;

            internal JniStaticMethods(JniPeerMembers members)
            {
                this.members = members;
            }

            /// <summary>
            /// A Java enum's values() and valueOf(String) work on its constants; any other method has no
            /// Java code behind it and returns a null reference.
            /// </summary>
            public unsafe JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters)
            {
                if (members.IsEnum && encodedMember.StartsWith("values.()"))
                    return new JniObjectReference(Android.Runtime.Handles.Add(members.EnumConstants()));
                if (members.IsEnum && encodedMember.StartsWith("valueOf.(Ljava/lang/String;)"))
                {
                    var name = (string)Android.Runtime.Handles.Get(parameters[0].Value);
                    var constant = members.EnumConstants().FirstOrDefault(c => c.Name() == name);
                    if (constant == null)
                        throw new Java.Lang.IllegalArgumentException("No enum constant " + members.JniPeerTypeName + "." + name);
                    return new JniObjectReference(constant.Handle);
                }
                return new JniObjectReference(IntPtr.Zero);
            }
        }
    }
}

namespace Java.Lang
{
    using Android.Runtime;

    public class Object : IJavaObject, IJavaPeerable
    {
        static readonly JniPeerMembers members = new XAPeerMembers("java/lang/Object", typeof(Object));
        readonly bool bindOnDemand;
        IntPtr handle;

        public Object()
        {
            bindOnDemand = true;
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
                SetHandle(handle, transfer);
        }

        /// <summary>
        /// An object made with new gets its handle when first asked; one made from a handle has that
        /// handle, or none (zero) until SetHandle.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero && bindOnDemand)
                    SetHandle(Handles.Reserve(), JniHandleOwnership.DoNotTransfer);
                return handle;
            }
        }

        public JniObjectReference PeerReference => new JniObjectReference(Handle);

        public virtual JniPeerMembers JniPeerMembers => members;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        /// <summary>
        /// The transfer argument is ignored: the handle is only recorded in the table, and no JNI
        /// reference is taken or released as in Xamarin.Android.
        /// </summary>
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            handle = value;
            Handles.Bind(value, this);
        }

        /// <summary>
        /// Only returns what the table already holds, or null for an unknown handle, and ignores
        /// transfer; Xamarin.Android makes a new managed peer for a valid Java reference it has no
        /// wrapper for.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            return (T)Handles.Get(handle);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Empty here, so the handle stays set; in Xamarin.Android disposing releases the JNI
        /// reference and Handle becomes zero.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class Enum : Object
    {
        internal string name;
        internal int ordinal;

        protected Enum(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public string Name()
        {
            return name;
        }

        public int Ordinal()
        {
            return ordinal;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class Integer : Object
    {
        readonly int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public int IntValue()
        {
            return value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public class Throwable : Exception
    {
        public Throwable(string message)
            : base(message)
        {
        }
    }

    public class IllegalArgumentException : Throwable
    {
        public IllegalArgumentException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}

namespace Java.Util.Concurrent.Atomic
{
    public class AtomicBoolean : Java.Lang.Object
    {
        int value;

        public AtomicBoolean(bool initialValue)
        {
            value = initialValue ? 1 : 0;
        }

        public bool Get()
        {
            return Volatile.Read(ref value) == 1;
        }

        public void Set(bool newValue)
        {
            Volatile.Write(ref value, newValue ? 1 : 0);
        }

        public bool GetAndSet(bool newValue)
        {
            return Interlocked.Exchange(ref value, newValue ? 1 : 0) == 1;
        }

        public bool CompareAndSet(bool expect, bool update)
        {
            var e = expect ? 1 : 0;
            return Interlocked.CompareExchange(ref value, update ? 1 : 0, e) == e;
        }
    }
}
