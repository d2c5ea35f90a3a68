using System;

namespace RemoteMessageBroker
{
	/// <summary>
	/// Exactly one of Data or SignedData is set, chosen by SignIt; the other stays null.
	/// </summary>
	public struct SRequest
	{
		public int RqId;
		public int AppId;
		public string Data;
        public byte[] SignedData;
		public DateTime Created;
	}
	
	/// <summary>
	/// RpId comes from a counter separate from RqId, so the two can match.
	/// </summary>
	public struct SResponse
	{
		public int RpId;
		public int AppId;
		public string Data;
		public DateTime Created;
	}

	/// <summary>
	/// Interface of the message broker.
	/// Provides basic remoting funcionality.
	/// </summary>
	public interface IMessageBroker
	{
		///Called from the Client side.
		///<returns>The remote object request count</returns>
		int SendRequest(int AppId, object rq, bool SignIt); 

		///Called from the Server side.
		///<returns>The remote object response count</returns>
		int SendResponse(int AppId, string rp); 

		/// returns the requested pattern
		SRequest GetRequest();

		/// returns the requested pattern
		SResponse GetResponse();

	}//interface

	public delegate void MessageDeliveredEventHandler(string s);

} //namespace
