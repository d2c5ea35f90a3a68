using System;
using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;

//------------------------------------------------------------------------------
//  PURPOSE :
//      The following class implements for the Basic data items logic.
//---------------------------------- IMPORTS -----------------------------------
#region Imports

using PhoneCommunicationManager;
using Logging;

#endregion	

//----------------------------CLASS IMPLEMENTATION----------------------------------
namespace PhoneCommunicationManager
{
	/// <summary>
	/// Base class for viewing data items for each entry
	/// </summary>
	public abstract class EntryDataStore
	{
		/// <summary>
		/// Holds the identifier the entry had before an edit. While it is null the entry counts as
		/// new, and a non-null value makes DataStoreNeedsModification return true.
		/// </summary>
		private string     _OldId;


		/// <summary>
		/// This method hasto be defined by all the dericed types to 
		/// update the data into backend database
		/// </summary>
		public abstract void ModifyEntryToDataStore();      
		/// <summary>
		/// This method hasto be defined by all the dericed types to 
		/// add the data into backend database
		/// </summary>
		public abstract void AddEntryToDataStore();
		/// <summary>
		/// This method hasto be defined by all the dericed types to 
		/// remove the data from  backend database
		/// </summary>
		public abstract void RemoveEntryFromDataStore();
      
		/// <summary>
		/// Get/Set the property
		/// </summary>
		public String ModifyOldId
		{
			get { return  _OldId; }
			set { _OldId = value; }
		}

		/// <summary>
		/// Holds whether this entry has been removed; each entry keeps its own value.
		/// </summary>
		private bool removed = false ;
		public bool Removed
		{
			get { return removed; } 
			set { removed = value; }
		}
        
		/// <summary>
		/// Checks to see of the datastore needs any modification
		/// </summary>
		/// <returns>Returns whether data store needs modification</returns>
		public bool DataStoreNeedsModification()
		{
			// Only null counts here, so an empty string still means the entry needs modification.
			if( _OldId != null)
			{
				return true;
			}
			return false;
		}
	}
}
