/*
 * Manages the link between this application and a separate service-layer process and, through that
 * process, the phone. The constructor builds the IPC object and a message multiplexer linked to
 * it, creates the wait handles, and starts a monitor thread. That thread drains the state-change
 * requests the multiplexer queues for this controller. Each request either signals a wait handle
 * or raises an application-exit event, with an error id stored in LastErrorMessage. Connect runs
 * the service-layer step and then the phone step, creates the phonebook checker, and reads phone
 * features into the feature manager. Dispose sets a shutdown flag, unregisters from the service
 * layer, stops the thread and disposes the owned objects.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using Logging;
using SolbeTix;

namespace OperaPhoneManager
{
	/// <summary>
	/// Class containing functionality allowing PhoneCommunicationManager to communicate with Service Layer
	/// </summary>
    public partial class ConnectionController : IDisposable
    {
        #region class attributes

        /// <summary>
        /// Runs MonitorConnection for the lifetime of the controller; it is started at the end of
        /// the constructor and stopped in destroyConnectionController.
        /// </summary>
        private Thread connectionMonitorThread;
        /// <summary>
        /// MonitorConnection signals this on every way it ends, whether by loop exit, interrupt or
        /// exception; destroyConnectionController waits up to 100 ms on it before aborting the
        /// thread.
        /// </summary>
        private AutoResetEvent waitMonitorConnectionThreadEvent;
        /// <summary>
        /// Set only during teardown; MonitorConnection checks it in both of its loops and before
        /// raising exit events, so a teardown in progress raises none.
        /// </summary>
        private bool bShutdown;

        /// <summary>
        /// Used to get informed if the service layer is started and ready to connect to the phone
        /// </summary>
        private EventWaitHandle serviceLayerStartedEvent;
        /// <summary>
        /// Used to get informed if the phone is successfully connected
        /// </summary>
        private EventWaitHandle phoneConnectedEvent;

        /// <summary>
        /// Created and disposed by this controller; MonitorConnection keeps running only while its
        /// IsConnected is true.
        /// </summary>
        private PmAppIpc IpcInstance;
        /// <summary>
        /// Sends requests and holds the queue of incoming state messages that MonitorConnection
        /// drains; it is disposed and set to null during teardown.
        /// </summary>
        public MessageMultiplexer MessageMultiplexerInstance;
        /// <summary>
        /// Stays null until Connect has passed both connection steps.
        /// </summary>
        private PhonebookConsistencyChecker PhonebookConsistencyCheckerInstance;
        private ApplicationAuthentication ApplicationAuthenticationInstance;
        private PhoneFeatureManager PhoneFeatureManagerInstance;
        /// <summary>
        /// Cleared by DisconnectServiceLayer and by an EXIT state message; teardown sends the
        /// unregister message only while this is true.
        /// </summary>
        private bool SLConnected;
        /// <summary>
        /// Cleared by DisconnectPhone; the CONNECTING and RECONNECTING states end the application
        /// only while this is true.
        /// </summary>
        private bool PhoneConnected;
        /// <summary>
        /// If connection error is occured alwyas the error ID is stored here. The error may be an internal error of the connection controller and does not get to the MessageMultiplexer.
        /// </summary>
        private string LastErrorMessage;

        /// <summary>
        /// Raised with EXIT_APPLICATION_WITHOUT_SAVE_CHANGES from MonitorConnection, so those
        /// handlers run on the monitor thread; events from the phonebook checker are also relayed
        /// through it.
        /// </summary>
        [CLSCompliant(false)]
        public event SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixManagerEvent;

        #endregion

        #region destroy connection & Dispose-Pattern
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Dispose()
        {
            // call the overloaded dispose to do  the actual work
            Dispose(true);
            // Teardown has already run, so the runtime need not finalize this object.
            System.GC.SuppressFinalize(this);
        }


        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is not consulted, so every call gets the full teardown.
            destroyConnectionController();
        }
        #endregion
        #region  Constructor / Desturctor

        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectionController()
        {
            // An empty value means no controller error; GetLastErrorMessage then falls back to the
            // multiplexer's error.
            LastErrorMessage = string.Empty;
            this.PhoneConnected = false;
            this.SLConnected = false;
            this.ApplicationAuthenticationInstance = new ApplicationAuthentication();

            this.PhoneFeatureManagerInstance = new PhoneFeatureManager();
            // Generate Singleton Instances
            this.IpcInstance = new PmAppIpc();
            this.IpcInstance.ExitTestMode();
            // The IPC object must exist before the multiplexer is linked to it on the next step.
            this.MessageMultiplexerInstance = new MessageMultiplexer();
            // Link IpcInstance to MessageMultiplexerInstance
            this.MessageMultiplexerInstance.SetIpcInstance(this.IpcInstance);

            // Cleared before the thread starts so that the monitor does not exit at once.
            this.bShutdown = false;
            // Generate EventHandles
            this.waitMonitorConnectionThreadEvent = new AutoResetEvent(false);
            // Auto-reset: each Set releases one waiter and then resets, so a single STARTED or
            // RUNNING signal satisfies only one wait.
            this.serviceLayerStartedEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
            this.phoneConnectedEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

            // Started last, after every field the monitor reads has been assigned; a thread
            // created this way is a foreground thread, so it keeps the process alive until it
            // ends.
            this.connectionMonitorThread = new Thread(MonitorConnection);
            this.connectionMonitorThread.Start();
        }

        /// <summary>
        /// Close active PhoneCommunicationManager connection to SL. Stop all SL connections & Release DLLs
        /// </summary>
        private void destroyConnectionController()
        {
            // Set first so the monitor thread stops looping and raises no exit events for the
            // disconnect that follows.
            this.bShutdown = true;
            if ( this.SLConnected )
            {
                // Must run before the multiplexer is disposed below, because the unregister
                // message is sent through it.
                DisconnectServiceLayer();
            }
            if (this.connectionMonitorThread != null)
            {
                // Only a thread that is running or blocked is interrupted. Interrupt wakes it from
                // a wait, such as the multiplexer's buffer handle or the 50 ms sleep, with
                // ThreadInterruptedException, and that handler signals
                // waitMonitorConnectionThreadEvent.
                if ((this.connectionMonitorThread.ThreadState == System.Threading.ThreadState.Running) ||
                    (this.connectionMonitorThread.ThreadState == System.Threading.ThreadState.WaitSleepJoin))
                {
                    this.connectionMonitorThread.Interrupt();
                    // If the thread does not confirm its end within 100 ms, it is aborted.
                    if (!this.waitMonitorConnectionThreadEvent.WaitOne(100, false))
                    {
                        this.connectionMonitorThread.Abort();
                    }
                }
            }

            // Each owned object is disposed only if it implements IDisposable, and its field is
            // then nulled. A second teardown therefore finds these fields null and, with
            // SLConnected already false, does little.
            if (this.PhonebookConsistencyCheckerInstance != null)
            {
                if (this.PhonebookConsistencyCheckerInstance is IDisposable disposable)
                {
                    disposable.Dispose();
                }

                this.PhonebookConsistencyCheckerInstance = null;
            }

            if ( this.IpcInstance != null )
            {
                this.IpcInstance.Dispose();
                this.IpcInstance = null;
            }

            if ( this.MessageMultiplexerInstance != null )
            {
                this.MessageMultiplexerInstance.Dispose();
                this.MessageMultiplexerInstance = null;
            }
            
            if(this.PhoneFeatureManagerInstance != null)
            {
                if (this.PhoneFeatureManagerInstance is IDisposable disposable)
                {
                    disposable.Dispose();
                }

                this.PhoneFeatureManagerInstance = null;
            }

            if (this.ApplicationAuthenticationInstance != null)
            {
                if (this.ApplicationAuthenticationInstance is IDisposable disposable)
                {
                    disposable.Dispose();
                }
                this.ApplicationAuthenticationInstance = null;
            }
        }

        /// <summary>
        /// Check if the service layer is running.
        /// </summary>
        /// <returns>true if the service layer process is running</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool CheckServiceLayer()
        {
            // Counts processes by name, plus those running the service under the Mono runtime.
            // Any such process counts, whatever session or user owns it.
            int serviceLayerCount = Process.GetProcessesByName("DordeRixConnectionService").Length + CountRuntimeHostedServiceLayers();
            
            return (serviceLayerCount != 0);
        }

        /// <summary>
        /// Get Phonebook Consistency Checker Instance
        /// </summary>
        /// <returns>PhonebookConsistencyCheckerInstance </returns>
        public PhonebookConsistencyChecker GetPhonebookConsistencyCheckerInstance()
        {
            // Returns null until Connect has created the checker, and again after teardown.
            if (this.PhonebookConsistencyCheckerInstance != null)
            {
                return (this.PhonebookConsistencyCheckerInstance);
            }
            return (null);
        }

        /// <summary>
        /// Get recent feature manager object
        /// </summary>
        /// <returns>PhoneFeatureManager Object, if exception occur returns a new object </returns>
        public PhoneFeatureManager GetPhoneFeatureManagerInstance()
        {
            // To avoid null instance creation
            PhoneFeatureManager manaager = null;
            try
            {
                // Returns the field as it stands, which is null after teardown.
                return this.PhoneFeatureManagerInstance;
            }
            catch (Exception)
            {
                // Ignore, return new object
                manaager = new PhoneFeatureManager();
            }
            return manaager;
        }
        #endregion

        #region Public function interface
        /// <summary>
        /// Connect
        /// </summary>
		/// <returns>true on success, false if not</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Connect()
        {
            // Connect stops at the first failing step, so the checker is created and features are
            // read only when both the service-layer step and the phone step succeed.
            if ( !ConnectToServiceLayer() )
            {
                return false;
            }

            if ( !ConnectPhone() )
            {
                return false;
            }

            // Each successful Connect replaces any earlier checker with a new one.
            this.PhonebookConsistencyCheckerInstance = new PhonebookConsistencyChecker();
            this.PhonebookConsistencyCheckerInstance.SetMessageMultiplexerInstance(MessageMultiplexerInstance);
            // Events from the checker are forwarded through OnDordeRixEvent to this controller's
            // subscribers.
            this.PhonebookConsistencyCheckerInstance.DordeRixManagerEvent += new DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler(OnDordeRixEvent);
            // Fills the controller's own feature manager in place; a false result records
            // PCMMsgPhoneFeatureError for GetLastErrorMessage.
            if (!GetPhoneFeatures(ref PhoneFeatureManagerInstance))
            {
                LastErrorMessage = "PCMMsgPhoneFeatureError";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Function for sending Auto sync setup request message to SL.
        /// </summary>
        public void SendAutoSyncSetup()
        {
            // The request carries no parameters and is sent signed. A failed send records
            // PCMMsgStartSLError instead of returning a result, so callers read the outcome
            // through GetLastErrorMessage.
            XmlDocument xmlMessageResp;

            // Create auto setup request sync message
            string setUpAutoSync = "<opera_method method=\"setupAutoSync\" type=\"request\"></opera_method>";
            xmlMessageResp = new XmlDocument();
            xmlMessageResp.LoadXml(setUpAutoSync);

            // Check if connection to PC is OK
            if (!MessageMultiplexerInstance.SendSignedMessageToPhone(xmlMessageResp))
            {
                LastErrorMessage = "PCMMsgStartSLError";
            }
        }

        /// <summary>
        /// Connected to Service Layer
        /// </summary>
		/// <returns>true if connected to Service Layer</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsConnectedToSL()
        {
            return this.SLConnected;
        }

        /// <summary>
        /// Connected to Phone
        /// </summary>
		/// <returns>true if connected to Phone</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsConnectedToPhone()
        {
            return this.PhoneConnected;
        }

        /// <summary>
        /// Disconnect from Service Layer
        /// </summary>
        public void DisconnectServiceLayer()
        {
            // Placeholders are filled in this order: user name and process id into this name, the
            // name into the channel URL, and the URL into the message.
            string sizeString = "DordeRixManager_%PROCESSID%_%USERNAME%";
            string unregisterMessage;
            string channelUrl = "ipc://%SL_RESPONSE_CHANNEL_NAME%/DordeRixManager.ipc";

            // registration message
            unregisterMessage =
                "<opera_method method=\"registerApplication\" type=\"request\">                                      <parameter type=\"xml\" name=\"AppReg\" direction=\"IN\">                                      <![CDATA[<application register=\"unreg\" name=\"application\" channelurl=\"%CHANNELURL%\" />]]>                                      </parameter>                                      </opera_method>";

            // replace originator name in channel URL
            sizeString = sizeString.Replace("%USERNAME%", Environment.UserName);
            sizeString = sizeString.Replace("%PROCESSID%", Process.GetCurrentProcess().Id.ToString());
            channelUrl = channelUrl.Replace("%SL_RESPONSE_CHANNEL_NAME%", sizeString);

            // replace channel URL in registration message
            unregisterMessage = unregisterMessage.Replace("%CHANNELURL%", channelUrl);

            XmlDocument xmlMessageResp = new XmlDocument();
            xmlMessageResp.LoadXml(unregisterMessage);

            // Sent unsigned, unlike SendAutoSyncSetup; the send result is not checked, and
            // SLConnected is cleared either way.
            this.MessageMultiplexerInstance.SendMessageToPhone(xmlMessageResp);

            this.SLConnected = false;
        }

        public void DisconnectPhone()
        {    
            // Only the request channel is stopped here; the IPC object itself remains until
            // teardown.
            IpcInstance.StopRequestChannel();
            PhoneConnected = false;
        }

        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes")]
        public PmAppIpc GetIpcInstance()
        {
            return IpcInstance;
        }

        [SuppressMessage("Microsoft.Design", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        void MonitorConnection()
        {
            // Runs on connectionMonitorThread. It blocks until the multiplexer signals queued
            // requests, then drains the whole queue before waiting again. Each request's SrvState
            // parameter either signals serviceLayerStartedEvent or phoneConnectedEvent, or raises
            // an exit event.
            XmlNodeList elemParameters = null;
            String cmdParam = null;
            string Method = null;
            string originalMessage = null;
            String xmlBuf = null;

            XmlNodeList xmlNodeList = null;
            try
            {
                LoggingHandler.Log("ConnectionController::MonitorConnection started!", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);

                // Create XML document
                XmlDocument xmlMessageResp = new XmlDocument();

                // wait until IPC has been initialized
                while (  ((IpcInstance == null) || (!IpcInstance.IsConnected) ) 
                    && (!bShutdown) )
                {
                    // Polls every 50 ms until the IPC object exists and reports connected, or
                    // until teardown begins.
                    System.Threading.Thread.Sleep(50);
                }
                // Ends once the IPC link drops or shutdown is set; the condition is checked only
                // after a whole batch has been drained.
                while (IpcInstance.IsConnected && !bShutdown)
                {
                    // Both handles are static on MessageMultiplexer and are shared by every
                    // instance. Without a signal this call blocks indefinitely, and teardown
                    // leaves it through Interrupt.
                    MessageMultiplexer.connectionControllerRequestMessageBufferIsLoaded.WaitOne(); // Block if there is no Message...
                    MessageMultiplexer.connectionControllerRequestMessageBufferInProgress.Set();
                    while (MessageMultiplexerInstance.GetLengthOfConnectionController() > 0)
                    {
                        xmlBuf = MessageMultiplexerInstance.GetConnectionControllerRequest();

                        // Empty requests are skipped without a log entry.
                        if (xmlBuf != "")
                        {
                            xmlMessageResp.LoadXml(xmlBuf);
                            xmlNodeList = xmlMessageResp.GetElementsByTagName("opera_method");
                            // Only the method attribute of the first opera_method element is read;
                            // a message without it throws and ends the monitor through the general
                            // catch below.
                            Method = xmlNodeList[0].Attributes.GetNamedItem("method").InnerText;

                            if (Method == "changeSrvLayerState")
                            {
                                originalMessage = xmlBuf;
                                elemParameters = xmlMessageResp.GetElementsByTagName("parameter");
                                LoggingHandler.Log("ConnectionController::MonitorConnection: Request for changeSrvLayerState from SL arrived. Parsing...", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);

                                // Every parameter is examined, but only those named SrvState are
                                // acted on; others are logged as unknown. Several SrvState
                                // parameters in one message are handled in turn.
                                for (int i = 0; i < elemParameters.Count; i++)
                                {
                                    string cmd = elemParameters[i].Attributes.GetNamedItem("name").InnerText;
                                    if (cmd == "SrvState")
                                    {
                                        cmdParam = elemParameters[i].InnerText.Trim();
                                        // NOT_ACTIVE, STARTING_ERROR and any unlisted value raise
                                        // the exit event at once. CONNECTING and RECONNECTING
                                        // raise it only if the phone was already connected,
                                        // STARTED and RUNNING signal handles, and ERROR is
                                        // ignored. For example, " RUNNING " is trimmed to RUNNING
                                        // and sets phoneConnectedEvent.
                                        if (cmdParam == "NOT_ACTIVE")
                                        {
                                            LoggingHandler.Log("ConnectionController::MonitorConnection: Connection Error Message received from SL. Application exits.", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
                                            if (!bShutdown)
                                            {
                                                // The error id is stored before the event is raised,
                                                // so handlers can read it through
                                                // GetLastErrorMessage.
                                                LastErrorMessage = "PCMMsgConnLostApplExit";
                                                var arg = new DordeRixManagerEventArg(
                                                    OSM_EVENTSOURCE.CONNECTIONCONTROLLER_INST,
                                                    OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                                                this.raise_DordeRixManagerEvent(this, ref arg);
                                            }
                                        }
                                        else if (cmdParam == "CONNECTING")
                                        {
                                            LoggingHandler.Log("ConnectionController::MonitorConnection: Connecting Message received from SL.", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
                                            // Before the phone is connected, this state is only
                                            // logged.
                                            if (this.PhoneConnected && !bShutdown)
                                            {
                                                LastErrorMessage = "PCMMsgConnLostApplExit";
                                                var arg = new DordeRixManagerEventArg(
                                                    OSM_EVENTSOURCE.CONNECTIONCONTROLLER_INST,
                                                    OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                                                this.raise_DordeRixManagerEvent(this, ref arg);
                                            }
                                        }
                                        else if (cmdParam == "RECONNECTING")
                                        {
                                            LoggingHandler.Log("ConnectionController::MonitorConnection: Connecting Message received from SL.", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
                                            if (this.PhoneConnected && !bShutdown)
                                            {
                                                LastErrorMessage = "PCMMsgConnLostApplExit";
                                                var arg = new DordeRixManagerEventArg(
                                                    OSM_EVENTSOURCE.CONNECTIONCONTROLLER_INST,
                                                    OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                                                this.raise_DordeRixManagerEvent(this, ref arg);
                                            }
                                        }
                                        else if (cmdParam == "RUNNING")
                                        {
                                            LoggingHandler.Log("ConnectionController::MonitorConnection: Running Message received from SL.", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
                                            this.phoneConnectedEvent.Set();
                                        }
                                        else if (cmdParam == "EXIT")
                                        {
                                            LoggingHandler.Log("ConnectionController::MonitorConnection: Connection Error Message received from SL. Application exits.", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
                                            // Cleared before the event is raised, so a teardown
                                            // that follows skips the unregister message.
                                            this.SLConnected = false;
                                            if (!bShutdown)
                                            {
                                                LastErrorMessage = "PCMMsgSLExitApplExit";
                                                var arg = new DordeRixManagerEventArg(
                                                    OSM_EVENTSOURCE.CONNECTIONCONTROLLER_INST,
                                                    OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                                                this.raise_DordeRixManagerEvent(this, ref arg);
                                            }
                                        }
                                        else if (cmdParam == "STARTED")
                                        {
                                            LoggingHandler.Log("ConnectionController::MonitorConnection: SL started Message received from SL.", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
                                            this.serviceLayerStartedEvent.Set();
                                        }
                                        else if (cmdParam == "STARTING_ERROR")
                                        {
                                            LoggingHandler.Log("ConnectionController::MonitorConnection: Starting Error Message received from SL. Application exits.", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
                                            if (!bShutdown)
                                            {
                                                LastErrorMessage = "PCMMsgConnLostApplExit";
                                                var arg = new DordeRixManagerEventArg(
                                                    OSM_EVENTSOURCE.CONNECTIONCONTROLLER_INST,
                                                    OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                                                this.raise_DordeRixManagerEvent(this, ref arg);
                                            }
                                            
                                        }
                                        else if (cmdParam == "ERROR")
                                        {
                                            // ignore
                                            
                                        }else
                                        {
                                            LoggingHandler.Log("ConnectionController::MonitorConnection: Connection Error Message received from SL. Application exits.", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
                                            if (!bShutdown)
                                            {
                                                LastErrorMessage = "PCMMsgConnLostApplExit";
                                                var arg = new DordeRixManagerEventArg(
                                                    OSM_EVENTSOURCE.CONNECTIONCONTROLLER_INST,
                                                    OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES);
                                                this.raise_DordeRixManagerEvent(this, ref arg);
                                            }
                                        }							
                                    }
                                    else
                                    {
                                        LoggingHandler.Log("ConnectionController::MonitorConnection: Unknown parameter found.", LOGCATEGORY.PCM, 0, LOGSEVERITY.WARNING);
                                    }
                                }
                                // Skips the unknown-type warning below; the drain loop goes on
                                // with the next queued request.
                                continue;
                            }
                            LoggingHandler.Log("ConnectionController::MonitorConnection: Unknown XML Request message type! Message dropped...", LOGCATEGORY.PCM, 0, LOGSEVERITY.WARNING);
                        }
                    }
                }
                // Reached when the loop check finds the IPC link down or shutdown set.
                LoggingHandler.Log("ConnectionController::MonitorConnection stopped!", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
                waitMonitorConnectionThreadEvent.Set();
            }
            catch (ThreadInterruptedException)
            {
                // Interrupted during teardown: each handle not yet reached is signaled, releasing
                // any thread waiting on it instead of leaving it blocked on a monitor that has
                // ended.
                if (!SLConnected)
                {
                    serviceLayerStartedEvent.Set();
                }
                if (!PhoneConnected)
                {
                    phoneConnectedEvent.Set();
                }
                waitMonitorConnectionThreadEvent.Set();
            }
            catch (Exception e)
            {
                // Any other failure, such as malformed XML, ends the monitor for good; the same
                // handles are released as for an interrupt, and waitMonitorConnectionThreadEvent
                // is set.
                LoggingHandler.Log("ConnectionController::MonitorConnection exception!", LOGCATEGORY.PCM, 0, LOGSEVERITY.ERROR);
                LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.LOG_ONLY);
                if (!SLConnected)
                {
                    serviceLayerStartedEvent.Set();
                }
                if (!PhoneConnected)
                {
                    phoneConnectedEvent.Set();
                }
                waitMonitorConnectionThreadEvent.Set();
            }
        }

        /// <summary>
        /// Returns the last error message id. If a Connection Controller internal error occured, it has the precedence over the MessageMultiplexer error.
        /// </summary>
        /// <returns>Error message id as string</returns>
        public string GetLastErrorMessage()
        {
            // A controller error takes precedence; only when none is recorded does this fall
            // through to the multiplexer's error.
            if (LastErrorMessage != string.Empty)
            {
                return LastErrorMessage;
            }
            else
            {
                return MessageMultiplexerInstance.GetLastErrorMessage();
            }
        }

        protected void raise_DordeRixManagerEvent(Object sender, ref DordeRixManagerEventArg e)
        {
            // Copied to a local so that a handler removed on another thread between the check and
            // the call cannot leave a null delegate.
            var handler = this.DordeRixManagerEvent;
            if (handler != null)
            {
                handler(sender, ref e);
            }
        }

        private void OnDordeRixEvent(object sender, ref DordeRixManagerEventArg e)
        {
            // Relays checker events to this controller's subscribers with the checker as sender;
            // the args pass by ref, so a handler's change reaches the original caller.
            this.DordeRixManagerEvent?.Invoke(sender, ref e);
        }

        /// <summary>
        /// Gets the phone features of the connected phone through OCMS datamodel features.
        /// </summary>
        /// <param name="featureManager">PhoneFeatureManager object to get the phone features</param>
        /// <returns>True = Successful, false if not</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetPhoneFeatures(ref PhoneFeatureManager featureManager)
        {
            const bool TRUE = true;

            LoggingHandler.Log("ConnectionController::GetPhoneFeatures", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
            // Get software type           
            string phoneSwType = RequestOcms("software-type", "PCMMsgGetDataError");
            // A null or empty reply keeps the value the feature manager already had; the same
            // holds for the three reads below.
            if (phoneSwType != null && phoneSwType.Length > 0)
            {
                featureManager.phoneSwType = phoneSwType;
            }
            
            // Get software version
            string phoneSwVersion = RequestOcms("software-version", "PCMMsgGetDataError");
            if (phoneSwVersion != null && phoneSwVersion.Length > 0)
            {
                featureManager.phoneSwVersion = phoneSwVersion;
            }

            // Get hardware type
            string phoneHwType = RequestOcms("device-type", "PCMMsgGetDataError");
            if (phoneHwType != null && phoneHwType.Length > 0)
            {
                featureManager.phoneHwType = phoneHwType;
            }

            // Get DN

            string phoneNumber = RequestOcms("currentPhoneNumber", "PCMMsgGetDataError");
            if (phoneNumber != null && phoneNumber.Length > 0)
            {
                featureManager.DN = phoneNumber;
            }

            // This flag and the next are set independently from substrings of the type, so a type
            // text holding both SIP and TDM enables both.
            if (featureManager.phoneSwType.Contains("SIP") == TRUE)
            {
                featureManager.isFPKEnabled = true;
            }
            else
            {
                featureManager.isFPKEnabled = false;
            }

            if (featureManager.phoneSwType.Contains("TDM") == TRUE)
            {
                featureManager.isCanonicumEnabled = true;
            }
            else
            {
                featureManager.isCanonicumEnabled = false;
            }
            // The chain takes the first matching type in the order SIP, HFA, TDM, and a type
            // matching none leaves isUserDataManagementS1Enabled unchanged. All tests are
            // substring matches on the version text.
            if ( featureManager.phoneSwType.Contains("SIP") == TRUE )
            {
                featureManager.isUserDataManagementS1Enabled = false;
                if ( featureManager.phoneSwVersion.Contains("V0") != TRUE )
                {
                    if ( featureManager.phoneSwVersion.Contains("V1") != TRUE )
                    {
                        if ( featureManager.IsSWVersionHigherOrEqual(featureManager.phoneSwVersion, 2, 0, 0, 0) == TRUE )
                        {
                            featureManager.isUserDataManagementS1Enabled = true;
                        }
                    }
                }
            }
            else if (featureManager.phoneSwType.Contains("HFA") == TRUE )
            {
                featureManager.isUserDataManagementS1Enabled = false;
                if ( featureManager.phoneSwVersion.Contains("V0") != TRUE )
                {
                    // HFA: a V1 version must also contain neither R0 nor R1 and then needs at
                    // least 1.2.0.212. For example, a version with V1 and R3 reaches the check,
                    // while one with V1 and R1 stays false.
                    if ( featureManager.phoneSwVersion.Contains("V1") == TRUE )
                    {
                        if ( (featureManager.phoneSwVersion.Contains("R0") != TRUE) &&
                             (featureManager.phoneSwVersion.Contains("R1") != TRUE) )
                        {
                            if ( featureManager.IsSWVersionHigherOrEqual(featureManager.phoneSwVersion, 1, 2, 0, 212) == TRUE )
                            {
                                featureManager.isUserDataManagementS1Enabled = true;
                            }
                        }
                    }
                    else
                    {
                        if ( featureManager.IsSWVersionHigherOrEqual(featureManager.phoneSwVersion, 1, 2, 0, 212) == TRUE )
                        {
                            featureManager.isUserDataManagementS1Enabled = true;
                        }
                    }
                }
            }
            else if ( featureManager.phoneSwType.Contains("TDM") == TRUE )
            {
                featureManager.isUserDataManagementS1Enabled = false;
                if ( featureManager.phoneSwVersion.Contains("V0") != TRUE )
                {
                    // TDM follows the HFA rules, except that R2 is excluded as well and the
                    // minimum is 1.3.7.0.
                    if ( featureManager.phoneSwVersion.Contains("V1") == TRUE )
                    {
                        if ( (featureManager.phoneSwVersion.Contains("R0") != TRUE) &&
                             (featureManager.phoneSwVersion.Contains("R1") != TRUE) &&
                             (featureManager.phoneSwVersion.Contains("R2") != TRUE) )
                        {
                            if ( featureManager.IsSWVersionHigherOrEqual(featureManager.phoneSwVersion, 1, 3, 7, 0) == TRUE )
                            {
                                featureManager.isUserDataManagementS1Enabled = true;
                            }
                        }
                    }
                    else
                    {
                        if ( featureManager.IsSWVersionHigherOrEqual(featureManager.phoneSwVersion, 1, 3, 7, 0) == TRUE )
                        {
                            featureManager.isUserDataManagementS1Enabled = true;
                        }
                    }
                }
            }
            // feature isMobilityNewFileHandlingEnsabled initialization - SWE A102
            if ( featureManager.phoneSwType.Contains("SIP") == TRUE )
            {
                featureManager.isMobilityNewFileHandlingEnsabled = false;
                if ( featureManager.phoneSwVersion.Contains("V0") != TRUE )
                {
                    if ( featureManager.phoneSwVersion.Contains("V1") != TRUE )
                    {
                        if ( featureManager.IsSWVersionHigherOrEqual(featureManager.phoneSwVersion, 2, 0, 17, 0) == TRUE )
                        {
                            featureManager.isMobilityNewFileHandlingEnsabled = true;
                        }
                    }
                }
            }
            else if ( featureManager.phoneSwType.Contains("HFA") == TRUE )
            {
                featureManager.isMobilityNewFileHandlingEnsabled = false;
                if ( featureManager.phoneSwVersion.Contains("V0") != TRUE )
                {
                    if ( featureManager.phoneSwVersion.Contains("V1") == TRUE )
                    {
                        if ( (featureManager.phoneSwVersion.Contains("R0") != TRUE) &&
                             (featureManager.phoneSwVersion.Contains("R1") != TRUE) &&
                             (featureManager.phoneSwVersion.Contains("R2") != TRUE) )
                        {
                            if ( featureManager.IsSWVersionHigherOrEqual(featureManager.phoneSwVersion, 1, 3, 3, 0) == TRUE )
                            {
                                featureManager.isMobilityNewFileHandlingEnsabled = true;
                            }
                        }
                    }
                    else
                    {
                        if ( featureManager.IsSWVersionHigherOrEqual(featureManager.phoneSwVersion, 1, 3, 3, 0) == TRUE )
                        {
                            featureManager.isMobilityNewFileHandlingEnsabled = true;
                        }
                    }
                }
            }
            else if ( featureManager.phoneSwType.Contains("TDM") == TRUE )
            {
                featureManager.isMobilityNewFileHandlingEnsabled = false;
            }

            // Reaching the end returns true; none of the checks above returns false.
            return true;
        }
        #endregion
    }
}
