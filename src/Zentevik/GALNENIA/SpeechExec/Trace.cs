using Zentevik.GALNENIA.SpeechExec.Internal;
using Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement;
using Zentevik.GALNENIA.SpeechExec.Internal.Logging;
using Zentevik.GALNENIA.SpeechExec.Internal.SELogging;

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using PSPSECommon = Zentevik.GALNENIA.SpeechExec.Common;

namespace Zentevik.GALNENIA.SpeechExec
{
    /// <summary>
    /// Provides methods for logging errors, creating logging messages, logging user activity and publishing exceptions. 
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class Trace
    {
        /// <summary>
        /// holds the logger instance
        /// </summary>
        private static ILog ModuleLogger = null;

        /// <summary>
        /// Banner written once, before the first log entry. It stays empty if building it throws or
        /// if no assembly is found.
        /// </summary>
        private static String m_sStartupInfo = "";

        /// <summary>
        /// The logger is named after this assembly. Failures while building the startup banner are
        /// swallowed, so a bad environment query cannot break type initialization.
        /// </summary>
        static Trace()
        {
            ModuleLogger = Zentevik.GALNENIA.SpeechExec.Internal.Logging.Logger.GetLogger(typeof(Zentevik.GALNENIA.SpeechExec.Trace).Assembly.GetName().Name);

            try
            {
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                // Some hosts report no entry assembly, so this falls back to the assembly running
                // this code.
                entryAssembly = entryAssembly ?? Assembly.GetExecutingAssembly();

                // Some interop executables can be null
                if (entryAssembly != null)
                {
                    AssemblyName entryAssemblyName = entryAssembly.GetName();
                    m_sStartupInfo = Environment.NewLine + "*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-" + Environment.NewLine
                    + "Entry assembly: " + entryAssemblyName.Name + Environment.NewLine
                    + "File version  : " + entryAssemblyName.Version.ToString()
                    + $"{Environment.NewLine}OS            : {Environment.OSVersion}, {OSFriendlyNameHelper.FriendlyName}"
                    + GetSensitiveInformation()
                    + $"{Environment.NewLine}DPI scaling   : {(int)(DpiHelper.GetScaleFactor(false) * 100)}%"
                    + Environment.NewLine + "*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-\n";
                }
            }
            catch
            {
                // Empty intentionally
            }
        }

        /// <summary>
        /// Adds the machine name and the domain-qualified user name to the startup banner.
        /// </summary>
        private static string GetSensitiveInformation()
        {
            return Environment.NewLine + "Workstation   : " + Environment.MachineName
                + Environment.NewLine + "User name     : " + Environment.UserDomainName + @"\" + Environment.UserName;
        }

        #region Public Methods
        /// <summary>
        /// Log an Information level log entry.
        /// </summary>
        /// <param name="message">Message to be logged</param>
        /// <returns>Nothing.</returns>
        /// <remarks>
        /// Uses the Logger class to write information about an application event to the log output. 
        /// Generates a Log Entry object with all default properties and message and info severity.
        /// </remarks>
        internal static void Log(string message)
        {
            if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
            {
                innerLogStartupInfo();
                innerLogInfo(message);
            }
        }

        /// <summary>
        /// Log an Information level log entry.
        /// </summary>
        /// <param name="message">Message to be logged</param>
        /// <returns>Nothing.</returns>
        /// <remarks>
        /// Uses the Logger class to write information about an application event to the log output.
        /// Provides the caller member name as the formatted method name to the log entry.
        /// Generates a Log Entry object with all default properties and message and info severity.
        /// </remarks>
        internal static void LogC(string message, [CallerMemberName]string functionName = "")
        {
            if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
            {
                innerLogStartupInfo();
                innerLogInfo($"{functionName} - {message}");
            }
        }

        /// <summary>
        /// Logs the beginning of the calling method at info level.
        /// </summary>
        /// <param name="functionName">name of the calling method</param>
        internal static void LogCBegin([CallerMemberName]string functionName = "")
        {
            if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
            {
                innerLogStartupInfo();
                innerLogInfo($"{functionName} - BEGIN");
            }
        }

        /// <summary>
        /// Logs the end of the calling method at info level.
        /// </summary>
        /// <param name="functionName">name of the calling method</param>
        internal static void LogCEnd([CallerMemberName]string functionName = "")
        {
            if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
            {
                innerLogStartupInfo();
                innerLogInfo($"{functionName} - END");
            }
        }

        /// <summary>
        /// Logs a return value of the calling method at info level and returns it.
        /// </summary>
        /// <param name="message">value to log</param>
        /// <returns>message is returned</returns>
        internal static T LogCWithReturnValuePrefix<T>(T message, [CallerMemberName]string functionName = "")
        {
            if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
            {
                innerLogStartupInfo();
                innerLogInfo($"{functionName} return value: {message}");
            }
            return message;
        }

        /// <summary>
        /// Logs a return value of the calling method at debug level.
        /// </summary>
        /// <param name="message">value to log</param>
        internal static void LogDebugCWithReturnValuePrefix<T>(T message, [CallerMemberName]string functionName = "")
        {

  
            if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
            {
                innerLogStartupInfo();
                innerLogDebug($"{functionName} return value: {message}");
            }
            
        }

        /// <summary>
        /// Guards the check and set of the shared banner flag.
        /// </summary>
        private static readonly object m_StartupInfoLock = new object();

        /// <summary>
        /// Writes the banner at most once per process, guarded by the shared flag that is checked
        /// again and set under a lock before writing, so that once it is set no log call takes the
        /// lock. The banner is logged as Fatal so that no configured level filters it out.
        /// </summary>
        private static void innerLogStartupInfo()
        {
            if (StartupTimeLogFlag.AssemblyInfoHasBeenLogged == true)
            {
                return;
            }

            lock (m_StartupInfoLock)
            {
                if (StartupTimeLogFlag.AssemblyInfoHasBeenLogged == true)
                {
                    return;
                }

                Zentevik.GALNENIA.SpeechExec.Internal.SELogging.StartupTimeLogFlag.AssemblyInfoHasBeenLogged = true; // Assembly Info will always get logged
                ModuleLogger?.Fatal(m_sStartupInfo); // should not be turned off, so fatal.
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="message"></param>
        private static void innerLogInfo(String message)
        {
            ModuleLogger?.Info(message);
        }

        private static void innerLogDebug(String message)
        {
            ModuleLogger?.Debug(message);
        }


        /// <summary>
        /// Log a Usage level log entry.
        /// </summary>
        /// <remarks>
        /// Uses the Logger class to write information of user activity to the log output.  Generates a Log Entry object with all
        /// default properties and message and info severity.
        /// </remarks>
        /// <param name="message">Formatted message for use in the logging output.</param>
        /// <returns>Nothing.</returns>
        internal static void LogUsage(String message)
        {
            if (ModuleLogger != null && ModuleLogger.IsUsageLogEnabled)
            {
                innerLogStartupInfo();
                ModuleLogger.UsageLog(message);
            }
        }

        /// <summary>
        /// Check if the log is enabled.
        /// </summary>
        /// <remarks>
        /// Uses to check common log is enabled or not based on the logging level enabled.
        /// </remarks>
        internal static bool IsLogEnabled()
        {
            if (ModuleLogger == null || ModuleLogger.IsInfoEnabled == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Log a warning.
        /// </summary>
        /// <param name="message">Message to be logged</param>
        /// <returns>Nothing.</returns>
        internal static void LogWarning(String message)
        {
            if (ModuleLogger != null && ModuleLogger.IsWarnEnabled)
            {
                ModuleLogger.Warn(message);
            }
        }

        /// <summary>
        /// Log an Error level log entry.
        /// </summary>
        /// <param name="exception">exception object</param>
        /// <returns>Nothing.</returns>
        /// <remarks>
        /// Uses the Logger class to write information about an application error to the log output. 
        /// Generates a Log Entry object with all default properties and message and error severity.
        /// </remarks>
        internal static void LogErrorC(System.Exception exception, [CallerMemberName]string functionName = "")
        {
            // A null exception still produces an entry, using a placeholder message.
            LogErrorC(exception?.Message ?? "<no error message provided>", exception, functionName);
        }

        /// <summary>
        /// Log an Error level log entry.
        /// </summary>
        /// <param name="message">Message to be logged</param>
        /// <param name="exception">exception object</param>
        /// <returns>Nothing.</returns>
        /// <remarks>
        /// Uses the Logger class to write information about an application error to the log output. 
        /// Generates a Log Entry object with all default properties and message and error severity.
        /// </remarks>
        internal static void LogErrorC(String message, System.Exception exception = null, [CallerMemberName]string functionName = "")
        {
            if (ModuleLogger != null && ModuleLogger.IsErrorEnabled)
            {
                innerLogStartupInfo();
                ModuleLogger.Error($"{functionName} - {message}");
                if (exception != null)
                {
                    ModuleLogger.Error($"{ExceptionManager.ExceptionString(exception)}");
                }
            }
            else
            {
                Zentevik.GALNENIA.SpeechExec.Internal.Logging.Logger.LogError(message); //Without a configured module logger, fall back to the general logger
            }
        }

        /// <summary>
        /// Log an Error level log entry.
        /// </summary>
        /// <param name="message">Message to be logged</param>
        /// <param name="exception">exception object</param>
        /// <returns>Nothing.</returns>
        /// <remarks>
        /// Uses the Logger class to write information about an application error to the log output. 
        /// Generates a Log Entry object with all default properties and message and error severity.
        /// </remarks>
        internal static void LogError(String message, Exception exception = null)
        {
            if (ModuleLogger != null && ModuleLogger.IsErrorEnabled)
            {
                innerLogStartupInfo();
                ModuleLogger.Error($"{message}");
                if (exception != null)
                {
                    ModuleLogger.Error($"{ExceptionManager.ExceptionString(exception)}");
                }
            }
            else
            {
                Zentevik.GALNENIA.SpeechExec.Internal.Logging.Logger.LogError(message); //Without a configured module logger, fall back to the general logger
            }
        }

        internal static bool IsLogErrorEnabled()
        {
            if (ModuleLogger == null || ModuleLogger.IsErrorEnabled == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Log an Exception Error log message to the default category.
        /// </summary>
        /// <param name="ex">Formatted message for use in the logging output.</param>
        /// <returns>Nothing.</returns>
        /// <remarks>
        /// Uses the Logger class to write information of user activity to the log output. 
        /// Generates a Log Entry object with all default properties and message and error severity.
        /// </remarks>
        internal static void LogError(Exception ex)
        {
            if (ModuleLogger != null && ModuleLogger.IsErrorEnabled)
            {
                innerLogStartupInfo();
                ModuleLogger.Error($"{ExceptionManager.ExceptionString(ex)}");
            }
            else
            {
                Zentevik.GALNENIA.SpeechExec.Internal.Logging.Logger.LogError(ex); //Without a configured module logger, fall back to the general logger
            }
        }

        /// <summary>
        /// Log method entry from the class to the log at category debug.
        /// <param name="ClassName">Name of the class within which the method resides.</param>
        /// <param name="functionName">Name of the method to be logged.</param>
        /// </summary>
        /// <returns>Nothing.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods")]
        internal static void LogEnter(string ClassName, string functionName, string argumentFormat, params object[] args)
        {
            if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
            {
                innerLogStartupInfo();
                string sLogField = "";
                try
                {
                    sLogField = string.Format(argumentFormat ?? "", args);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }

                try
                {
                    ModuleLogger.Debug("" + ClassName + "." + functionName + "(" + sLogField + ")");
                }
                catch
                {
                    //empty intentionally
                }
            }
        }

        /// <summary>
        /// Log method entry from the class to the log at category debug.
        /// <param name="loggedParameterInfo">parameter text to be logged</param>
        /// <param name="ClassName"></param>
        /// <param name="functionName"></param>
        /// </summary>
        /// <returns>Nothing.</returns>
        internal static void LogEnterC(string loggedParameterInfo = "", string ClassName = "", [CallerMemberName]string functionName = "")
        {
            if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
            {
                innerLogStartupInfo();
                try
                {
                    ModuleLogger.Debug("" + ClassName + "." + functionName + "(" + loggedParameterInfo + ")");
                }
                catch
                {
                    //empty intentionally
                }
            }
        }

        /// <summary>
        /// Log method entry from the class to the log at category debug.
        /// <param name="ClassName">Name of the class within which the method resides.</param>
        /// <param name="functionName">Name of the method to be logged.</param>
        /// </summary>
        /// <returns>Nothing.</returns>
        internal static void LogEnter(string ClassName, string functionName)
        {
            if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
            {
                {
                    innerLogStartupInfo();
                    ModuleLogger.Debug("" + ClassName + "." + functionName + "()");
                }
            }
        }

        /// <summary>
        /// Log method exit from the class to the log when method ends normally.
        /// <param name="ClassName">Name of the class within which the method resides.</param>
        /// <param name="functionName">Name of the method to be logged.</param>
        /// </summary>
        /// <returns>Nothing.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods")]
        internal static void LogReturn(string ClassName, string functionName, string argumentFormat = null, params object[] args)
        {
            if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
            {
                innerLogStartupInfo();
                try
                {
                    string sLogField = "";
                    try
                    {
                        sLogField = string.Format(argumentFormat ?? "", args);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }

                    ModuleLogger.Debug("" + ClassName + "." + functionName + "(" + sLogField + ")");
                }
                catch
                {
                    //empty intentionally
                }
            }
        }

        /// <summary>
        /// Log Debug Log message of form.
        /// </summary>
        /// <remarks>
        /// Uses the Logger class to write out a debug log  formatting the message using first parameter and 
        /// using the rest as tokens for text replacement.  Generates a Log Entry object with all
        /// default properties and message and info severity.
        /// </remarks>
        /// <param name="format">Formatted message for use in the logging output.</param>
        /// <returns>Nothing.</returns>
        internal static void LogDebug(String format, params object[] args)
        {
            if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
            {
                innerLogStartupInfo();
                if (args.Length > 0)
                {
                    ModuleLogger.Debug(string.Format(format, args));
                }
                else
                {
                    ModuleLogger.Debug(format);
                }
            }
        }

        /// <summary>
        /// Log an exception to the log as a Debug Message.
        /// </summary>
        /// <remarks>
        /// Uses the Logger class to write information about an application error to the log output. 
        /// Generates a Log Entry object with all default properties and exception as the message and debug severity.
        /// </remarks>
        internal static void LogDebug(System.Exception ex)
        {
            if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
            {
                innerLogStartupInfo();
                ModuleLogger.Debug($"{ExceptionManager.ExceptionString(ex)}");
            }
        }

        /// <summary>
        /// Publish an exception using the Exception Management Block with no additional information or "Handling Instances".
        /// </summary>
        /// <param name="exception">Exception instance.</param>
        /// <returns>Nothing.</returns>
        internal static void PublishException(System.Exception exception)
        {
            ExceptionManager.Publish(exception);
        }
        #endregion
    }
}
