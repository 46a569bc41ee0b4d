using System;
using System.Diagnostics;

namespace ZenreMex.Utils
{
    /// <summary>
    /// The app's trace: Info, Debug and Error lines to the debug output, each with the name of the
    /// type that wrote it (the target may be an object or a Type).
    /// </summary>
    public static class Log
    {
        public static void I(object target, string msg) => Write("I", target, msg, null);

        public static void D(object target, string msg) => Write("D", target, msg, null);

        public static void E(object target = null, string msg = null, Exception e = null) => Write("E", target, msg, e);

        public static void E(Exception ex) => Write("E", null, null, ex);

        private static void Write(string level, object target, string msg, Exception e)
        {
            var source = (target as Type ?? target?.GetType())?.Name;
            Debug.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} {source}: {msg}{(e == null ? null : Environment.NewLine + e)}");
        }
    }
}
