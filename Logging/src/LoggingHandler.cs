/*
 * Appends timestamped lines to one log file per program. Log filters by category and formats a
 * message, and ExceptionLog formats an exception and may also show it to the user; both hand the
 * line to Write. Write resolves LogFilePath under a lock, creates the folder and appends the line,
 * and it swallows any failure so callers never see an exception from logging. LogFilePath reads
 * the LoggingDirectory setting through OsmRegistry and stores a default under the temp folder when
 * that setting is empty. The category filter fields start with every category allowed and both
 * lists empty.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Configuration;
using System.Timers;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using System.Collections.Generic;
using System.Security.Principal;

namespace Logging {
    #region Enums
    /// <summary>
    /// Each line Log writes contains the category's name, and Log checks the category against the
    /// allowed and denied lists.
    /// </summary>
    public enum LOGCATEGORY {
        Opera_Phone_Manager                 = 0,
        Opera_Phone_Manager_GUI_Lib         = 1,
        Phone_Communication_Manager         = 2,
        Remote_Message_Broker               = 3,
        Service_Layer                       = 4,
        From_ServiceLayer_To_Phone_TCP      = 5,
        From_Phone_To_ServiceLayer_TCP      = 6,
        From_Application_To_ServiceLayer_IPC= 7,
        From_ServiceLayer_To_Application_IPC= 8,
        NETWORK_COM                         = 9,
        INTERNAL                            = 10,
        DEBUG                               = 11,
        GUI                                 = 12,
        UI                                  = 13,
        COMMUNICATION                       = 14,
        SoftPhoneServices                   = 15,
        SERVICELAYER                        = 16,
        PCM                                 = 17,
        INTERNAL_INFO                       = 18,
        INFO                                = 19,
        OUTLOOK                             = 20,
        SERVICE_GENERAL                     = 21,
        RMS                                 = 22,
        SYSTEM                              = 23,
        IPCMessage                          = 24,
        GENERAL                             = 25,
        IPCReceive                          = 26,
        USER                                = 27,
        Security                            = 28,
        PROGRAM                             = 29,
        PHONE_COMMUNICATION_MANAGER         = 30,
        MessageBroker                       = 31,
        APPLICATION                         = 32
    };

    /// <summary>
    /// The primary values are bit flags from 0x01 to 0x1000, and the other names are aliases that
    /// share those values, so a log line may show any of the names for a given value.
    /// </summary>
    public enum LOGSEVERITY
    {
        Critical = 0x01,
        Error = 0x02,
        Warning = 0x04,
        Information = 0x08,
        Verbose = 0x10,
        Start = 0x100,   
        Stop = 0x200,
        Resume = 0x800,
        Suspend = 0x400,
        Transfer = 0x1000,
        DEBUG = 0x20,
        DEBUGGING = DEBUG,
        MINIMUM = Verbose,
        VERBOSE = Verbose,
        DEFAULT = Information,
        NORMAL = Information,
        NORMAL_VALUE = Information,
        INFO = Information,
        INFORMATION = Information,
        Informational = Information,
        EventEditor = Information,
        WARNING = Warning,
        WARNING_VALUE = Warning,
        ERROR = Error,
        ERROR_ = Error,
        FATAL = Critical
    };
    /// <summary>
    /// Each exception line contains the policy's name, and only NOTIFY_ONLY, NOTIFY_USER and
    /// LogAlwaysNoticeUser change behaviour. DEFAULT equals Default_Policy (0), so Continue takes
    /// the value 1.
    /// </summary>
    public enum EXCEPTIONPOLICY {
        Default_Policy,
        DEFAULT = Default_Policy,
        Continue,
        INFO,
        LOGANDSWALLOW,
        LOGONLY,
        LOG_ONLY,
        LogHumanReadable,
        NO_THROW__LOG,
        SOFTLOG,
        _debug,
        NOTIFY_ONLY,
        NOTIFY_USER,
        LogAlwaysNoticeUser
    };



    #endregion

    public class LoggingHandler {
        #region Variables
        static bool loggingIsEnabled = false;

        /// <summary>
        /// Log drops a category when it is denied, when all are denied and it is not allowed, or
        /// when not all are allowed and it is not allowed; with these starting values nothing is
        /// dropped.
        /// </summary>
        static bool allowAllCategories = true;
        static bool denyAllCategories = false;
        static ArrayList allowedCategories = new ArrayList();
        static ArrayList deniedCategories = new ArrayList();

        static ArrayList minPriority = new ArrayList();
        static ArrayList maxPriority = new ArrayList();

        private static Queue logBuffer;
        private static EventWaitHandle logBufferIsLoaded;
        private static EventWaitHandle logWriteIsInProgress;
        private static Thread logThread;

        private static string appId;
        private static string userName;

        private static Configuration exeConfig;
        private static ConfigurationSectionCollection exeConfigSectionCollection;
        private static ConfigurationSection exeConfigSection;

        private static OsmRegistry.RegistrySection registrySection;

        private static Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.LoggingSettings loggingSettings;
        private static Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration.ExceptionHandlingSettings exceptionSettings;

        #endregion

        #region Constructor
        public LoggingHandler() { }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// No ordinal: the ordinal argument of Log when the caller has none.
        /// </summary>
        public const int NOORT = 0;

        /// <summary>
        /// Serializes Write so concurrent appends from different threads don't interleave within
        /// the file.
        /// </summary>
        private static readonly object logLock = new object();

        public static void Log(string message)
        {
            Log(message, LOGCATEGORY.GENERAL, NOORT, LOGSEVERITY.Information);
        }

        /// <summary>
        /// A line holds the time to the millisecond, the managed thread id in brackets, the
        /// category, the severity and the message, for example "[7] GENERAL Information started"
        /// after the timestamp.
        /// </summary>
        public static void Log(string message, LOGCATEGORY category, int ordinal, LOGSEVERITY severity)
        {
            // The denied list wins over the allowed list, and with denyAllCategories set only
            // listed categories pass.
            if (deniedCategories.Contains(category) || (denyAllCategories && !allowedCategories.Contains(category)))
                return;
            // When allowAllCategories is false, the allowed list acts as a whitelist.
            if (!allowAllCategories && !allowedCategories.Contains(category))
                return;
            Write(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3} {4}", DateTime.Now,
                Thread.CurrentThread.ManagedThreadId, category, severity, message));
        }

        public static void ExceptionLog(Exception exception)
        {
            ExceptionLog(exception, EXCEPTIONPOLICY.Default_Policy);
        }

        public static void ExceptionLog(Exception exception, EXCEPTIONPOLICY policy)
        {
            // A null exception writes nothing and notifies nobody.
            if (exception == null)
                return;
            // The exception is formatted with its ToString, so the line carries the type, message
            // and stack trace.
            Write(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] EXCEPTION {2}: {3}", DateTime.Now,
                Thread.CurrentThread.ManagedThreadId, policy, exception));
            // The notifying policies tell the user, where the program shows a window.
            if ((policy == EXCEPTIONPOLICY.NOTIFY_ONLY || policy == EXCEPTIONPOLICY.NOTIFY_USER ||
                 policy == EXCEPTIONPOLICY.LogAlwaysNoticeUser) && System.Windows.Forms.Application.OpenForms.Count > 0)
            {
                // The user sees only the message and not the stack trace, and the modal box blocks
                // the calling thread until it is closed.
                System.Windows.Forms.MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// The log file of this program in the log folder (the LoggingDirectory setting, else the default).
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                // The folder is resolved in three steps: the stored setting, then the setting
                // again after a default has been stored, then the temp subfolder directly if the
                // setting still reads empty.
                String dir = getLogRootDirectory();
                if (dir.Length == 0)
                {
                    setDefaultLogRootDirectory();
                    dir = getLogRootDirectory();
                    if (dir.Length == 0)
                        dir = Path.Combine(Path.GetTempPath(), "DordeRixManager");
                }
                // The program name is computed once and cached, so a domain named "App.exe" gives
                // "App.log".
                if (appId == null)
                    appId = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
                return Path.Combine(dir, appId + ".log");
            }
        }

        /// <summary>
        /// A failed write is lost silently, because the empty catch keeps logging from ever
        /// throwing into its callers.
        /// </summary>
        private static void Write(string line)
        {
            try
            {
                // The path lookup, including the registry read, also runs under the lock.
                lock (logLock)
                {
                    string file = LogFilePath;
                    // CreateDirectory does nothing when the folder exists, and it is needed before
                    // the first append to a new folder.
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.AppendAllText(file, line + Environment.NewLine);
                    // This flag is set only after an append succeeds.
                    loggingIsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Returns "" both when the setting is missing and when reading it throws, and callers
        /// treat either case as unset.
        /// </summary>
        private static String getLogRootDirectory()
        {
            String logDir;
            Object result = null;
             
            logDir = "";
            try
            {
                result = OsmRegistry.Registry.getValue("LoggingDirectory", registrySection);
                if (result != null)
                {
                    logDir = (result.ToString());
                }
                else
                {
                    logDir = "";
                }
            }
            catch (Exception )
            {
            }
            return logDir;
        }
        /// <summary>
        /// Errors while storing are ignored, so a later read can still return "".
        /// </summary>
        private static void setLogRootDirectory(String sLogDir)
        {
            try
            { 
                OsmRegistry.Registry.setValue("LoggingDirectory", (Object)sLogDir, registrySection);
            }
            catch (Exception e)
            {
            }
        }
        private static void setDefaultLogRootDirectory()
        {
            // The trailing separator is harmless, because Path.Combine still yields the folder
            // plus the file name.
            setLogRootDirectory(Path.Combine(Path.GetTempPath(),
                "DordeRixManager\\"));
        }

        #endregion

    }
}
