/*
 * Connects this service to other local processes over .NET Remoting IPC, using one published
 * broker for incoming traffic and short-lived proxies for outgoing traffic. CreateRequestChannel
 * publishes a local CMessageBroker on a named IPC server channel and turns its arrival events into
 * PhoneServiceEvent notifications. Each outgoing send builds a new client proxy to the target URL,
 * makes one remote call and disposes the proxy. Two NameValueCollection tables connect the parts:
 * application ids map to a name and URL, and request ids map to the application that asked, which
 * is how SendResponse routes a reply. SendRequest and SendResponse retry once after a remoting
 * failure and unregister the application after a second failure.
 */
using System;
using System.Management;
using System.Collections.Specialized;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using RemoteMessageBroker;
using System.Threading;
using Logging;
using DordeRixConnectionService;


public class MessageBrokerManager : IDisposable
{
	/// <summary>
	/// Broker that CreateRequestChannel publishes for other processes to call. GetRequest reads
	/// from it and StopRequestChannel unpublishes it; it is null until CreateRequestChannel runs.
	/// </summary>
	private CMessageBroker m_ResponsBroker;
	/// <summary>
	/// Client proxy to a remote broker. CreateResponseChannel replaces it on every send and
	/// StopResponseChannel disposes it afterwards; GetResponse reads through whichever proxy was
	/// set last.
	/// </summary>
	private CMessageBroker m_RequestBroker;
	private ObjRef m_ObjRefResponse;
	/// <summary>
	/// Keyed by application id as a string. Each key holds two values, the name at index 0 and the
	/// channel URL at index 1, because NameValueCollection.Add appends to an existing key instead
	/// of replacing it.
	/// </summary>
	private NameValueCollection m_RegisteredApplications;
	/// <summary>
	/// Keyed by request id as a string and holding the application id that sent the request. A
	/// second RegisterRequest with the same request id appends another value instead of replacing
	/// the first.
	/// </summary>
	private NameValueCollection m_RegisteredRequests;
	private IpcClientChannel chnlRp;
	private IpcServerChannel chnlRq;
	/// <summary>
	/// Last issued application id. It starts at 0 and is only incremented, so ids begin at 1, are
	/// not reused after unregistering, and 0 can mark failure in RegisterApplication.
	/// </summary>
	private int m_AppId;

	public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent;

	public MessageBrokerManager()
	{
		m_AppId = 0;
		m_RegisteredApplications = new NameValueCollection();
		m_RegisteredRequests = new NameValueCollection();

		LoggingHandler.Log("MessageBrokerManager constructor /MessageBrokerManager::MessageBrokerManager()/", LOGCATEGORY.MessageBroker, 0, LOGSEVERITY.VERBOSE);
	}

	private void ReleaseResources()
	{
		if (m_RequestBroker != null)
		{
			m_RequestBroker.Dispose();
		}
		if (m_ResponsBroker != null)
		{
			m_ResponsBroker.Dispose();
		}
		if (m_RegisteredApplications != null && m_RegisteredApplications as IDisposable != null)
		{
			(m_RegisteredApplications as IDisposable).Dispose();
		}
		if (m_RegisteredRequests != null && m_RegisteredRequests as IDisposable != null)
		{
			(m_RegisteredRequests as IDisposable).Dispose();
		}
	}

	/// <summary>
	/// Returns the new application id, which is 1 for the first registration, or 0 after logging an
	/// exception. Both Add calls use the same key, so the name and URL become values 0 and 1 of
	/// that id, and the send methods read them back by those positions.
	/// </summary>
	public int RegisterApplication(string appName, string appChannelURL)
	{
		int ERR_SUCCESS;

		try
		{

			m_AppId += 1;
			m_RegisteredApplications.Add(m_AppId.ToString(), appName);
			m_RegisteredApplications.Add(m_AppId.ToString(), appChannelURL);

			ERR_SUCCESS = m_AppId;
			return ERR_SUCCESS;
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}

		return 0;
	}

	/// <summary>
	/// Remove drops every value under the key, so the name and URL go together. Requests registered
	/// for this id stay in m_RegisteredRequests until RemoveRegisterRequest runs. The method
	/// returns 0 whether or not the id existed.
	/// </summary>
	public int UnRegisterApplication(int appId)
	{
		try
		{
			m_RegisteredApplications.Remove(appId.ToString());
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}

		return 0;
	}

	/// <summary>
	/// Must run before GetRequest or any incoming event. It registers a named IPC server channel
	/// and then publishes a new broker at ObjectURI so other processes can reach it through that
	/// channel. Returns 1 on success, or 0 after logging an exception.
	/// </summary>
	public int CreateRequestChannel(string RqChannelName, string ObjectURI)
	{
		int ERR_SUCCESS;
		IpcServerChannel ipcchannel;

		try
		{
			
			ipcchannel = new IpcServerChannel(RqChannelName);
			this.chnlRq = ipcchannel;
			// The false argument registers the channel without asking for channel security.
			ChannelServices.RegisterChannel(ipcchannel, false);
			
			m_ResponsBroker = new CMessageBroker();

			m_ObjRefResponse = RemotingServices.Marshal(m_ResponsBroker, ObjectURI);

            m_ResponsBroker.RequestArrived += new CMessageBroker.MessageBrokerEventHandler(RequestArrived_EventHandler);
            m_ResponsBroker.ResponseArrived += new CMessageBroker.MessageBrokerEventHandler(ResponseArrived_EventHandler);

			ERR_SUCCESS = 1;

			return ERR_SUCCESS;
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
			return 0;
		}
	}

	/// <summary>
	/// Activator.GetObject only builds a transparent proxy and does not contact the remote end, so
	/// an unreachable URL shows up later as a RemotingException from the first call, which the send
	/// loops catch. Returns 1, or 0 after logging; the send methods ignore this result.
	/// </summary>
	public int CreateResponseChannel(string URL)
	{
		int ERR_SUCCESS, ERR_FAILURE;

		try
		{
			m_RequestBroker = (CMessageBroker)Activator.GetObject(typeof(RemoteMessageBroker.CMessageBroker), URL);

			ERR_SUCCESS = 1;
			return ERR_SUCCESS;
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
			ERR_FAILURE = 0;
			return ERR_FAILURE;
		}
	}

	/// <summary>
	/// Disconnect stops the published broker from taking remote calls before it is disposed.
	/// Returns 1, or 0 after logging an exception.
	/// </summary>
	public int StopRequestChannel()
	{
		int ERR_SUCCESS;
		int ERR_FAILURE;
		CMessageBroker broker;
		try
		{
			RemotingServices.Disconnect(m_ResponsBroker);

			broker = m_ResponsBroker;
			IDisposable ds = (IDisposable)broker;
			if (broker != null)
			{
				broker.Dispose();
			}

			ERR_SUCCESS = 1;

			return ERR_SUCCESS;
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
			ERR_FAILURE = 0;
			return ERR_FAILURE;
		}
	}

	/// <summary>
	/// Disposes the current client proxy; the next send replaces it. Returns 1, or 0 after logging
	/// an exception.
	/// </summary>
	public int StopResponseChannel()
	{
		CMessageBroker broker;
		int ERR_SUCCESS, ERR_FAILURE;

		try
		{
			broker = m_RequestBroker;
			IDisposable ds = (IDisposable)broker;
			if (broker != null)
			{
				broker.Dispose();
			}
			
			ERR_SUCCESS = 1;

			return ERR_SUCCESS;
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
			ERR_FAILURE = 0;
			return ERR_FAILURE;
		}
	}

	/// <summary>
	/// Returns -1 for an unknown id, 1 once the attempt completes without an exception, and 0 on
	/// failure. For example, with application 3 a first RemotingException disposes the proxy, waits
	/// one second and retries, and a second RemotingException unregisters application 3 and returns
	/// 0. Any other exception is logged and returns 0 at once, without a retry.
	/// </summary>
	public int SendRequest(int AppId, string rq)
	{
		string[] cstrDefault;
		string[] cstrDefault2;
		string appName;
		string appUrl;
		bool isReTry = false;
		int ERR_SUCCESS, ERR_FAILURE;

		cstrDefault = m_RegisteredApplications.GetValues(AppId.ToString());

		if (cstrDefault == null)
		{
			return -1;
		}

		// Index 0 is the name and index 1 the URL, in the order RegisterApplication added them.
		appName = (string)cstrDefault.GetValue(0);
		appUrl = (string)cstrDefault.GetValue(1);

		while (true)
		{
			try
			{
				// Each attempt gets a fresh proxy, so a retry does not reuse the one that just
				// failed.
				CreateResponseChannel(appUrl);

				if (m_RequestBroker != null)
				{
					LoggingHandler.Log("IPC send requ (AppId: " + AppId.ToString() + ", Msg: \r\n" + rq + "\r\n) /MessageBrokerManager::SendRequest()/", LOGCATEGORY.IPCMessage, 0, LOGSEVERITY.VERBOSE);
					m_RequestBroker.SendRequest(0xffff, rq, false);
				}

				StopResponseChannel();
				return 1;
			}
			catch (System.Runtime.Remoting.RemotingException x_RemotingException)
			{
				if (isReTry == false)
				{
					StopResponseChannel();
					Thread.Sleep(1000);
					isReTry = true;
					continue;
				}
				UnRegisterApplication(AppId);
				return 0;
			}
			catch (Exception x_Exception)
			{
				LoggingHandler.ExceptionLog(x_Exception);
				ERR_FAILURE = 0;
				return ERR_FAILURE;
			}
		}
	}

	/// <summary>
	/// Uses the same two-attempt send as SendRequest but is addressed by URL. No registry lookup
	/// happens and nothing is unregistered: after the second RemotingException it returns 0. The
	/// pause between attempts is two seconds.
	/// </summary>
	public int SendRequestByChannelUrl(string channelUrl, string message)
	{
		bool isReTry = false;
		int ERR_SUCCESS, ERR_FAILURE;

		string appUrl = channelUrl;
		string rq = message;

		while (true)
		{
			try
			{

				CreateResponseChannel(appUrl);

				if (m_RequestBroker != null)
				{
					LoggingHandler.Log("IPC send resp (AppId: " + " 0" + ", Msg: \r\n" + rq + "\r\n) /MessageBrokerManager::SendResponse()/", LOGCATEGORY.IPCMessage, 0, LOGSEVERITY.VERBOSE);
					m_RequestBroker.SendRequest(0xffff, rq, false);
					
				}

				StopResponseChannel();
				return 1;
			}
			catch (System.Runtime.Remoting.RemotingException x_RemotingException)
			{
				if (isReTry == false)
				{
					StopResponseChannel();
					Thread.Sleep(2000);
					isReTry = true;
					continue;
				}
				return 0;
			}
			catch (Exception x_Exception)
			{
				LoggingHandler.ExceptionLog(x_Exception);
				ERR_FAILURE = 0;
				return ERR_FAILURE;
			}
		}
	}


	/// <summary>
	/// Sends one at a time, each with its own retry, so every unreachable target delays the rest by
	/// at least one second. The individual results are discarded.
	/// </summary>
	public void SendRequestForAll(string rq)
	{
		int i;

		try
		{
			// The index ranges over distinct keys, and each key is one application id. A send that
			// fails twice unregisters its application during the loop; AllKeys is a snapshot, so
			// the remaining keys are still visited.
			string[] arrKeys = m_RegisteredApplications.AllKeys;
			for (i = 0; i < arrKeys.Length; i++)
			{
				SendRequest(Convert.ToInt32(arrKeys[i]), rq);
			}
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}
	}

	/// <summary>
	/// Unknown ids make SendRequest return -1 and are passed over, and no results are collected. A
	/// null array throws inside the try and is only logged.
	/// </summary>
	public void SendRequestForApplId(int[] appIds, string rq)
	{
		int i;
		try
		{
			foreach (int n in appIds)
			{
				SendRequest(n, rq);
			}

		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}
	}

	/// <summary>
	/// Routes a reply through two lookups. For example, after RegisterRequest(3, 42),
	/// SendResponse(rp, 42) finds "3" and sends to the URL of application 3. Returns -1 if either
	/// lookup misses, 1 on success and 0 on failure. A second RemotingException unregisters
	/// application 3 but leaves request 42 for UnRegisterRequest.
	/// </summary>
	public int SendResponse(string rp, int RqID)
	{
		string[] cstrDefault;
		string cstrApplID;
		string appName;
		string appUrl;
		bool isReTry = false;
		int ERR_SUCCESS, ERR_FAILURE;

		cstrDefault = m_RegisteredRequests.GetValues(RqID.ToString());
		if (cstrDefault == null)
		{
			return -1;
		}

		// If the request id was registered more than once, value 0 is the first application id
		// given for it.
		cstrApplID = (string)cstrDefault.GetValue(0);
		cstrDefault = m_RegisteredApplications.GetValues(cstrApplID);
		
		if (cstrDefault == null)
		{
			return -1;
		}

		appName = (string)cstrDefault.GetValue(0);
		appUrl = (string)cstrDefault.GetValue(1);

		while (true)
		{
			try
			{
				CreateResponseChannel(appUrl);

				if (m_RequestBroker != null)
				{
					LoggingHandler.Log("IPC send resp (AppId: " + cstrApplID + ", Msg: \r\n" + rp + "\r\n) /MessageBrokerManager::SendResponse()/", LOGCATEGORY.IPCMessage, 0, LOGSEVERITY.VERBOSE);
					m_RequestBroker.SendResponse(0xffff, rp);
					
				}
				StopResponseChannel();
				return 1;
			}
			catch (System.Runtime.Remoting.RemotingException x_RemotingException)
			{
				if (isReTry == false)
				{
					StopResponseChannel();
					Thread.Sleep(1000);
					isReTry = true;
					continue;
				}
				UnRegisterApplication(Convert.ToInt32(cstrApplID));
				return 0;
			}
			catch (Exception x_Exception)
			{
				LoggingHandler.ExceptionLog(x_Exception);
				ERR_FAILURE = 0;
				return ERR_FAILURE;
			}
		}
	}

	/// <summary>
	/// Always returns 0; failures are only logged.
	/// </summary>
	public int RegisterRequest(int appId, int uniqueRqId)
	{
		try
		{
			m_RegisteredRequests.Add(uniqueRqId.ToString(), appId.ToString());
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}
		return 0;
	}

	/// <summary>
	/// Returns the application id that the mapping held. For an unknown request id, Get returns
	/// null and Convert.ToInt32 turns that into 0. -1 comes only from a logged exception, such as a
	/// key with two values that Get joins with a comma, and by then the mapping is already removed.
	/// </summary>
	public int UnRegisterRequest(int uniqueRqId)
	{
		try
		{
			string appId = m_RegisteredRequests.Get(uniqueRqId.ToString());
			m_RegisteredRequests.Remove(uniqueRqId.ToString());
			return Convert.ToInt32(appId);
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}
		return -1;
	}

	/// <summary>
	/// Loops over an AllKeys snapshot so removing entries does not disturb the iteration. For
	/// example, with 42 mapped to "3" and 43 to "5", RemoveRegisterRequest(3) removes only 42 and
	/// returns 3.
	/// </summary>
	public int RemoveRegisterRequest(int ApplId)
	{
		try
		{
			string strApplId = ApplId.ToString();
			string[] arrKeys = m_RegisteredRequests.AllKeys;
			string[] cstrDefault;

			for (int i = 0; i < arrKeys.Length; i++)
			{
				cstrDefault = m_RegisteredRequests.GetValues(arrKeys[i]);
				if (cstrDefault != null && strApplId.Equals(cstrDefault.GetValue(0)) == true)
				{
					m_RegisteredRequests.Remove(arrKeys[i]);
				}
			}

			return ApplId;
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}
		return -1;
	}

	/// <summary>
	/// Reads without removing. An unknown id gives 0 and an exception gives -1, as in
	/// UnRegisterRequest.
	/// </summary>
	public int GetRegisterRequest(int uniqueRqId)
	{
		try
		{
			return Convert.ToInt32(m_RegisteredRequests.Get(uniqueRqId.ToString()));
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}
		return -1;
	}

	/// <summary>
	/// The registries are cleared before the broker calls, so they are emptied even if a broker
	/// call throws. The id counter is not reset, so later ids continue from the last one. If the
	/// first broker call fails, the second one is skipped.
	/// </summary>
	public void EmptyBuffers()
	{
		try
		{
			m_RegisteredApplications?.Clear();

			m_RegisteredRequests?.Clear();

			m_ResponsBroker?.EmptyBuffers();

			m_RequestBroker?.EmptyBuffers();
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}
	}

	/// <summary>
	/// Clears pending request mappings and the local broker's buffers but keeps registered
	/// applications.
	/// </summary>
	public void EmptyBufferForNoConnection()
	{
		try
		{
			m_RegisteredRequests?.Clear();

			m_ResponsBroker?.EmptyBuffers();
		}
		catch (Exception x_Exception)
		{
			LoggingHandler.ExceptionLog(x_Exception);
		}
	}

	/// <summary>
	/// m_ResponsBroker is null until CreateRequestChannel runs, so calling this earlier throws
	/// NullReferenceException.
	/// </summary>
	public SRequest GetRequest()
	{
		SRequest msg =  m_ResponsBroker.GetRequest();

		LoggingHandler.Log("IPC receive requ (AppId: " + msg.AppId + ", Msg: \r\n" + msg.Data + "\r\n) /MessageBrokerManager::GetRequest()/", LOGCATEGORY.IPCReceive, 0, LOGSEVERITY.VERBOSE);

		return msg;
		
	}

	/// <summary>
	/// m_RequestBroker is null until one of the send methods has run.
	/// </summary>
	public SResponse GetResponse()
	{
		SResponse msg = m_RequestBroker.GetResponse();

		LoggingHandler.Log("IPC receive resp (AppId: " + msg.AppId + ", Msg: \r\n" + msg.Data + "\r\n) /MessageBrokerManager::SendResponse()/", LOGCATEGORY.IPCReceive, 0, LOGSEVERITY.VERBOSE);

		return msg;
	}

	/// <summary>
	/// Both handlers wrap the payload with source IPC and reason UNDEFINED, so subscribers cannot
	/// tell a request from a response by the reason.
	/// </summary>
	private void RequestArrived_EventHandler(object sender, CMessageEventArgs e)
	{
		PhoneServiceEventArg eventArg = new PhoneServiceEventArg(EVENTSOURCE.IPC, EVENTREASON.UNDEFINED, e.EventData);
		PhoneServiceEvent?.Invoke(sender, eventArg);
	}

	private void ResponseArrived_EventHandler(object sender, CMessageEventArgs e)
	{
		PhoneServiceEventArg eventArg = new PhoneServiceEventArg(EVENTSOURCE.IPC, EVENTREASON.UNDEFINED, e.EventData);
		PhoneServiceEvent?.Invoke(sender, eventArg);
	}

    /// <summary>
    /// The brokers are released only on the explicit Dispose path; with disposing false nothing
    /// happens.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            ReleaseResources();
        }
    }

    public void Dispose()
    {

		Dispose(true);
        GC.SuppressFinalize(this);
    }

}
