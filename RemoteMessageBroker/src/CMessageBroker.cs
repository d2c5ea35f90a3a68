using System;

namespace RemoteMessageBroker
{
	/// <summary>
	/// Class contains event arguments for the <seealso cref="RemoteMessageBroker.CMessageBroker"/>
	///events ( Request, Response).
	/// </summary>
	public class CMessageEventArgs: EventArgs
	{
		private string m_EventData;
		private byte[] m_signedEventData;

        /// <summary>
        /// Publish the signed data
        /// </summary>
		public CMessageEventArgs(byte[] EventData)
		{
			this.m_signedEventData = EventData;
			// Signed events carry an empty string, not null, as plain data.
			this.m_EventData = string.Empty;
		}

        /// <summary>
        /// Publish the plain data
        /// </summary>
		public CMessageEventArgs(string EventData)
		{
			// Plain events leave the signed data null.
			this.m_EventData = EventData;
		}

		/// <summary>
		/// Plain event data.
		/// </summary>
		public virtual string EventData
		{
			get { return this.m_EventData; }
		}

		public virtual byte[] SignedEventData
		{
			get { return this.m_signedEventData; }
		}

	}

	/// <summary>
	/// Implements IMessage broker interface. Intended to be instantiated 
	///and marshalled on the Server side (singleton).
	/// </summary>
	public partial class CMessageBroker : MarshalByRefObject, IMessageBroker, IDisposable
	{
		// Events
		/// <summary>
		/// Deavl with remote request arriving 
		/// </summary>
		public event MessageBrokerEventHandler RequestArrived;
		
		/// <summary>
		/// Deals with active response arriving.
		/// </summary>
		public event MessageBrokerEventHandler ResponseArrived;
	
		/// <summary>
		///  c'tor, instantiates requests/resposes buffers, 
		///  nulls confitend IDs.
		/// </summary>
		public CMessageBroker()
		{
			this.m_RP = new CBuffer();
			this.m_RQ = new CBuffer();
			this.m_RqIdCnt = 0;
			this.m_RpIdCnt = 0;

		}
		#region Interface Member Implementations

		/// <summary>
		///SendRequest is called from the client side ( remote method invocation)
		///
		///</summary>
		/// <param name="rq">arbitrary buffer.</param> 
		/// <returns>1 on success, 0 in failure.</returns>
		public virtual int SendRequest(int AppId, object rq , bool SignIt)
		{
			try
			{
				SRequest srq = new SRequest();
				srq.AppId = AppId;
				srq.Created = DateTime.Today;
			    srq.Created = DateTime.Now;
			    // Pre-increment, so the first request gets RqId 1, and again 1 after EmptyBuffers.
			    srq.RqId = ++this.m_RqIdCnt;
			    if (SignIt)
			    {
			        // A non-byte[] payload throws here, so the call returns 0 and the RqId already
			        // taken is skipped.
			        srq.SignedData = (byte[]) rq;
   

			        // Queued before the event is raised, so handlers already find the request in
			        // the buffer. A throwing handler makes the call return 0, yet the request
			        // stays queued.
			        this.m_RQ.Add(srq);
			        raise_RequestArrived(this,new CMessageEventArgs((byte[])rq));
			    }
                else
			    {
			        srq.Data = (string) rq;

			        this.m_RQ.Add(srq);
			        raise_RequestArrived(this,new CMessageEventArgs((string)rq));                     
			    }
                
				// Logged only when queueing and all handlers completed without an exception.
				Logging.LoggingHandler.Log("REQUEST /CMessageBroker::SendRequest()/",Logging.LOGCATEGORY.Security,0,Logging.LOGSEVERITY.Informational);
				return 1;
			}
			catch(Exception ex)
			{
				Logging.LoggingHandler.ExceptionLog(ex, default(Logging.EXCEPTIONPOLICY));
				return 0;
			}
		}
		
		/// <summary>
		/// SendResponse is called from the Server side ( responce notification )
		/// </summary>
		/// <returns>1 if OK, 0 if error occured.</returns>
		public virtual int SendResponse(int AppId, string rp)
		{
			try
			{
				SResponse srp = new SResponse();
				srp.Data = rp;
				srp.AppId = AppId;
				srp.Created = DateTime.Today;
				srp.Created = DateTime.Now;
				// Responses are numbered separately from requests, starting at 1.
				srp.RpId = ++this.m_RpIdCnt;
				this.m_RP.Add(srp);
				raise_ResponseArrived(this,new CMessageEventArgs(rp));
				return 1;
			}
			catch(Exception ex)
			{
				Logging.LoggingHandler.ExceptionLog(ex, default(Logging.EXCEPTIONPOLICY));
				return 0;
			}
		}

		#endregion

		#region !!! Misc. staff

		/// <summary>
		///  Resets the buffers, nulls assigned ID's
		/// </summary>
		public void EmptyBuffers()
		{
			this.m_RQ.Empty();
			this.m_RP.Empty();
			// Counters restart, so IDs issued after a reset repeat earlier ones.
			this.m_RqIdCnt = 0;
			this.m_RpIdCnt = 0;
		}

		public System.Collections.IEnumerator GetEnumeratorRQ()
		{
			return this.m_RQ.GetEnumerator();
		}

		public System.Collections.IEnumerator GetEnumeratorRP()
		{
			return this.m_RP.GetEnumerator();
		}

		/// <summary>
		/// Infinite lease.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			// A null lease never expires, so the singleton and its queues stay alive as long as
			// the host runs.
			return null;
		}
		
		#region !!! Pattern methods 
		// Illustrates canonical Dispose pattern:

		protected virtual void Dispose(bool disposing)
		{
			// Buffers are disposed only on the explicit Dispose path.
			if (disposing == true)
			{
				// Dispose managed resources.
				m_RP.Dispose();
				m_RQ.Dispose();
			}
		}

		/// <summary>
		/// Canonical Dispose pattern.
		/// 
		/// </summary>
		public void Dispose() 
		{
			// Clean up all managed and unmanaged resources.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
		#endregion

		#region !!! Outgoing event synchronization
		
		protected void raise_RequestArrived(object value0, CMessageEventArgs value1) 
		{
			// Copying the delegate first means a handler removed after the null check cannot cause
			// a null call.
			MessageBrokerEventHandler handler = RequestArrived;
			if (handler != null) handler(value0, value1);
		}
	
		protected void raise_ResponseArrived(object value0, CMessageEventArgs value1) 
		{
			MessageBrokerEventHandler handler = ResponseArrived;
			if (handler != null) handler(value0, value1);
		}
	
		#endregion

		#region !!! private data

		/// <summary>
		///  Delegate for <seealso cref="RemoteMessageBroker.CMessageBroker"/>
		/// </summary>
		public delegate void MessageBrokerEventHandler(object sender, CMessageEventArgs e);

		/// <summary>
		/// A buffer to contain incoming requests
		/// </summary>
		private CBuffer m_RQ;
	
		/// <summary>
		///A buffer to contain incoming reqnses (same like above)
		/// </summary>
		private CBuffer m_RP;
	
		/// <summary>
		///Auto number generator
		/// </summary>
		private int m_RqIdCnt;
	
		/// <summary>
		/// Auto number generator for Responses
		/// </summary>
		private int m_RpIdCnt;

		#endregion
	}
}
