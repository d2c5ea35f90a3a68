using System;


namespace SolbeTix
{
	/// <summary >
	/// DordeRixManagerEventArg is the data class for the
	/// DordeRixManager's.ENBWRITE_Finished event.
	/// </summary>
	public class DordeRixManagerEventArg : EventArgs
	{
		/// <summary>
		/// Initialize a new instance of the DordeRixManagerEventArg
		/// </summary>
		public DordeRixManagerEventArg(OSM_EVENTSOURCE source, OSM_EVENTREASON reason, object obj, ref bool cancel)
		{
			this.EventSource = source;
			this.EventReason = reason;
			this.m_dataObject = obj;
			// Although cancel is passed by ref, only its current value is copied, so setting
			// Cancel later never changes the caller's variable; callers must read Cancel back from
			// this instance.
			this.m_Cancel = cancel;
		}

		/// <summary>
		/// Initialize a new instance of the DordeRixManagerEventArg
		/// </summary>
		public DordeRixManagerEventArg(OSM_EVENTSOURCE source, OSM_EVENTREASON reason, object obj)
		{
			// This overload and the shorter ones leave Cancel false, and DataObject null when no
			// object is passed.
			this.EventSource = source;
			this.EventReason = reason;
			this.m_dataObject = obj;
		}

		/// <summary>
		/// Initialize a new instance of the DordeRixManagerEventArg
		/// </summary>
		public DordeRixManagerEventArg(OSM_EVENTSOURCE source, OSM_EVENTREASON reason)
		{
			// With the parameterless constructor, EventSource and EventReason also keep their enum
			// default values.
			this.EventSource = source;
			this.EventReason = reason;
		}

		/// <summary>
		/// Initialize a new instance of the DordeRixManagerEventArg
		/// </summary>
		public DordeRixManagerEventArg()
		{
		}
#region EventArgs
		
		/// <summary>
		/// Gets or Sets the EventSource
		/// </summary>
		public virtual OSM_EVENTSOURCE EventSource
		{
			get
			{
				return this.m_EventSource;
			}
			set
			{
				this.m_EventSource = value;
			}
		}
		/// <summary>
		/// Gets or Sets the EventReason
		/// </summary>
		public virtual OSM_EVENTREASON EventReason
		{
			get
			{
				return this.m_EventReason;
			}
			set
			{
				this.m_EventReason = value;
			}
		}

		/// <summary>
		/// Gets or Sets the DataObject
		/// </summary>
		public virtual object DataObject
		{
			get
			{
				return this.m_dataObject;
			}
			set
			{
				this.m_dataObject = value;
			}
		}
		/// <summary>
		/// Gets or Sets the Cancel
		/// </summary>
		public virtual bool Cancel
		{
			get
			{
				return this.m_Cancel;
			}
			set
			{
				this.m_Cancel = value;
			}
		}
		/// <summary>
		/// Represents the method that will handle the
		/// events that carry an DordeRixManagerEventArg.
		/// </summary>
		/// <param name="sender">The sender of the EventHandler</param>
		/// <param name="e">An DordeRixManagerEventArg that contains the event data.</param>
		public delegate void DordeRixManagerEventArg_EventHandler(object sender, ref DordeRixManagerEventArg e);
		// Member Fields
		private OSM_EVENTSOURCE m_EventSource;
		private OSM_EVENTREASON m_EventReason;
		private object m_dataObject; // beliebiges Objekt
		private bool m_Cancel; // abbrechen wenn das Event vom Subscriber auf @true gesetzt wird
#endregion
	}

	/// <summary>
	/// Holds one busy flag per operation as plain public fields. Every flag starts false and
	/// nothing here resets it, so a flag stays set until it is assigned false again.
	/// </summary>
	public class OSM_BACKGROUNDWORKER_ISBUSY
	{
		public OSM_BACKGROUNDWORKER_ISBUSY()
		{
		}
		
		public bool FILLDATA = false;
		
		public bool SAVE = false;
		
		public bool SAVEALL = false;
		
		public bool SYNCHUNIQUEIDS = false;
		
		public bool SYNCOUTLOOKTOPHONE = false;
		
		public bool SYNCOUTLOOKTOPHONE_STEP0 = false;
		
		public bool SYNCPHONETOOUTLOOK = false;
		
		public bool SYNCPHONETOOUTLOOK_STEP0 = false;
		
		public bool SYNCBOTH = false;
		
		public bool SYNCBOTH_STEP0 = false;
		
		public bool SYNCBOTH_STEP1 = false;
		
		public bool SYNCBOTH_STEP2 = false;
		
		public bool IMPORTCSV = false;
		
		public bool EXPORTCSV = false;
		
		public bool BACKUP = false;
		
		public bool RESTORE = false;
		
		public bool SAVECANON = false;
	}

}
