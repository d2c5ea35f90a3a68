/*
 * Connects the process to a service layer over .NET Remoting IPC in both directions. The
 * constructor registers a server channel and publishes a local CMessageBroker whose RequestArrived
 * and ResponseArrived events feed two static synchronized queues. It then registers a client
 * channel and gets a proxy to the remote broker at a URL built from the user name. SendRequest
 * goes out through that proxy, optionally as a CMS signature made with a certificate from the
 * user's store. Incoming messages are queued and announced through static auto-reset events, and
 * Dispose unregisters both channels and disconnects the local broker.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.Serialization.Formatters;


using System.Diagnostics;
using RemoteMessageBroker;

using System.Threading;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

using Logging;

namespace OperaPhoneManager
{
	/// <summary>
	/// The queues and wait handles are static, so every instance shares them and each construction
	/// replaces the ones an earlier instance created.
	/// </summary>
	public class PmAppIpc: IDisposable
	{
		#region  Message-Queues
		/// <summary>
		/// Receives the EventData of each ResponseArrived event in arrival order; the constructor
		/// swaps in a Queue.Synchronized wrapper so remoting threads and readers lock per call.
		/// </summary>
		public static Queue CommonResponseReceiveMessageBuffer = null;
		public static Queue CommonRequestReceiveMessageBuffer = null;
		#endregion

		#region  Eventhandles
		/// <summary>
		/// Becomes true only when the constructor finishes channel and buffer setup without an
		/// exception.
		/// </summary>
		public bool IsConnected = false;
		/// <summary>
		/// Set after each queued response; as an auto-reset event it releases one waiting thread
		/// and then resets itself.
		/// </summary>
		public static EventWaitHandle responseBufferIsLoaded = null;
		public static EventWaitHandle requestBufferIsLoaded = null;
		/// <summary>
		/// The arrival handlers wait on this for at most 1 ms after signalling and go on whether or
		/// not it was set.
		/// </summary>
		public static EventWaitHandle processResponseIsInProgress = null;
		public static EventWaitHandle processRequestIsInProgress = null;
		#endregion

		#region  Member-Variablen
		/// <summary>
		/// Client channel that carries calls from the proxy in m_RequestBroker to the service
		/// layer.
		/// </summary>
		private IpcClientChannel chnlRp;
		/// <summary>
		/// Server channel on which m_ResponsBroker is published for incoming calls.
		/// </summary>
		private IpcServerChannel chnlRq;
		private System.Runtime.Remoting.ObjRef m_ObjRefResponse;
		/// <summary>
		/// Local broker that remote callers invoke; its two events feed the receive queues.
		/// </summary>
		private RemoteMessageBroker.CMessageBroker m_ResponsBroker;
		/// <summary>
		/// Proxy to the service layer's broker, used by SendRequest.
		/// </summary>
		private RemoteMessageBroker.CMessageBroker m_RequestBroker;
        private int TestMode;
        private string LastErrorMessage;
		#endregion

		#region  Variablen zum Debuggen
		private static string  tbmsg;
		#endregion

        public PmAppIpc()
        {
            string RqChannelName = null;
            string URL;
            string objName;
            
            URL=null;
            objName=null;
            
            Exception exc=null;

            LastErrorMessage = string.Empty;
            try
            {
                if (TestMode != 1)
                {   
                    if (m_RequestBroker == null || m_ResponsBroker == null)
                    {
                        // objName, holding the process id and user name, is passed as the server
                        // channel's port name, so each process and account gets its own pipe; the
                        // fixed DordeRixManager.ipc string becomes the URI the broker is published
                        // under.
                        RqChannelName = "DordeRixManager.ipc";
                        objName = "DordeRixManager_%PROCESSID%_%USERNAME%";

                        objName = objName.Replace("%USERNAME%",Environment.UserName);
                        objName = objName.Replace("%PROCESSID%",(Process.GetCurrentProcess().Id).ToString());
                        RqChannelName = RqChannelName.Replace("%USERNAME%", Environment.UserName);


                        CreateRequestChannel(objName, RqChannelName);
                        URL = "ipc://DordeRixServiceLayer_%USERNAME%/DordeRixServiceLayer.ipc";
                        URL = URL.Replace("%USERNAME%", Environment.UserName);
                        CreateResponseChannel(URL);
                    }
                }
                responseBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
                requestBufferIsLoaded = new EventWaitHandle(false, EventResetMode.AutoReset);
                processResponseIsInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
                processRequestIsInProgress = new EventWaitHandle(false, EventResetMode.AutoReset);
                
                CommonResponseReceiveMessageBuffer = new Queue();
                CommonRequestReceiveMessageBuffer = new Queue();

                CommonResponseReceiveMessageBuffer = Queue.Synchronized(CommonResponseReceiveMessageBuffer);
                CommonRequestReceiveMessageBuffer = Queue.Synchronized(CommonRequestReceiveMessageBuffer);

                CommonRequestReceiveMessageBuffer.Clear();
                CommonResponseReceiveMessageBuffer.Clear();
                IsConnected = true;
            }
            catch (Exception ex)
            {
                exc = ex;
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LogAlwaysNoticeUser);
                IsConnected = false;
            }
        }

        #region IDisposable Member

        /// <summary>
        /// With disposing true the static queues are disposed too; otherwise only the channels are
        /// released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // get rid of managed resources
                this.CloseChannels();
            }
            else
            {
                // get rid of unmanaged resources
                this.DeleteChannels();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The response side is dropped before the request side; a queue is disposed only if its
        /// runtime type implements IDisposable.
        /// </summary>
        private void CloseChannels()
        {
            this.DeleteResponseChannel();
            this.DeleteRequestChannel();
            if (CommonResponseReceiveMessageBuffer is IDisposable)
            {
                ((IDisposable)CommonResponseReceiveMessageBuffer).Dispose();
            }
            if (CommonRequestReceiveMessageBuffer is IDisposable)
            {
                ((IDisposable)CommonRequestReceiveMessageBuffer).Dispose();
            }
        }
        private void DeleteChannels()
        {
            this.DeleteResponseChannel();
            this.DeleteRequestChannel();
        }


        #endregion



		#region  Methoden
        /// <summary>
        /// Tries registration up to five times, 2 s apart, since it can fail with
        /// RemotingException, for example when a channel of that name is already registered; the
        /// fifth failure is rethrown and nothing is published. Returns 0 on success.
        /// </summary>
        public int CreateRequestChannel(string RqChannelName, string ObjectURI)
        {
            IDictionary props;
            for (int i = 0; i <= 4; i++)
            {
                try
                {
                    string strChannelName;
                    // Appending the current second gives a retry 2 s later a different channel
                    // name; at second 37 the name is the port name plus "37". The pipe itself is
                    // named by portName, which stays the same on every attempt.
                    int second = DateTime.Now.Second;
                    strChannelName = RqChannelName + second.ToString();

                    props = new Hashtable();
                    props["name"] = strChannelName;
                    props["portName"] = RqChannelName;
                    props["exclusiveAddressUse"] = false;
                    using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
                    {
                        // authorizedGroup set to the current account's name limits who may connect
                        // to the pipe to that account.
                        props["authorizedGroup"] = currentIdentity.Name;
                    }

                    BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                    // Low keeps the binary formatter to its basic set of deserializable types for
                    // incoming calls.
                    serverProvider.TypeFilterLevel = TypeFilterLevel.Low;

                    chnlRq = new IpcServerChannel(props, serverProvider);
                    ChannelServices.RegisterChannel(chnlRq, false);
                    break;
                }
                catch (RemotingException)
                {
                    if (i == 4)
                    {
                        throw;
                    }
                    GC.Collect();
                    Thread.Sleep(TimeSpan.FromSeconds(2));
                }
            }
            // Reached only after a successful registration; both broker events are wired to
            // handlers that queue the payload.
            m_ResponsBroker = new CMessageBroker();
            m_ObjRefResponse = RemotingServices.Marshal(m_ResponsBroker, ObjectURI);
            m_ResponsBroker.RequestArrived += new CMessageBroker.MessageBrokerEventHandler(this.RequestArrived_EventHandler);
            m_ResponsBroker.ResponseArrived += new CMessageBroker.MessageBrokerEventHandler(this.ResponseArrived_EventHandler);
            return 0;
        }

        public int CreateResponseChannel(string URL)
        {
            // Named, since Mono gives the server and the client channel the same default name.
            IDictionary clientProps = new Hashtable();
            clientProps["name"] = "ipc client";
            chnlRp = new IpcClientChannel(clientProps, null);
            ChannelServices.RegisterChannel(chnlRp, false);
            // Activator.GetObject only builds a proxy and makes no connection, so an unreachable
            // service first shows up as an exception in SendRequest.
            m_RequestBroker = (CMessageBroker)Activator.GetObject(typeof(CMessageBroker), URL);
            return 0;
        }

        public void DeleteRequestChannel()
        {
            // Disconnecting first stops remote callers from reaching the broker before its
            // handlers are removed and it is disposed.
            if (m_ObjRefResponse != null)
            {
                RemotingServices.Disconnect(m_ResponsBroker);
                if (m_ObjRefResponse is IDisposable)
                {
                    ((IDisposable)m_ObjRefResponse).Dispose();
                }
                m_ObjRefResponse = null;
            }
            if (m_ResponsBroker != null)
            {
                // Removing a fresh delegate instance works because delegate equality compares
                // target and method.
                m_ResponsBroker.RequestArrived -= new CMessageBroker.MessageBrokerEventHandler(RequestArrived_EventHandler);
                m_ResponsBroker.ResponseArrived -= new CMessageBroker.MessageBrokerEventHandler(ResponseArrived_EventHandler);
                m_ResponsBroker.Dispose();
                m_ResponsBroker = null;
            }

            if (chnlRq != null)
            {
                IChannel[] registeredChannels = ChannelServices.RegisteredChannels;
                // UnregisterChannel is called only when the channel is found among the registered
                // ones, so one never registered or already removed is skipped.
                for (int i = 0; i < registeredChannels.Length; i++)
                {
                    if (registeredChannels[i] == chnlRq)
                    {
                        ChannelServices.UnregisterChannel(chnlRq);
                    }
                }
                if (chnlRq is IDisposable)
                {
                    ((IDisposable)chnlRq).Dispose();
                }
                chnlRq = null;
                GC.Collect();
            }
        }

        public void DeleteResponseChannel()
        {
            // Only the proxy reference is dropped; the remote broker is not told anything.
            m_RequestBroker = null;
            if (chnlRp != null)
            {
                IChannel[] registeredChannels = ChannelServices.RegisteredChannels;
                for (int i = 0; i < registeredChannels.Length; i++)
                {
                    if (registeredChannels[i] == chnlRp)
                    {
                        ChannelServices.UnregisterChannel(chnlRp);
                    }
                }
                if (chnlRp is IDisposable)
                {
                    ((IDisposable)chnlRp).Dispose();
                }
                chnlRp = null;
            }
        }

        /// <summary>
        /// Both listening controls do nothing until CreateRequestChannel has set chnlRq, and both
        /// always return 0.
        /// </summary>
        public Int32 RestartRequestChannel()
        {
            if (chnlRq != null)
            {
                chnlRq.StartListening(null);
            }
            return 0;
        }

        public Int32 StopRequestChannel()
        {
            if (chnlRq != null)
            {
                chnlRq.StopListening(null);
            }
            return 0;
        }

        /// <summary>
        /// Sets the value the constructor compares against 1 to skip channel creation.
        /// </summary>
        public void EnterTestMode()
        {
            TestMode = 1;
        }

        public void ExitTestMode()
        {
            TestMode = 0;
        }

        private void RequestArrived_EventHandler(object sender, CMessageEventArgs e)
        {
            CommonRequestReceiveMessageBuffer.Enqueue(e.EventData);
            // The wait lasts at most 1 ms and its result is ignored, so the remoting call that
            // raised the event returns promptly even when no consumer is busy; exitContext true
            // leaves the synchronization context while waiting.
            WaitHandle.SignalAndWait(requestBufferIsLoaded, processRequestIsInProgress, 1, true);
        }

        private void ResponseArrived_EventHandler(object sender, CMessageEventArgs e)
        {
            CommonResponseReceiveMessageBuffer.Enqueue(e.EventData);
            WaitHandle.SignalAndWait(responseBufferIsLoaded, processResponseIsInProgress, 1, true);
        }

        /// <summary>
        /// Hands a message to the service layer's broker, signed when asked.
        /// </summary>
        /// <returns>true when the broker took the request</returns>
        public bool SendRequest(int appId, string message, bool signIt)
        {
            try
            {
                int result;
                // A signing failure reports PCMMsgAuthError and sends nothing; the signed payload
                // goes out through the byte[] overload with true, the plain text as a string with
                // false.
                if (signIt)
                {
                    byte[] signedMessage = SignMessage(message);
                    if (signedMessage == null)
                    {
                        LastErrorMessage = "PCMMsgAuthError";
                        return false;
                    }
                    result = m_RequestBroker.SendRequest(appId, signedMessage, true);
                }
                else
                {
                    result = m_RequestBroker.SendRequest(appId, message, false);
                }
                // Only a broker result of 1 counts as accepted; 0, for example, falls through to
                // PCMMsgConnPhoneIPCError, as does any exception, including a call after
                // DeleteResponseChannel has nulled the proxy.
                if (result == 1)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
            LastErrorMessage = "PCMMsgConnPhoneIPCError";
            return false;
        }

        /// <summary>
        /// Starts as an empty string and keeps the last failure code, since a successful send does
        /// not clear it.
        /// </summary>
        public String GetLastErrorMessage()
        {
            return LastErrorMessage;
        }
		#endregion

		/// <summary>
		/// Returns the encoded CMS SignedData with the message's UTF-16 bytes attached and a
		/// signing time, or null on a CryptographicException, including a missing certificate;
		/// other exceptions reach SendRequest's handler.
		/// </summary>
		private byte[] SignMessage(string message)
		{
			// Place message in a ContentInfo object.
			// This is required to build a SignedCms object.
			ContentInfo contentInfo = new ContentInfo(Encoding.Unicode.GetBytes(message));
			SignedCms signedCms = new SignedCms(contentInfo);
			byte [] encodedSignedCms = null;

			try
			{
				// Create the CmsSigner using the certificate with
				// the private key.
                CmsSigner cmsSigner = new CmsSigner(LoadCertificate());
				
				// Add a signing time signed attribute.
				// Note that attributes are always signed.
				cmsSigner.SignedAttributes.Add(new Pkcs9SigningTime());
				
				// Compute signature.
				signedCms.ComputeSignature(cmsSigner);
				
				// Encode the signature.
				encodedSignedCms = signedCms.Encode();
				return encodedSignedCms;
			}
			catch (CryptographicException exc)
			{
				LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LogAlwaysNoticeUser);
				LoggingHandler.Log("The message could not be signed." +
					" The certificate may be invalid.",
					LOGCATEGORY.USER, 0, LOGSEVERITY.ERROR);
			}

			return null;
		}
	
		private X509Certificate2 LoadCertificate()
		{
			// The certificate with its private key lies in the user's certificate store, where it
			// is imported once; the assemblies carry neither the key nor its password.
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.ReadOnly);
			try
			{
				// FindBySubjectName matches any subject containing the text, and validOnly false
				// lets expired or untrusted certificates match; the first match is used.
				X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindBySubjectName, "DordeRixManager", false);
				if (found.Count == 0)
				{
					// Thrown as CryptographicException so SignMessage turns a missing certificate
					// into a null result.
					throw new CryptographicException("The certificate DordeRixManager is not in the user's certificate store.");
				}
				return found[0];
			}
			finally
			{
				// Closes the store both after a match and after the throw; the returned
				// certificate stays usable afterwards.
				store.Close();
			}
		}
	}
}
