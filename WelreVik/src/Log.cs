using System;

namespace WelreVik
{
    /// <summary>
    /// Informational lines (LEDMHelper's request traces) go to the same log as Logging.Write.
    /// </summary>
    public static class Log
    {
        public static void Info(String message)
        {
            Logging.Write("{0}", message);
        }
    }
}
