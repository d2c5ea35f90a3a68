using System;
using System.Collections;

namespace RemoteMessageBroker
{
	/// <summary>
	/// Buffer class. Implements FIFO priciple. All standard implementation 
	/// 
	/// </summary>
	[Serializable]
	public class CBuffer : IDisposable
	{
		/// <summary>
		/// Holds items in arrival order; any object, including null, is accepted.
		/// </summary>
		private Queue m_Buff;

		/// <summary>
		/// Standard c'tor.
		/// </summary>
		public CBuffer()
		{
			m_Buff = new Queue();
		}

		///<summary>
		/// The method that returns an enumerator ( just a Queue enumerator)
		///</summary>
		public virtual IEnumerator GetEnumerator()
		{
			// The enumerator runs over the live queue, so adding or removing items while
			// enumerating makes it throw.
			return m_Buff.GetEnumerator();
		}

		/// <summary>
		/// Adds new item to the buffer (very well suitable for this reason).
		/// </summary>
		public int Add(object value)
		{
			try
			{
				m_Buff.Enqueue(value);
			}
			catch(Exception ex)
			{
				Logging.LoggingHandler.ExceptionLog(ex, default(Logging.EXCEPTIONPOLICY));
				return -1;
			}
			// Count after enqueueing, so the first item returns 1; -1 signals that the enqueue
			// failed.
			return m_Buff.Count;
		}
		/// <summary>
		/// Gets the top-list value from the buffer.
		/// </summary>
		public object Get()
		{
			try
			{
				// Dequeue on an empty queue throws, which lands in the catch and returns null.
				return m_Buff.Dequeue();
			}
			catch(Exception ex)
			{
				Logging.LoggingHandler.ExceptionLog(ex, default(Logging.EXCEPTIONPOLICY));
				return null;
			}
		}
		/// <summary>
		///  Empties the buffer.
		/// </summary>
		public void Empty()
		{
			try
			{
				m_Buff.Clear();
			}
			catch(Exception ex)
			{
				Logging.LoggingHandler.ExceptionLog(ex, default(Logging.EXCEPTIONPOLICY));
			}
		}



		#region !!! IDisposable support

		///<summary>
		/// Dispos funcionality.
		///</summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		#endregion




	}
}
