/*
 * Runs the service layer as a console program and wires its handlers together. Every handler's
 * PhoneServiceEvent goes into OnPhoneServiceEvent, which takes the sync lock and branches on the
 * event source, so events from the TCP reader thread, HTTP transfers, the IPC broker and the
 * connect timer are handled one at a time. Application requests are routed by the interface the
 * service registry names for their method, either to an internal handler or to the phone. The
 * unique_req_id of each phone request is kept in phoneRequests, so the reply goes back to the
 * application or handler that asked. A one-shot timer drives connecting: ConnectPhone opens the
 * channel and starts the registry handshake, and DropPhone clears the per-connection state and
 * schedules the next attempt.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Threading;
using System.Xml;
using Logging;
using OsmRegistry;
using RemoteMessageBroker;

namespace DordeRixConnectionService
{
    /// <summary>
    /// Start of the service layer: run as a console program until Ctrl+C, a session end
    /// (SystemWatcher) or an application's changeSrvLayerState EXIT.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            ConnectionService service = new ConnectionService();
            // Ctrl+C is turned into an orderly Stop. Setting Cancel keeps the process alive, so
            // Stop can tell the applications EXIT; WaitForExit then returns and Main ends with 0.
            Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                service.Stop();
            };
            // Start fails when the client IPC channel cannot be registered or the request channel
            // cannot be created; the process then ends with exit code 1.
            if (!service.Start())
            {
                Console.Error.WriteLine("DordeRixConnectionService: the service layer could not start (see the log " + LoggingHandler.LogFilePath + ")");
                return 1;
            }
            Console.WriteLine("DordeRixConnectionService running: " + service.ChannelUrl + ", phone " + service.PhoneEndPoint + " (Ctrl+C ends)");
            // Blocks the main thread until Stop sets the exited event, whichever thread calls
            // Stop.
            service.WaitForExit();
            return 0;
        }
    }

    /// <summary>
    /// Joins the parts of the service layer. Requests of the applications arrive over Remoting IPC
    /// (MessageBrokerManager) and go to the internal handlers (file handler, connection handler,
    /// service registry) or, with an opera_message header, to the phone (MessageDispatcher); the
    /// phone's replies go back to the application that asked, or to the handler that asked
    /// (FileHandler, PhoneFeatureHandler). All events are handled one at a time.
    /// </summary>
    public class ConnectionService
    {
        /// <summary>
        /// With the user name appended, this names the IPC port, so each user gets a separate
        /// request channel; see ChannelUrl.
        /// </summary>
        private const string RequestChannelName = "DordeRixServiceLayer_";
        private const string RequestObjectUri = "DordeRixServiceLayer.ipc";
        /// <summary>
        /// Delay of the next connect attempt after a failed connect or after a registry Disable. A
        /// lost stream retries after 1000 ms, and a requested restart retries at once.
        /// </summary>
        private const int RetryMilliseconds = 5000;

        /// <summary>
        /// Records who sent a phone request, so PhoneResponse knows where to deliver the reply.
        /// </summary>
        private enum Requester { Application, FileHandler, FeatureHandler }

        private PhoneFeatureHandler featureHandler;
        private CommsChannelHandler commsHandler;
        private MessageDispatcher dispatcher;
        private ServiceRegistry serviceRegistry;
        private FileHandler fileHandler;
        private MessageBrokerManager brokerManager;
        private SystemWatcher systemWatcher;
        private ConnectionHandler connectionHandler;
        private readonly MsgHeaderConv headerConv = new MsgHeaderConv();

        /// <summary>
        /// Taken by every entry point (Start, Stop, the timer callback and each event), so the
        /// state below is touched by one thread at a time. C# locks are reentrant, so events raised
        /// while the lock is held are handled inline on the same thread.
        /// </summary>
        private readonly object sync = new object();
        // unique_req_id of each request out at the phone -> who asked
        private readonly Dictionary<int, Requester> phoneRequests = new Dictionary<int, Requester>();
        // application id an application sends -> id it is registered under
        private readonly Dictionary<int, int> applications = new Dictionary<int, int>();
        /// <summary>
        /// Set by Stop; it releases WaitForExit.
        /// </summary>
        private readonly ManualResetEvent exited = new ManualResetEvent(false);
        /// <summary>
        /// One-shot timer: every schedule passes Timeout.Infinite as the period, so a further
        /// attempt happens only when Change is called again.
        /// </summary>
        private Timer connectTimer;
        private string phoneHost;
        private int phonePort;
        private int phoneHttpPort;
        /// <summary>
        /// True from a successful TCP connect until DropPhone. It stops sends while disconnected
        /// and makes late init events and repeated loss events be ignored.
        /// </summary>
        private bool phoneConnected;
        /// <summary>
        /// Whether SRVREG_INIT_DONE was already handled for the present connection, so the CSTA
        /// registration and the version read happen once per connection.
        /// </summary>
        private bool registryRead;
        /// <summary>
        /// Sticky: once the service was RUNNING, later connect states use RECONNECTING and
        /// NOT_ACTIVE instead of CONNECTING and STARTING_ERROR.
        /// </summary>
        private bool wasRunning;
        /// <summary>
        /// Lets Stop tear down only once and keeps DropPhone and ConnectPhone from scheduling
        /// further attempts.
        /// </summary>
        private bool stopping;

        public string ChannelUrl
        {
            get { return "ipc://" + RequestChannelName + Environment.UserName + "/" + RequestObjectUri; }
        }

        public string PhoneEndPoint
        {
            get { return phoneHost + ":" + phonePort + " (HTTP " + phoneHttpPort + ")"; }
        }

        /// <summary>
        /// Creates the parts, opens the request channel and starts connecting to the phone.
        /// </summary>
        public bool Start()
        {
            // Held through the whole start, so neither a phone event nor the first timer call can
            // reach half-created handlers.
            lock (sync)
            {
                // First: ServiceRegistry's constructor reads the feature handler's static flags.
                featureHandler = new PhoneFeatureHandler();
                // The dispatcher, the registry and the file handler are handed these same
                // instances, so messages and transfers share the one CommsChannelHandler.
                commsHandler = new CommsChannelHandler();
                dispatcher = new MessageDispatcher(commsHandler);
                serviceRegistry = new ServiceRegistry(ref dispatcher);
                fileHandler = new FileHandler(ref commsHandler);
                brokerManager = new MessageBrokerManager();
                systemWatcher = new SystemWatcher();
                connectionHandler = new ConnectionHandler();

                // Every handler reports into the same method, where the event source decides how
                // each event is handled.
                featureHandler.PhoneServiceEvent += OnPhoneServiceEvent;
                commsHandler.PhoneServiceEvent += OnPhoneServiceEvent;
                dispatcher.PhoneServiceEvent += OnPhoneServiceEvent;
                serviceRegistry.PhoneServiceEvent += OnPhoneServiceEvent;
                fileHandler.PhoneServiceEvent += OnPhoneServiceEvent;
                brokerManager.PhoneServiceEvent += OnPhoneServiceEvent;
                systemWatcher.PhoneServiceEvent += OnPhoneServiceEvent;
                connectionHandler.PhoneServiceEvent += OnPhoneServiceEvent;
                connectionHandler.TrayApplicationEvent += delegate (object sender, TrayAppliactionEventArg e)
                {
                    LoggingHandler.Log("Automatic synchronisation set up (connection ready: " + e.connectionIsReady + ", " + e.connectionErrState + ")", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.Information);
                };

                // The endpoint comes from the OSM_COMMUNICATION registry section, with these
                // defaults when a value is missing or cannot be read.
                phoneHost = Convert.ToString(Setting("PhoneAddress", "127.0.0.1"));
                phonePort = Convert.ToInt32(Setting("PhonePort", 65532));
                phoneHttpPort = Convert.ToInt32(Setting("PhoneHttpPort", 65533));

                try
                {
                    // Messages to the applications leave through a client channel (named, as Mono
                    // gives client and server channel the same default name).
                    ChannelServices.RegisterChannel(new IpcClientChannel("DordeRixServiceLayerClient", new BinaryClientFormatterSinkProvider()), false);
                }
                catch (Exception e)
                {
                    LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.LOG_ONLY);
                    return false;
                }
                // A result of 0 means the request channel was not created, so applications could
                // not reach the service.
                if (brokerManager.CreateRequestChannel(RequestChannelName + Environment.UserName, RequestObjectUri) == 0)
                {
                    return false;
                }
                // Due time 0 runs the first ConnectPhone at once on a pool thread. It waits for
                // the sync lock, so it proceeds only after Start has returned.
                connectTimer = new Timer(delegate { ConnectPhone(); }, null, 0, Timeout.Infinite);
                LoggingHandler.Log("Service layer started on " + ChannelUrl, LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.Information);
                return true;
            }
        }

        public void WaitForExit()
        {
            exited.WaitOne();
        }

        /// <summary>
        /// Tells the applications EXIT and ends the service.
        /// </summary>
        public void Stop()
        {
            // Ctrl+C, a session end and an application's EXIT can all call Stop; the stopping flag
            // lets only the first call tear down.
            lock (sync)
            {
                if (stopping)
                {
                    return;
                }
                stopping = true;
                try
                {
                    // Runs first, while the broker still works. The state change raises
                    // CONNECTION_APP_EVENT, which is handled inline under the reentrant lock and
                    // sends EXIT to every registered application.
                    connectionHandler.SetState(ConnectionHandler.EXIT);
                    // Disposing the timer before the channel is closed keeps a pending retry from
                    // connecting again.
                    connectTimer?.Dispose();
                    serviceRegistry.Exit();
                    fileHandler.Exit();
                    featureHandler.Dispose();
                    commsHandler.Close();
                    brokerManager.StopRequestChannel();
                    brokerManager.Dispose();
                }
                catch (Exception e)
                {
                    // A failing part is logged and the rest of the teardown is skipped. The exited
                    // event is still set below, so the process ends either way.
                    LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.LOG_ONLY);
                }
            }
            exited.Set();
        }

        private static object Setting(string name, object defaultValue)
        {
            try
            {
                // A null from the registry, as for a missing value, falls back to the default just
                // as an exception does.
                return Registry.getValue(name, RegistrySection.OSM_COMMUNICATION) ?? defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Connects to the phone. The handshake is the service registry's discovery request; its
        /// svcDetailsList reply (SRVREG_INIT_DONE) makes the connection ready.
        /// </summary>
        private void ConnectPhone()
        {
            lock (sync)
            {
                // After a stop, or while a connection exists, a late timer call does nothing.
                if (stopping || phoneConnected)
                {
                    return;
                }
                // Announces the attempt before connecting: RECONNECTING if the service was once
                // RUNNING, CONNECTING otherwise.
                connectionHandler.SetState(wasRunning ? ConnectionHandler.RECONNECTING : ConnectionHandler.CONNECTING);
                if (commsHandler.Connect(phoneHost, phonePort, phoneHttpPort))
                {
                    // registryRead is reset, so the coming SRVREG_INIT_DONE starts this
                    // connection's CSTA registration and version read. The state stays CONNECTING
                    // or RECONNECTING until FEATUREH_INIT_DONE sets RUNNING.
                    phoneConnected = true;
                    registryRead = false;
                    serviceRegistry.UpdateEntries();
                }
                else
                {
                    // No TCP connection: the applications learn the phone is not reachable, and
                    // the next attempt follows after RetryMilliseconds.
                    connectionHandler.SetState(wasRunning ? ConnectionHandler.NOT_ACTIVE : ConnectionHandler.STARTING_ERROR);
                    connectTimer.Change(RetryMilliseconds, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Drops the phone connection and what hangs on it, and connects again after the given delay.
        /// </summary>
        private void DropPhone(string sState, int iRetryMilliseconds)
        {
            // Checked before the state changes below, so a drop from RUNNING is remembered for the
            // next attempt.
            wasRunning |= connectionHandler.State == ConnectionHandler.RUNNING;
            phoneConnected = false;
            // Closing clears the TCP channel's stream first, so the reader thread of this
            // connection ends without raising a second loss event.
            commsHandler.Close();
            serviceRegistry.Exit();
            serviceRegistry.ClearAllData();
            featureHandler.ResetPhoneVersionData();
            fileHandler.ResetRequests();
            // Requests still out at the phone are forgotten; a reply that arrives later finds no
            // entry and PhoneResponse drops it.
            phoneRequests.Clear();
            brokerManager.EmptyBufferForNoConnection();
            // The new state is announced only after the per-connection data is cleared, so an
            // application reacting to it sees no old data.
            connectionHandler.SetState(sState);
            if (!stopping)
            {
                // Delay 0 connects again at once (a restart or an application's RECONNECTING). The
                // delay is 1000 ms after a lost stream and RetryMilliseconds after a registry
                // Disable.
                connectTimer.Change(iRetryMilliseconds, Timeout.Infinite);
            }
        }

        private void OnPhoneServiceEvent(object sender, PhoneServiceEventArg e)
        {
            // Events come from the TCP reader thread, HTTP transfer callbacks, the IPC broker and
            // pool threads; this lock handles them one after another.
            lock (sync)
            {
                // Any exception is logged here, so a bad message or request does not end the
                // thread that raised the event, such as the TCP reader.
                try
                {
                    switch (e.EventSource)
                    {
                        case EVENTSOURCE.IPC:
                            ApplicationRequest();
                            break;
                        case EVENTSOURCE.COMM:
                        case EVENTSOURCE.HTTP:
                            CommsEvent(e);
                            break;
                        case EVENTSOURCE.MSGDISP:
                            DispatcherEvent(e);
                            break;
                        case EVENTSOURCE.SERVICEREG:
                            RegistryEvent(e);
                            break;
                        case EVENTSOURCE.FEATUREHANDLER:
                            if (e.EventReason == EVENTREASON.FEATUREH_PHONE_EVENT)
                            {
                                // A request built by the feature handler is sent under a new
                                // unique_req_id. Its reply then comes back through phoneRequests
                                // to featureHandler.ResponsePhone.
                                SendToPhone(e.EventData, Requester.FeatureHandler, serviceRegistry.GetNextUniqueReqId());
                            }
                            else if (e.EventReason == EVENTREASON.FEATUREH_INIT_DONE && phoneConnected)
                            {
                                // The phone version is known, so the version-dependent registry
                                // setup runs and the service turns RUNNING. A FEATUREH_INIT_DONE
                                // that arrives after the phone was dropped is ignored by the
                                // condition above.
                                serviceRegistry.InitServiceRegistryVersionDepending();
                                connectionHandler.SetState(ConnectionHandler.RUNNING);
                            }
                            break;
                        case EVENTSOURCE.FILEHANDLER:
                            FileHandlerEvent(e);
                            break;
                        case EVENTSOURCE.CONN:
                            ConnectionEvent(e);
                            break;
                        case EVENTSOURCE.SYSTEMWATCHER:
                            if (e.EventReason == EVENTREASON.SW_SHUTDOWN)
                            {
                                // Stop is queued instead of called here, so it runs only after
                                // this event's handling returns and releases the lock.
                                ThreadPool.QueueUserWorkItem(delegate { Stop(); });
                            }
                            break;
                    }
                }
                catch (Exception x_Exception)
                {
                    LoggingHandler.ExceptionLog(x_Exception, EXCEPTIONPOLICY.LOG_ONLY);
                }
            }
        }

        #region Applications

        /// <summary>
        /// One request of an application; a signed one is taken only with a valid signature.
        /// </summary>
        private void ApplicationRequest()
        {
            SRequest request = brokerManager.GetRequest();
            string sXml = request.Data;
            // A signed request is taken by its signed content only. setupAutoSync is honoured only
            // in this signed form, and a request whose signature fails is dropped below with sXml
            // null.
            if (request.SignedData != null)
            {
                sXml = SignedContent(request.SignedData);
                if (sXml != null && MethodOf(sXml) == "setupAutoSync")
                {
                    connectionHandler.AutoSyncSetup();
                    return;
                }
            }
            string sMethod = sXml == null ? null : MethodOf(sXml);
            if (sMethod == null)
            {
                LoggingHandler.Log("Application request dropped (no opera_method)", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.WARNING);
                return;
            }
            // A request id is taken for every request, registerApplication included, before
            // routing.
            int iRequId = serviceRegistry.GetNextUniqueReqId();
            if (sMethod == "registerApplication")
            {
                RegisterApplication(request.AppId, sXml, iRequId);
                return;
            }
            int iApplId;
            // An application id that registerApplication did not map is used as it was sent.
            if (!applications.TryGetValue(request.AppId, out iApplId))
            {
                iApplId = request.AppId;
            }
            // Ties the request id to the application, so ReplyToApplication can send the answer
            // there, whichever handler produces it.
            brokerManager.RegisterRequest(iApplId, iRequId);
            // The registry names the method's interface. Internal interfaces are matched by their
            // index-1 name, and everything else goes to the phone.
            string sIfc = serviceRegistry.GetInvokedIfc(sMethod);
            if (sIfc == InterfaceName.sInternalFileHandler[1])
            {
                fileHandler.RequestAppl(sXml, iRequId);
            }
            else if (sIfc == InterfaceName.sInternalConnectionHandler[1])
            {
                connectionHandler.RequestAppl(sXml, iRequId);
            }
            else if (sIfc == InterfaceName.sInternalServReg[1])
            {
                serviceRegistry.RequestApplMsg(sXml, iApplId, iRequId);
            }
            else if (!SendToPhone(sXml, Requester.Application, iRequId))
            {
                // NO_ENTRY means the registry knows no interface for the method. Otherwise the
                // interface is known, but the phone or its service is not connected.
                ReplyToApplication(iRequId, ErrorMessage(sIfc == "NO_ENTRY"
                    ? "Unknown interface for method " + sMethod
                    : "Interface " + sIfc + " of the phone is not available"));
            }
        }

        /// <summary>
        /// registerApplication: an application registers (or with register="unreg" leaves) with
        /// the name and channel URL of its AppReg parameter. A registered application is told
        /// STARTED and then the present state.
        /// </summary>
        private void RegisterApplication(int iSentApplId, string sXml, int iRequId)
        {
            XmlDocument appReg = new XmlDocument();
            appReg.XmlResolver = null;
            // AppReg holds one XML element with name, channelurl and register attributes. Without
            // that parameter LoadXml gets an empty string and throws; OnPhoneServiceEvent logs
            // this and no acknowledgement is sent.
            appReg.LoadXml(ParameterText(sXml, "AppReg").Trim());
            XmlElement application = appReg.DocumentElement;
            string sAck = "<opera_method method=\"registerApplication\" type=\"response\"><parameter type=\"string\" name=\"Acknowledge\" direction=\"OUT\"><![CDATA[SUCCESS]]></parameter></opera_method>";
            int iApplId;
            if (application.GetAttribute("register") == "unreg")
            {
                // The request is registered for the application only to carry the acknowledgement,
                // which must leave before the application is unregistered. An unknown id gets no
                // reply.
                if (applications.TryGetValue(iSentApplId, out iApplId))
                {
                    brokerManager.RegisterRequest(iApplId, iRequId);
                    ReplyToApplication(iRequId, sAck);
                    brokerManager.RemoveRegisterRequest(iApplId);
                    brokerManager.UnRegisterApplication(iApplId);
                    applications.Remove(iSentApplId);
                }
                return;
            }
            iApplId = brokerManager.RegisterApplication(application.GetAttribute("name"), application.GetAttribute("channelurl"));
            // A second registration under the same sent id replaces the earlier mapping.
            applications[iSentApplId] = iApplId;
            brokerManager.RegisterRequest(iApplId, iRequId);
            ReplyToApplication(iRequId, sAck);
            // STARTED is always sent first. When the present state differs, for example RUNNING,
            // it follows as a second request.
            brokerManager.SendRequest(iApplId, connectionHandler.GetXmlStateRequest(ConnectionHandler.STARTED));
            if (connectionHandler.State != ConnectionHandler.STARTED)
            {
                brokerManager.SendRequest(iApplId, connectionHandler.GetXmlStateRequest(connectionHandler.State));
            }
        }

        private void ReplyToApplication(int iRequId, string sXml)
        {
            brokerManager.SendResponse(sXml, iRequId);
            // Each reply ends its request: after sending, the id is released at the broker.
            brokerManager.UnRegisterRequest(iRequId);
        }

        /// <summary>
        /// The text of a signed request (CMS, Unicode content); null when the signature does not hold.
        /// </summary>
        private static string SignedContent(byte[] signedData)
        {
            try
            {
                SignedCms signedCms = new SignedCms();
                signedCms.Decode(signedData);
                // With true, CheckSignature verifies the signature without validating the signer
                // certificate. Any decode or check failure throws and becomes null below.
                signedCms.CheckSignature(true);
                // The signed content is read as UTF-16 little-endian text.
                return Encoding.Unicode.GetString(signedCms.ContentInfo.Content);
            }
            catch (Exception e)
            {
                LoggingHandler.Log("Signed request refused (" + e.Message + ")", LOGCATEGORY.Security, 0, LOGSEVERITY.WARNING);
                return null;
            }
        }

        private void FileHandlerEvent(PhoneServiceEventArg e)
        {
            switch (e.EventReason)
            {
                case EVENTREASON.FH_PHONE_EVENT:
                    // The file handler's next phone request is taken from GetXmlPhone and sent
                    // under a fresh id. Its reply returns through phoneRequests to
                    // fileHandler.ResponsePhone.
                    SendToPhone(fileHandler.GetXmlPhone(), Requester.FileHandler, serviceRegistry.GetNextUniqueReqId());
                    break;
                case EVENTREASON.FH_APP_EVENT:
                    // EventData carries a request id. The broker looks up the application
                    // registered for it, and that application receives the file handler's request.
                    brokerManager.SendRequest(brokerManager.GetRegisterRequest(Convert.ToInt32(e.EventData)), fileHandler.GetXmlAppl());
                    break;
                case EVENTREASON.FH_APP_RESP_EVENT:
                    ReplyToApplication(Convert.ToInt32(e.EventData), fileHandler.GetXmlAppl());
                    break;
            }
        }

        private void ConnectionEvent(PhoneServiceEventArg e)
        {
            switch (e.EventReason)
            {
                case EVENTREASON.CONNECTION_APP_EVENT:
                    // A state change goes to every registered application.
                    brokerManager.SendRequestForAll(connectionHandler.GetXmlAppl());
                    break;
                case EVENTREASON.CONNECTION_APP_RESP_EVENT:
                    ReplyToApplication(Convert.ToInt32(e.EventData), connectionHandler.GetXmlAppl());
                    break;
                case EVENTREASON.CONNECTION_CLOSE:
                    // Queued like a session end, so Stop runs after this handler. The
                    // acknowledgement already left with CONNECTION_APP_RESP_EVENT.
                    ThreadPool.QueueUserWorkItem(delegate { Stop(); });
                    break;
                case EVENTREASON.CONNECTION_STARTING:
                    // An application asked for RECONNECTING, so the connection is dropped and made
                    // anew at once. The state is RECONNECTING if the service is or ever was
                    // RUNNING, CONNECTING otherwise.
                    DropPhone(wasRunning || connectionHandler.State == ConnectionHandler.RUNNING ? ConnectionHandler.RECONNECTING : ConnectionHandler.CONNECTING, 0);
                    break;
            }
        }

        #endregion

        #region Phone

        /// <summary>
        /// Sends a request (an opera_method) to the phone service its method belongs to, under the
        /// given unique_req_id. False when the phone or that service is not there.
        /// </summary>
        private bool SendToPhone(string sXml, Requester requester, int iRequId)
        {
            string sIfc = serviceRegistry.GetInvokedIfc(MethodOf(sXml));
            string sChannel = serviceRegistry.GetServiceChannel(sIfc);
            // Fails before anything is recorded when the phone is not connected or the registry
            // has no channel for the interface.
            if (!phoneConnected || sChannel == "NO_ENTRY")
            {
                return false;
            }
            string sData = sXml;
            if (sIfc == InterfaceName.sCSTASrv[0])
            {
                // CSTA requests travel as their bare CSTA document.
                sData = headerConv.ConvertMsgHeader(MsgHeaderConv.MSG_HEADER_CONVTYPE.CSTA_APPL_REQUEST, sXml);
            }
            // The dispatcher wraps the data in the opera_message header with the channel, request
            // id and protocol of the interface; null means it could not.
            string sMessage = dispatcher.AddHeaderToMessage(sData, sChannel, iRequId, serviceRegistry.GetProtocol(sIfc), sIfc);
            if (sMessage == null)
            {
                return false;
            }
            // Recorded only for a message that is actually handed on, keyed by the id the phone's
            // reply carries.
            phoneRequests[iRequId] = requester;
            dispatcher.PutMessage(sMessage);
            return true;
        }

        private void CommsEvent(PhoneServiceEventArg e)
        {
            // Set for the transfer reasons below, which CommsChannelHandler raises with a
            // FileTransferEventArg; null for the message and connection reasons.
            FileTransferEventArg transfer = e as FileTransferEventArg;
            switch (e.EventReason)
            {
                case EVENTREASON.COMM_MESSAGE_ARRIVED:
                    // The arrival event carries no text. This loop drains every waiting message,
                    // so several arrivals queued together are all handled in one pass.
                    while (dispatcher.IsAvailableMessage)
                    {
                        dispatcher.ReadReceivedData();
                        // What no handler took (a message that does not parse) is dropped.
                        dispatcher.GetMessage();
                    }
                    break;
                case EVENTREASON.COMM_ERROR_CONNECTION_LOST:
                case EVENTREASON.COMM_ERROR_CONNECTION_BAD:
                    // Only the first report for a connection counts. After DropPhone,
                    // phoneConnected is false and a late report is ignored.
                    if (phoneConnected)
                    {
                        DropPhone(connectionHandler.State == ConnectionHandler.RUNNING || wasRunning ? ConnectionHandler.RECONNECTING : ConnectionHandler.CONNECTING, 1000);
                    }
                    break;
                case EVENTREASON.COMM_DOWNLOAD_PROGRESS_CHANGED:
                    fileHandler.EventDownloadProgress(transfer.EventData, "", transfer.BytesTransferred, transfer.TotalBytes, transfer.Percentage);
                    break;
                case EVENTREASON.COMM_DOWNLOAD_COMPLETED:
                    fileHandler.EventDownloadComplete(transfer.EventData);
                    break;
                case EVENTREASON.COMM_ERROR_DOWNLOAD:
                    fileHandler.EventDownloadError(transfer.EventData, transfer.Error, transfer.Status);
                    break;
                case EVENTREASON.COMM_UPLOAD_PROGRESS_CHANGED:
                    fileHandler.EventUploadProgress(transfer.EventData, "", transfer.BytesTransferred, transfer.TotalBytes, transfer.Percentage);
                    break;
                case EVENTREASON.COMM_UPLOAD_COMPLETED:
                    fileHandler.EventUploadComplete(transfer.EventData);
                    break;
                case EVENTREASON.COMM_ERROR_UPLOAD:
                    fileHandler.EventUploadError(transfer.EventData, transfer.Error, transfer.Status);
                    break;
            }
        }

        /// <summary>
        /// A message from the phone, as the dispatcher sorted it by its interface.
        /// </summary>
        private void DispatcherEvent(PhoneServiceEventArg e)
        {
            // Filled by reference by the header conversions with the reply's unique_req_id, which
            // then picks the requester in PhoneResponse.
            int iRequId = 0;
            string sMessage;
            switch (e.EventReason)
            {
                case EVENTREASON.MSGDISP_RP_SERVICEREG:
                    // The registry reads its replies from the dispatcher itself, the handshake's
                    // svcDetailsList among them.
                    serviceRegistry.ReadResponseMsg();
                    break;
                case EVENTREASON.MSGDISP_RP_CSTASERVICE:
                    // CSTA replies are converted back with the counterpart of the conversion
                    // applied to requests in SendToPhone.
                    sMessage = headerConv.ConvertMsgHeader(MsgHeaderConv.MSG_HEADER_CONVTYPE.CSTA_APPL_RESPONSE, dispatcher.GetMessage(), ref iRequId);
                    PhoneResponse(iRequId, sMessage);
                    break;
                case EVENTREASON.MSGDISP_RP_IFCDIR:
                case EVENTREASON.MSGDISP_RP_IFCFILE:
                case EVENTREASON.MSGDISP_RP_IFCOMC:
                case EVENTREASON.MSGDISP_RP_IFCCOMMS:
                case EVENTREASON.MSGDISP_RP_IFCCOMMEXTD:
                case EVENTREASON.MSGDISP_RP_IFCPHYSIC:
                case EVENTREASON.MSGDISP_RP_IFCREMOTEKEYB:
                case EVENTREASON.MSGDISP_RP_WEBSERVICE:
                    sMessage = dispatcher.RemoveMessageHeader(dispatcher.GetMessage(), ref iRequId);
                    PhoneResponse(iRequId, sMessage);
                    break;
                case EVENTREASON.MSGDISP_RQ_IFCDIR:
                case EVENTREASON.MSGDISP_RQ_IFCFILE:
                case EVENTREASON.MSGDISP_RQ_IFCOMC:
                case EVENTREASON.MSGDISP_RQ_IFCCOMMS:
                case EVENTREASON.MSGDISP_RQ_IFCCOMMEXTD:
                case EVENTREASON.MSGDISP_RQ_IFCPHYSIC:
                case EVENTREASON.MSGDISP_RQ_IFCREMOTEKEYB:
                case EVENTREASON.MSGDISP_RQ_WEBSERVICE:
                case EVENTREASON.MSGDISP_RQ_CSTASERVICE:
                    // Requests and events the phone starts itself match no pending request, so
                    // they go to the subscribed applications.
                    PhoneEvent(dispatcher.GetMessage());
                    break;
                case EVENTREASON.MSGDISP_XX_UNKOWN:
                    sMessage = dispatcher.GetMessage();
                    // A message for an interface the dispatcher does not know is answered to the
                    // phone with an error under its unique_req_id, or under 0 when no id can be
                    // read.
                    int.TryParse(Attribute(sMessage, "unique_req_id"), out iRequId);
                    dispatcher.PutMessage(SizedErrorMessage("Unknown interface " + Attribute(sMessage, "interface"), iRequId));
                    break;
                case EVENTREASON.MSGDISP_ERROR:
                    sMessage = dispatcher.GetMessage();
                    // A failed message is reported to its requester only when its id can be read;
                    // the error text is the event's data.
                    if (int.TryParse(Attribute(sMessage, "unique_req_id"), out iRequId))
                    {
                        PhoneResponse(iRequId, ErrorMessage(e.EventData));
                    }
                    break;
                default:
                    // Any other reason still takes the message off the dispatcher, so it does not
                    // stay waiting.
                    dispatcher.GetMessage();
                    break;
            }
        }

        /// <summary>
        /// The phone's answer goes to whoever asked under its unique_req_id.
        /// </summary>
        private void PhoneResponse(int iRequId, string sXml)
        {
            Requester requester;
            if (!phoneRequests.TryGetValue(iRequId, out requester))
            {
                LoggingHandler.Log("Phone reply to an unknown request " + iRequId + " dropped", LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.WARNING);
                return;
            }
            // Removed before delivery, so a repeated reply with the same id is dropped.
            phoneRequests.Remove(iRequId);
            switch (requester)
            {
                case Requester.FileHandler:
                    fileHandler.ResponsePhone(sXml);
                    break;
                case Requester.FeatureHandler:
                    featureHandler.ResponsePhone(sXml);
                    break;
                default:
                    // For an application, the id is the one registered with the broker in
                    // ApplicationRequest, so the reply reaches it.
                    ReplyToApplication(iRequId, sXml);
                    break;
            }
        }

        /// <summary>
        /// A request or event of the phone for the service layer goes to the applications that
        /// registered for its interface or for all events.
        /// </summary>
        private void PhoneEvent(string sMessage)
        {
            int iRequId = 0;
            // Union of the applications registered for this interface and those registered for all
            // events, each listed once; for example, [3, 5] and [5, 7] give [3, 5, 7].
            List<int> applIds = new List<int>(serviceRegistry.GetApplIdExtEvent(Attribute(sMessage, "interface")));
            foreach (int iApplId in serviceRegistry.GetApplIdAllEvent())
            {
                if (!applIds.Contains(iApplId))
                {
                    applIds.Add(iApplId);
                }
            }
            // The phone's message is converted to the application event form before sending; the
            // id it fills is not used.
            brokerManager.SendRequestForApplId(applIds.ToArray(), headerConv.ConvertMsgHeader(MsgHeaderConv.MSG_HEADER_CONVTYPE.EXT_APPL_SRV_EVENT, sMessage, ref iRequId));
        }

        private void RegistryEvent(PhoneServiceEventArg e)
        {
            switch (e.EventReason)
            {
                case EVENTREASON.SRVREG_INIT_DONE:
                    // Runs once per connection, and only while still connected.
                    if (phoneConnected && !registryRead)
                    {
                        // The handshake is done: register the service's CSTA event interface with
                        // the phone and read the phone's version.
                        registryRead = true;
                        serviceRegistry.RegService(InterfaceName.sCSTASrv[1]);
                        featureHandler.ReadPhoneVersionData();
                    }
                    break;
                case EVENTREASON.SRVREG_APP_RESP_EVENT:
                    string[] response;
                    // Drains every queued registry answer; each is a pair of a request id and its
                    // XML text.
                    while ((response = serviceRegistry.GetResponseApplMsg()) != null)
                    {
                        ReplyToApplication(Convert.ToInt32(response[0]), response[1]);
                    }
                    break;
                case EVENTREASON.SRVREG_ERROR_RESP:
                    // The phone does not answer the registry: "Restart" connects anew at once,
                    // "Disable" reports the phone as not reachable and tries again later.
                    if (e.EventData == "Restart")
                    {
                        DropPhone(wasRunning ? ConnectionHandler.RECONNECTING : ConnectionHandler.CONNECTING, 0);
                    }
                    else
                    {
                        DropPhone(wasRunning ? ConnectionHandler.NOT_ACTIVE : ConnectionHandler.STARTING_ERROR, RetryMilliseconds);
                    }
                    break;
            }
        }

        #endregion

        #region XML

        /// <summary>
        /// Returns the method attribute of the first opera_method anywhere in the text, or null
        /// when the text is not XML or has no opera_method.
        /// </summary>
        private static string MethodOf(string sXml)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Without a resolver, DTDs and external entities named in the text are not
                // fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(sXml);
                XmlNodeList methods = xmlDoc.GetElementsByTagName("opera_method");
                return methods.Count > 0 ? ((XmlElement)methods[0]).GetAttribute("method") : null;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the text of the first parameter with the given name, CDATA content included, or
        /// an empty string when there is none. Unlike MethodOf, malformed XML throws here.
        /// </summary>
        private static string ParameterText(string sXml, string sName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(sXml);
            foreach (XmlElement parameter in xmlDoc.GetElementsByTagName("parameter"))
            {
                if (parameter.GetAttribute("name") == sName)
                {
                    return parameter.InnerText;
                }
            }
            return "";
        }

        /// <summary>
        /// An attribute of the message's root element; "" when missing or not parsable.
        /// </summary>
        private static string Attribute(string sMessage, string sName)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(sMessage);
                return xmlDoc.DocumentElement.GetAttribute(sName);
            }
            catch (XmlException)
            {
                return "";
            }
        }

        private static string ErrorMessage(string sText)
        {
            // Escaping keeps the text from breaking the XML; for example, a < in a method name
            // becomes &lt;.
            return "<opera_error_message>" + System.Security.SecurityElement.Escape(sText) + "</opera_error_message>";
        }

        /// <summary>
        /// An opera_error_message for the phone, with the size attribute its framing needs.
        /// </summary>
        private static string SizedErrorMessage(string sText, int iRequId)
        {
            // The six-digit placeholder has the width of the final value, so the length measured
            // with it equals the length after the replacement. A message of 142 UTF-8 bytes gets
            // size="000142", which the phone's framing reads as the message length.
            string sMessage = "<opera_error_message size=\"000000\" unique_req_id=\"" + iRequId + "\">" + System.Security.SecurityElement.Escape(sText) + "</opera_error_message>";
            int iSize = Encoding.UTF8.GetBytes(sMessage).Length;
            return sMessage.Replace("size=\"000000\"", "size=\"" + iSize.ToString("D6") + "\"");
        }

        #endregion
    }
}

// The service's start file names this namespace in its usings but uses nothing of it.
namespace MailSynch
{
}
