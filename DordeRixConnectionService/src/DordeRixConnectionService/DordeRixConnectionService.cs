using System;
using System.Security.Cryptography;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.CompilerServices;
using System.Xml.Schema;
using Microsoft.Win32;
using System.Management;
using System.Xml.XPath;
using System.Data.SqlClient;
using MailSynch;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Microsoft.VisualC;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.Remoting;
using System.Xml.Serialization;
using System.Security;
using System.Resources;




using Logging;
using RemoteMessageBroker;


#pragma warning disable 1591

namespace DordeRixConnectionService
{
    public enum MESSAGETYPE
    {
        /// <summary>
        /// REQUEST is 0, so an unset MESSAGETYPE field reads as REQUEST, not UNKNOWN.
        /// </summary>
        REQUEST = 0,
        RESPONSE = 1,
        UNKNOWN = 2
    }

    public enum EVENTSOURCE
    {
        UNDEFINED = 0,
        COMM = 1,
        CONN = 2,
        HTTP = 3,
        IPC = 4,
        IFCFILESRV = 5,
        IFCDIRSRV = 6,
        IFCOCMSRV = 7,
        SERVICEREG = 8,
        FILEHANDLER = 9,
        FEATUREHANDLER = 10,
        MSGDISP = 11,
        SYSTEMWATCHER = 12
    }

    /// <summary>
    /// Every member before FEATUREH_INIT_DONE takes its value from its position, counting up from
    /// UNDEFINED = 0. Inserting or removing one shifts all later values, and anything past 55 would
    /// collide with the explicit 56–58.
    /// </summary>
    public enum EVENTREASON
    {
        UNDEFINED = 0,
        RQ_NOTIFICATION,
        RP_NOTIFICATION,
        RQ_SENT,
        RP_SENT,
        RQ_SENDING,
        RP_SENDING,
        RQ_BEFORENOTIFICATION,
        RP_BEFORENOTIFICATION,
        MSGDISP_RQ_SERVICEREG,
        MSGDISP_RP_SERVICEREG,
        MSGDISP_RQ_IFCFILE,
        MSGDISP_RP_IFCFILE,
        MSGDISP_RQ_IFCOMC,
        MSGDISP_RP_IFCOMC,
        MSGDISP_RQ_IFCDIR,
        MSGDISP_RP_IFCDIR,
        MSGDISP_RQ_IFCCOMMS,
        MSGDISP_RP_IFCCOMMS,
        MSGDISP_RQ_IFCCOMMEXTD,
        MSGDISP_RP_IFCCOMMEXTD,
        MSGDISP_RQ_IFCPHYSIC,
        MSGDISP_RP_IFCPHYSIC,
        MSGDISP_RQ_IFCREMOTEKEYB,
        MSGDISP_RP_IFCREMOTEKEYB,
        MSGDISP_RQ_WEBSERVICE,
        MSGDISP_RP_WEBSERVICE,
        MSGDISP_RQ_CSTASERVICE,
        MSGDISP_RP_CSTASERVICE,
        MSGDISP_XX_UNKOWN,
        MSGDISP_ERROR,
        CONNECTION_READY,
        CONNECTION_CLOSE,
        CONNECTION_STARTING,
        CONNECTION_AUTHORIZE,
        CONNECTION_LOST,
        CONNECTION_ERROR_CONN,
        CONNECTION_ERROR_AUTHORIZE,
        CONNECTION_APP_EVENT,
        CONNECTION_APP_RESP_EVENT,
        COMM_MESSAGE_ARRIVED,
        COMM_DOWNLOAD_PROGRESS_CHANGED,
        COMM_DOWNLOAD_COMPLETED,
        COMM_UPLOAD_PROGRESS_CHANGED,
        COMM_UPLOAD_COMPLETED,
        COMM_ERROR_DOWNLOAD,
        COMM_ERROR_UPLOAD,
        COMM_ERROR_CONNECTION_LOST,
        COMM_ERROR_CONNECTION_BAD,
        HTTP_EVENT_AVAILABLE,
        SRVREG_INIT_DONE,
        SRVREG_ERROR_RESP,
        SRVREG_APP_RESP_EVENT,
        FH_APP_EVENT,
        FH_APP_RESP_EVENT,
        FH_PHONE_EVENT,
        /// <summary>
        /// These two members are listed out of numeric order: FH_PHONE_EVENT is implicitly 55, so
        /// FEATUREH_PHONE_EVENT is 56 and FEATUREH_INIT_DONE is 57. Keep the explicit values as
        /// they are, because swapping or dropping them would change the numbers.
        /// </summary>
        FEATUREH_INIT_DONE = 57,
        FEATUREH_PHONE_EVENT = 56,
        SW_SHUTDOWN = 58
    }

    public enum OPERAMETHOD
    {
        UNDEFINED = 0,
        GETPHONEBOOKENTRY = 1,
        READPBDATA = 2
    }

    public enum PHONESERVICE_STATUS
    {
        /// <summary>
        /// Zero is reserved for UNDEFINED, so an unset status is never mistaken for a real state.
        /// </summary>
        UNDEFINED = 0,
        UNINITIALIZED = 1,
        INITIALIZED = 2,
        STOPPING = 3,
        STOPPED = 4,
        RUNNING = 5,
        SUSPENDED = 6
    }

    public enum MESSAGE_CONN_ERROR
    {
        /// <summary>
        /// NO_ERROR is 0, which is also the value of an unset field.
        /// </summary>
        NO_ERROR = 0,
        UNCHANGE = 1,
        ERROR_CONNECTION = 2,
        ERROR_AUTHORIZE = 3,
        REFRESH = 4
    }

    public enum ProxyState
    {
        /// <summary>
        /// Default_Settings is 0, so an unset ProxyState means default settings, not Off.
        /// </summary>
        Default_Settings = 0,
        Custom_Settings = 1,
        Off = 2,
        System_Settings = 3
    }


#if false // the fuller TYPE_INFO of PhoneCommunicationManager (TYPE_INFO.cs) is built in its place
    [DebugInfoInPDB, MiscellaneousBits(64), CLSCompliant(false), NativeCppClass]
    public struct TYPE_INFO
    {
        public enum PHONE_FILE_TYPE
        {
            /// <summary>
            /// UNKNOWN (-1) and UNKNOWN_FILE_TYPE (0) are separate values. An uninitialised field
            /// or default(PHONE_FILE_TYPE) is UNKNOWN_FILE_TYPE, not UNKNOWN.
            /// </summary>
            UNKNOWN = -1,
            UNKNOWN_FILE_TYPE = 0,
            SOFTWARE_BIND = 1,
            HOLD_MUSIC = 2,
            PICTURE_CLIP = 3,
            LOGO = 4,
            JAVA_MIDLET = 5,
            LDAP_PROFILE = 6,
            TONE = 7,
            PHONE_CONFIG_DATA = 8,
            SCREENSAVER = 9,
            TRACE_FILE = 10,
            RINGER = 11,
            HPT_DONGLE = 12,
            HELP_TEXT = 13,
            JAR = 14,
            JAD = 15,
            PHD = 16,
            VR_AUDIO = 17,
            VR_PATTERN = 18
        }
    }
#endif

}

#pragma warning restore 1591
