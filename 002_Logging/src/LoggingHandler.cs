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
    /// The numeric values identify each category and should stay fixed once logs or filters refer
    /// to them.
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
        From_ServiceLayer_To_Application_IPC= 8
    };

    public enum LOGSEVERITY
    {
        /// <summary>
        /// Severity values are single bits so several can be combined into one mask; Start through
        /// Transfer sit above the level bits.
        /// </summary>
        Critical = 0x01,
        Error = 0x02,
        Warning = 0x04,
        Information = 0x08,
        Verbose = 0x10,
        Start = 0x100,   
        Stop = 0x200,
        Resume = 0x800,
        Suspend = 0x400,
        Transfer = 0x1000
    };
    public enum EXCEPTIONPOLICY {
        Default_Policy
    };



    #endregion

    public class LoggingHandler {
        #region Variables
        static bool loggingIsEnabled = false;

        /// <summary>
        /// Both flags together decide filtering: allow-all lets every category through unless
        /// denied, deny-all blocks every category unless allowed.
        /// </summary>
        static bool allowAllCategories = true;
        static bool denyAllCategories = false;
        static ArrayList allowedCategories = new ArrayList();
        static ArrayList deniedCategories = new ArrayList();

        static ArrayList minPriority = new ArrayList();
        static ArrayList maxPriority = new ArrayList();

        /// <summary>
        /// Log entries are buffered here; the two wait handles signal when the buffer has entries
        /// and when a write is running.
        /// </summary>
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

        #region Private Static Methods

        private static String getLogRootDirectory()
        {
            String logDir;
            Object result = null;
             
            logDir = "";
            // An empty string is returned when the value is absent or the registry read throws, so
            // callers cannot tell a missing key from a failed read.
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
        private static void setLogRootDirectory(String sLogDir)
        {
            try
            { 
                // Registry write failures are swallowed, so the stored folder may stay unchanged
                // without any error.
                OsmRegistry.Registry.setValue("LoggingDirectory", (Object)sLogDir, registrySection);
            }
            catch (Exception e)
            {
            }
        }
        private static void setDefaultLogRootDirectory()
        {
            // The trailing separator marks the value as a folder under the user's temp directory.
            setLogRootDirectory(Path.Combine(Path.GetTempPath(),
                "DordeRixManager\\"));
        }

        #endregion

    }
}
