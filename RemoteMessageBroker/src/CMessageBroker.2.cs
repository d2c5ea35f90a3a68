using System;

namespace RemoteMessageBroker
{
	/// <summary>
	/// The rest of the broker: taking requests and responses out of its queues.
	/// </summary>
	public partial class CMessageBroker
	{
		/// <summary>
		/// Takes the oldest request out of the request buffer; an empty request when there is none.
		/// </summary>
		public virtual SRequest GetRequest()
		{
			object rq = this.m_RQ.Get();
			return rq == null ? new SRequest() : (SRequest)rq;
		}

		/// <summary>
		/// Takes the oldest response out of the response buffer; an empty response when there is none.
		/// </summary>
		public virtual SResponse GetResponse()
		{
			object rp = this.m_RP.Get();
			return rp == null ? new SResponse() : (SResponse)rp;
		}
	}
}
