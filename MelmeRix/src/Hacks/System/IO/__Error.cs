/*
 * Calls a static EndOfFile method found by reflection on a framework type, caching the lookup, and
 * rethrows whatever it throws as the caller's own exception.
 */
#region

using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

#endregion

namespace MelmeRix.Hacks.System.IO
{
    internal static class __Error
    {
        public static void EndOfFile()
        {
            if (_EndOfFileMethod == null)
                _EndOfFileMethod = __MyType.GetMethod(nameof(EndOfFile),
                    BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

            // Unwrapping TargetInvocationException keeps the original exception type and stack
            // trace.
            try { _EndOfFileMethod.Invoke(null, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        private static MethodInfo _EndOfFileMethod;

        private static readonly Type __MyType = Type.GetType("System.IO.__Error, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
    }
}
