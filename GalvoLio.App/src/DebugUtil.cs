using System.Diagnostics;

namespace GalvoLio
{
    /// <summary>
    /// A class which encapsulates commonly useful features when debugging the app.
    /// </summary>
    internal static class DebugUtil
    {
        /// <summary>
        /// The Assert method checks a boolean condition and throws a breakpoint exception if the
        /// condition is false.
        /// </summary>
        /// <param name="condition">The condition being tested.</param>
        [Conditional("DEBUG")]
        public static void Assert(bool condition)
        {
            // With the Conditional attribute, calls to Assert are compiled away unless DEBUG is
            // defined, so arguments are not evaluated in release builds.
            if (!condition)
            {
                Debugger.Break();
            }
        }
    }
}
