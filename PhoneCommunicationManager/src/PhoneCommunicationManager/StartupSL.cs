/*
 * Starts and stops the service layer through static state. StartServiceLayer runs Init, which sets
 * up both data caches, creates and connects a ConnectionController, and then builds the
 * consistency checkers and the FileLinkManager around the controller's multiplexer. Events from
 * the controller are relayed through StartupSL's own static event. On failure a message key is
 * kept in LastErrorMessage, and GetLastErrorMessage returns it or falls back to the controller's
 * message. Shutdown disposes whichever parts implement IDisposable, handling the checkers and link
 * manager before the controller, and nulls those fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using SolbeTix;
using DordeRixManagerEventArg_EventHandler = SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler;

using OperaPhoneManager;
using PhoneCommunicationManager;

namespace PhoneCommunicationManager
{
    public partial class StartupSL
    {
        // Fields
        private static string LastErrorMessage = string.Empty;
        public static string osPhoneType = string.Empty;
        public static PhonebookConsistencyChecker _PhonebookConsistencyChecker;
        public static ConnectionController _ConnectionControllerInstance;
        public static FileLinkManager _FileLinkManager;
        public static FPKSConsistencyChecker _FPKSConsistencyChecker;
        public static PhoneSettingsConsistencyChecker _PhoneSettingsConsistencyChecker;
        private static DordeRixManagerEventArg_EventHandler DordeRixManagerEventEvent;

        // Events
        public static event DordeRixManagerEventArg_EventHandler DordeRixManagerEvent
        {
            // On static accessors, Synchronized locks on the type, so concurrent add and remove
            // calls cannot lose a handler between reading and writing the backing delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                StartupSL.DordeRixManagerEventEvent = (DordeRixManagerEventArg_EventHandler) Delegate.Combine(StartupSL.DordeRixManagerEventEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                StartupSL.DordeRixManagerEventEvent = (DordeRixManagerEventArg_EventHandler) Delegate.Remove(StartupSL.DordeRixManagerEventEvent, value);
            }
        }

        // Methods
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool StartServiceLayer()
        {
            // A message already set by Init, such as the controller's connect error, is kept. Only
            // when none was set, as after a caught exception, is the fallback key stored.
            if (!Init())
            {
                if (StartupSL.LastErrorMessage == string.Empty)
                {
                    StartupSL.LastErrorMessage = "PCMMsgConnSLError";
                }
                return false;
            }
            // Cleared on success, so that GetLastErrorMessage afterwards asks the controller.
            StartupSL.LastErrorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Creates the data caches, connects to the service layer and the phone, and builds the
        /// checkers and file links on the controller's multiplexer. On a failed connect the
        /// controller's error is kept; the caller shuts the half-made layer down.
        /// </summary>
        private static bool Init()
        {
            try
            {
                DataCacheFactory.Init(new PhoneDataCache());
                DataCacheFactorySettings.Init();

                StartupSL._ConnectionControllerInstance = new ConnectionController();
                // The handler is subscribed before Connect, so events raised while connecting
                // already reach StartupSL's subscribers.
                StartupSL._ConnectionControllerInstance.DordeRixManagerEvent += new DordeRixManagerEventArg_EventHandler(StartupSL.OnDordeRixEvent);
                if (!StartupSL._ConnectionControllerInstance.Connect())
                {
                    StartupSL.LastErrorMessage = StartupSL._ConnectionControllerInstance.GetLastErrorMessage();
                    return false;
                }

                // The property is copied into a local because a property cannot be passed by ref.
                // If the checker constructors reassign their parameter, only this local changes.
                MessageMultiplexer multiplexer = StartupSL._ConnectionControllerInstance.MessageMultiplexerInstance;
                StartupSL._PhonebookConsistencyChecker = StartupSL._ConnectionControllerInstance.GetPhonebookConsistencyCheckerInstance();
                StartupSL._FileLinkManager = new FileLinkManager();
                // The phonebook checker comes from the controller, and the new link manager is
                // attached to it before use.
                StartupSL._PhonebookConsistencyChecker.SetFileLinkManagerInstance(StartupSL._FileLinkManager);
                StartupSL._FPKSConsistencyChecker = new FPKSConsistencyChecker(ref multiplexer);
                StartupSL._PhoneSettingsConsistencyChecker = new PhoneSettingsConsistencyChecker(ref multiplexer);
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and LastErrorMessage is left unchanged, so
                // StartServiceLayer supplies the fallback key.
                Logging.LoggingHandler.ExceptionLog(ex, Logging.EXCEPTIONPOLICY.LOG_ONLY);
                return false;
            }
        }

        public static void Shutdown()
        {
            // Each component is disposed only if it implements IDisposable, and each field is
            // nulled. A second call then does nothing, and a later StartServiceLayer rebuilds
            // everything.
            IDisposable disposable;
            if (StartupSL._FPKSConsistencyChecker != null)
            {
                disposable = StartupSL._FPKSConsistencyChecker as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                StartupSL._FPKSConsistencyChecker = null;
            }
            if (StartupSL._PhoneSettingsConsistencyChecker != null)
            {
                disposable = StartupSL._PhoneSettingsConsistencyChecker as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                StartupSL._PhoneSettingsConsistencyChecker = null;
            }
            if (StartupSL._FileLinkManager != null)
            {
                disposable = StartupSL._FileLinkManager as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                StartupSL._FileLinkManager = null;
            }
            // Obtained from the controller, this checker is only dropped here, not disposed.
            StartupSL._PhonebookConsistencyChecker = null;
            if (StartupSL._ConnectionControllerInstance != null)
            {
                disposable = StartupSL._ConnectionControllerInstance as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                StartupSL._ConnectionControllerInstance = null;
            }
        }

        private static void OnDordeRixEvent(object sender, ref DordeRixManagerEventArg e)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot make the call hit null.
            DordeRixManagerEventArg_EventHandler dordeRixManagerEventEvent = StartupSL.DordeRixManagerEventEvent;
            if (dordeRixManagerEventEvent != null)
            {
                // e is passed by ref, so changes a subscriber makes to it, including replacing it,
                // reach the controller that raised the event.
                dordeRixManagerEventEvent(sender, ref e);
            }
        }

        public static string GetLastErrorMessage()
        {
            if (StartupSL.LastErrorMessage != string.Empty)
            {
                return StartupSL.LastErrorMessage;
            }
            // With no stored message this needs a live controller. Before Init creates one, or
            // after Shutdown nulls it, the call throws NullReferenceException.
            return StartupSL._ConnectionControllerInstance.GetLastErrorMessage();
        }
    }
}
