using System;
using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;

using PhoneCommunicationManager;
using Logging;

//----------------------------CLASS IMPLEMENTATION----------------------------------
namespace PhoneCommunicationManager
{
	/// <summary>
	/// Implements the logic for adding/modifying/removing new phonebookentry into the
	/// system
	/// </summary>
	public class PhoneBookEntryV : EntryDataStore
	{
		public  string				Id;
		public  DefImageType		defImgType;					//this one is for Telephone Type (Mobile, Business, Private)
		public  string				lastName;
		public  string				firstName;
		public  string				business1;					//Phone number if defImgType is type Business
		public  string				business2;					//Phone number if defImgType is type Business
		public  string				mobile;						//Phone number if defImgType is type Mobile
		public  string				privat;						//Phone number if defImgType is type Private
		public  string				address1;
		public  string				address2;
		public  string				company;
		public  string				position;
		public  string				email;
		public  PhoneDataCache.GroupTableRow				groupRow;
		public  bool				voiceRecognition;
		public  PhoneDataCache.ImagesTableRow				imageRow;
		public  string				groupRowId;
		public  string				imageRowId;
		public  string				ExternalID;     //如果得到联系人ID,会赋值（用于和RMB交互）

		public PhoneBookEntryV(
			string Id, 
			DefImageType defImgType, 
			string lastName, 
			string firstName, 
			string business1, 
			string business2, 
			string mobile, 
			string privat, 
			string address1, 
			string address2, 
			string company, 
			string position, 
			string email, 
			PhoneDataCache.GroupTableRow groupRow, 
			bool voiceRecognition, 
			PhoneDataCache.ImagesTableRow imageRow,
			string ExternalID)
		{
			this.Id = Id; 
			this.defImgType = defImgType; 
			this.lastName = lastName; 
			this.firstName = firstName; 
			this.business1 = business1; 
			this.business2 = business2; 
			this.mobile = mobile; 
			this.privat = privat; 
			this.address1 = address1; 
			this.address2 = address2; 
			this.company = company; 
			this.position = position; 
			this.email = email; 
			this.groupRow = groupRow; 
			this.voiceRecognition = voiceRecognition; 
			this.imageRow = imageRow; 
			this.ExternalID   = ExternalID;
		}

		public PhoneBookEntryV(
			string Id, 
			DefImageType defImgType, 
			string lastName, 
			string firstName, 
			string business1, 
			string business2, 
			string mobile, 
			string privat, 
			string address1, 
			string address2, 
			string company, 
			string position, 
			string email, 
			string groupRowId, 
			bool voiceRecognition, 
			string imageRowId,
			string ExternalID)
		{
			this.Id					= Id; 
			this.defImgType			= defImgType; 
			this.lastName			= lastName; 
			this.firstName			= firstName; 
			this.business1			= business1; 
			this.business2			= business2; 
			this.mobile				= mobile; 
			this.privat				= privat; 
			this.address1			= address1; 
			this.address2			= address2; 
			this.company			= company; 
			this.position			= position; 
			this.email				= email; 
			this.voiceRecognition	= voiceRecognition; 
			this.groupRowId			= groupRowId; 
			this.imageRowId			= imageRowId; 
			this.ExternalID   = ExternalID;
		}

		/// <summary>
		///  This method is used to add the data into the data store
		/// </summary>
		public override void AddEntryToDataStore()
		{
			// Get the data cache factory to store the data values
			DataCacheFactory dataCacheFactory = DataCacheFactory.GetDataCacheFactory();

			// Get the corresponding group table row
			PhoneDataCache.GroupTableRow	groupRow	= dataCacheFactory.GetRowFromGroupTableWithUniqueId(this.groupRowId);
			// If the corrsponding row doesnt exist then use zero as an index
			if(groupRow == null)
			{
				// The group passed in is not created on add. A missing group falls back to the row
				// whose unique id is "0", and if that row is missing as well, groupRow stays null.
				groupRow = dataCacheFactory.GetRowFromGroupTableWithUniqueId("0");
			}

			// Get the corresponding image row
			PhoneDataCache.ImagesTableRow	imageRow	= dataCacheFactory.GetRowFromImageTableWithId(this.imageRowId);
			// If the corresponding row doesnt exist then create one
			if(imageRow == null)
			{
				// A missing image row is added with an empty source file, so the contact always
				// points at an image row that exists.
				imageRow	= dataCacheFactory.m_DataSet.ImagesTable.AddImagesTableRow(this.imageRowId, string.Empty);
			}

			// The resolved rows overwrite any rows given to the constructor, so on add only
			// groupRowId and imageRowId are used.
			this.groupRow	= groupRow;
			this.imageRow	= imageRow;

			// Call the method in the data cache factory to add the values
			// into the phonebook maintenane database
			try
			{
				// Only the add call is guarded. Its failures go to a soft log and the method
				// returns normally, while an exception from the group or image lookups above still
				// reaches the caller.
				DataCacheFactory.GetDataCacheFactory().AddRowToPhoneBookMaintenanceTable(this.Id,
					this.defImgType,
					this.lastName,
					this.firstName,
					this.business1,
					this.business2,
					this.mobile,
					this.privat,
					this.address1,
					this.address2,
					this.company,
					this.position,
					this.email,
					this.groupRow,
					this.voiceRecognition,
					this.imageRow,
					this.ExternalID );
			}
			catch(Exception e)
			{
				LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.SOFTLOG);
			}
		}
		
		/// <summary>
		/// Unlike add, a missing group is created here, using groupRowId as both its id and its
		/// unique id. The contact row is looked up by ModifyOldId, so ModifyOldId must hold the
		/// contact's id from before the edit.
		/// </summary>
		public override void ModifyEntryToDataStore()
		{
			// Get the data cache factory object that is used for storing the
			// data values
			DataCacheFactory dcFactory = DataCacheFactory.GetDataCacheFactory();
			
			// Get the corresponding group table row
			PhoneDataCache.GroupTableRow	groupRow	= dcFactory.GetRowFromGroupTableWithUniqueId(this.groupRowId);
			// If the row doesnt exist then add the row.
			if(groupRow == null)
			{
				groupRow	= dcFactory.AddRowToGroupTable(this.groupRowId, string.Empty, this.groupRowId);
			}

			// Get the corresponding image table row
			PhoneDataCache.ImagesTableRow	imageRow	= dcFactory.GetRowFromImageTableWithId(this.imageRowId);
			// If the corresponding row doesnt exist then create one
			if(imageRow == null)
			{
				imageRow	= dcFactory.m_DataSet.ImagesTable.AddImagesTableRow(this.imageRowId, string.Empty);
			}
			this.groupRow	= groupRow;
			this.imageRow	= imageRow;

			// Get the phone book maintenance table row corresponding to the ID
			PhoneDataCache.PhoneBookMaintenanceTableRow	rowPBM	= dcFactory.GetRowFromPhoneBookMaintenanceTableWithId(this.ModifyOldId);

			// BeginEdit is called but EndEdit is not, so the new values stay proposed on the row
			// until the caller ends or cancels the edit.
			rowPBM.BeginEdit();

			// Get the default image table row for the default image type
			string		strTemp		= ((DefImageType)this.defImgType).ToString();
			// The default dial image is looked up by the enum name of defImgType. A name that is
			// missing from _DefImagesCollection gives a failed cast or a null row.
			PhoneDataCache.DefaultDialImagesTableRow		defImageRow	= (PhoneDataCache.DefaultDialImagesTableRow)DataCacheFactory._DefImagesCollection[strTemp];

			// Add this row to the record
			rowPBM.Id						=	this.Id;
			// ExternalID is not copied to the row during a modify; only add passes it through.
			rowPBM.DefaultDialImagesTableRow=	defImageRow;
			rowPBM.LastName					=	this.lastName;
			rowPBM.FirstName				=	this.firstName;
			rowPBM.Business1				=	this.business1;
			rowPBM.Business2				=	this.business2;
			rowPBM.Mobile					=	this.mobile;
			rowPBM.Private					=	this.privat;
			rowPBM.Address1					=	this.address1;
			rowPBM.Address2					=	this.address2;
			rowPBM.Company					=	this.company;
			rowPBM.Position					=	this.position;
			rowPBM.Email					=	this.email;
			rowPBM.GroupTableRow			=	this.groupRow;
			rowPBM.VoiceRecognition			=	this.voiceRecognition;
			rowPBM.ImagesTableRow			=	this.imageRow;
		}

		/// <summary>
		/// Removing a contact has no effect on the cache.
		/// </summary>
		public override void RemoveEntryFromDataStore() {}

	}
}
