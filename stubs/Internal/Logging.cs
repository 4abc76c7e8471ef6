// Small working replacement for the logging types that Trace writes through: only the members that
// Trace calls. It hands on to System.Diagnostics: a module logger writes through a TraceSource of its
// name, whose switch in the application's config sets the enabled levels; the general logger writes
// through System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement;

namespace Zentevik.GALNENIA.SpeechExec.Internal.Logging
{
    public interface ILog
    {
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsUsageLogEnabled { get; }

        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Fatal(string message);
        void UsageLog(string message);
    }

    public class Logger : ILog
    {
        private readonly TraceSource _source;

        private Logger(string name)
        {
            _source = new TraceSource(name);
        }

        public static ILog GetLogger(string name)
        {
            return new Logger(name);
        }

        public static void LogError(string message)
        {
            System.Diagnostics.Trace.TraceError(message);
        }

        public static void LogError(Exception exception)
        {
            LogError(ExceptionManager.ExceptionString(exception));
        }

        public bool IsDebugEnabled { get { return _source.Switch.ShouldTrace(TraceEventType.Verbose); } }
        public bool IsInfoEnabled { get { return _source.Switch.ShouldTrace(TraceEventType.Information); } }
        public bool IsWarnEnabled { get { return _source.Switch.ShouldTrace(TraceEventType.Warning); } }
        public bool IsErrorEnabled { get { return _source.Switch.ShouldTrace(TraceEventType.Error); } }
        public bool IsUsageLogEnabled { get { return IsInfoEnabled; } }

        public void Debug(string message) { Write(TraceEventType.Verbose, message); }
        public void Info(string message) { Write(TraceEventType.Information, message); }
        public void Warn(string message) { Write(TraceEventType.Warning, message); }
        public void Error(string message) { Write(TraceEventType.Error, message); }
        public void Fatal(string message) { Write(TraceEventType.Critical, message); }
        public void UsageLog(string message) { Write(TraceEventType.Information, message); }

        private void Write(TraceEventType eventType, string message)
        {
            _source.TraceEvent(eventType, 0, message);
            _source.Flush();
        }
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement
{
    public static class ExceptionManager
    {
        public static string ExceptionString(Exception exception)
        {
            return exception.ToString();
        }

        public static void Publish(Exception exception)
        {
            Logging.Logger.LogError(exception);
        }
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Internal.SELogging
{
    public static class StartupTimeLogFlag
    {
        public static bool AssemblyInfoHasBeenLogged { get; set; }
    }
}

namespace Zentevik.GALNENIA.SpeechExec.Internal
{
    public static class OSFriendlyNameHelper
    {
        public static string FriendlyName
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }

    /// <summary>
    /// A server has no display, so its scale factor is 1.
    /// </summary>
    public static class DpiHelper
    {
        public static double GetScaleFactor(bool refresh)
        {
            return 1.0;
        }
    }
}
