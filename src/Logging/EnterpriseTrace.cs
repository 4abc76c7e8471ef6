/*
 * Static wrappers that forward each call unchanged to Trace, so callers can log through this class
 * alone. The overloads differ only in passing a message, an exception, both, or a format with
 * arguments.
 */
using Zentevik.GALNENIA.SpeechExec;
using System;

namespace Enterprise.ServiceCommon.Logging
{
    public class EnterpriseTrace
    {
        public static void Log(String message)
        {
            Trace.Log(message);
        }

        public static void LogUsage(String message)
        {
            Trace.LogUsage(message);
        }

        public static void LogWarning(string message)
        {
            Trace.LogWarning(message);
        }

        public static void LogError(String message, Exception exception)
        {
            Trace.LogError(message, exception);
        }

        /// <summary>
        /// Passes a null exception so only the message is logged.
        /// </summary>
        public static void LogError(String message)
        {
            Trace.LogError(message, null);
        }

        public static void LogError(System.Exception exception)
        {
            Trace.LogError(exception);
        }

        public static void LogDebug(String format, params object[] args)
        {
            Trace.LogDebug(format, args);
        }

        public static void LogDebug(System.Exception exception)
        {
            Trace.LogDebug(exception);
        }
    }
}
