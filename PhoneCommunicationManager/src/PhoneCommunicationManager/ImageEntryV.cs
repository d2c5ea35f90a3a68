/*
 * Carries one image's id and source file and writes them into the images table of the shared data
 * set. Adding inserts a row directly through the typed table. Modifying finds the row by
 * ModifyOldId, which must be set first, and rewrites both columns. Removing finds the row by the
 * current id and deletes it.
 */
using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;

using PhoneCommunicationManager;
using Logging;

//----------------------------CLASS IMPLEMENTATION----------------------------------
namespace PhoneCommunicationManager
{
	/// <summary>
	/// Implements the logic for adding/modifying/removing new image entry into the
	/// system
	/// </summary>
	public class ImageEntryV : EntryDataStore
	{
		public string				id;
		public string				fileLink;

		#region Constructor
		public ImageEntryV(string id, string fileLink)
		{
			this.id = id;
			this.fileLink = fileLink;
		}
		#endregion

		public override void AddEntryToDataStore()
		{
			string		imageEntryID		= this.id;
			string		imageEntryFileLink	= this.fileLink;

			DataCacheFactory.GetDataCacheFactory().m_DataSet.ImagesTable.AddImagesTableRow(imageEntryID, imageEntryFileLink);
		}

		public override void ModifyEntryToDataStore()
		{
			// Keyed by the old id so that a renamed image still updates its original row.
			PhoneDataCache.ImagesTableRow	imagesRow	= DataCacheFactory.GetDataCacheFactory().GetRowFromImageTableWithId(this.ModifyOldId);

			imagesRow.BeginEdit();
			imagesRow.Id			= this.id;
			imagesRow.SourceFile	= this.fileLink;
		}

		public override void RemoveEntryFromDataStore()
		{
			PhoneDataCache.ImagesTableRow	imagesRow	= DataCacheFactory.GetDataCacheFactory().GetRowFromImageTableWithId(this.id);

			imagesRow.BeginEdit();
			imagesRow.Delete();
		}
	}
}
