/*
 * Carries one group's id, source file and unique id and writes them into the shared group table
 * reached through DataCacheFactory.GetDataCacheFactory(). Adding passes the three values straight
 * through. Modifying finds the row by ModifyOldId, so that property must be set first. Removing
 * finds the row by the current id and deletes it.
 */
using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;

using PhoneCommunicationManager;
using Logging;

//----------------------------CLASS IMPLEMENTATION----------------------------------
namespace PhoneCommunicationManager
{
	/// <summary>
	/// Implements the logic for adding/modifying/removing new group entry into the
	/// system
	/// </summary>
	public class GroupEntryV : EntryDataStore
	{
		public string				id;
		public string				fileLink;
		public string				uniqueid;

		#region Constructor
		public GroupEntryV(string id, string fileLink, string uniqueid)
		{
			this.id			= id;
			this.fileLink	= fileLink;
			this.uniqueid	= uniqueid;
		} 
		#endregion

		public override void AddEntryToDataStore()
		{
			DataCacheFactory.GetDataCacheFactory().AddRowToGroupTable(this.id, this.fileLink, this.uniqueid);
		}

		public override void ModifyEntryToDataStore()
		{
			// Looks the row up by the old id, not the new one, so a changed id still finds the
			// existing row.
			PhoneDataCache.GroupTableRow	groupRow	= DataCacheFactory.GetDataCacheFactory().GetRowFromGroupTableWithId(this.ModifyOldId);

			groupRow.BeginEdit();
			groupRow.Id			= this.id;
			groupRow.SourceFile	= this.fileLink;
			groupRow.UniqueId	= this.uniqueid;
		}
		
		public override void RemoveEntryFromDataStore()
		{
			PhoneDataCache.GroupTableRow	groupRow	= DataCacheFactory.GetDataCacheFactory().GetRowFromGroupTableWithId(this.id);
			groupRow.BeginEdit();
			groupRow.Delete();
		}

	}
}
