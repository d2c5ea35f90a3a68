using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using Logging;

namespace MailSynch
{
	public partial class OutlookSynch : CommonMailSynch
	{
		///////////////////////////////////////////////////
		// opens outlook, its MAPI namespace and the contact folder
		///////////////////////////////////////////////////
		public override void OpenAccess()
		{
			try
			{
				if (olApp == null)
					olApp = new Outlook.Application();
				if (olNS == null)
					olNS = olApp.GetNamespace("MAPI");
				if (olContactFolder == null)
					olContactFolder = GetFolder();
				Logging.LoggingHandler.Log("OpenAccess(): Outlook " + olApp.Version + " opened.", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.INFO);
			}
			catch (Exception exc)
			{
				LoggingHandler.ExceptionLog(exc);
			}
		}	// OpenAccess

		// Outlook counts as installed when its application object can be made; the version is read
		// once and kept.
		public override bool IsInstalled
		{
			get
			{
				if (outlookVersion == null)
				{
					try
					{
						outlookVersion = (olApp != null ? olApp : new Outlook.Application()).Version;
						outlookVersionNumber = outlookVersion.Split('.')[0];
					}
					catch (Exception)
					{
						return false;
					}
				}
				return true;
			}
		}

		//////////////////////////////////////////////////////
		// loads the contacts of the contact folder into the mail cache
		// returns the number of cached contacts, -1 on failure
		/////////////////////////////////////////////////////
		public override int LoadMailCache(BackgroundWorker worker)
		{
			int nItems;

			Logging.LoggingHandler.Log("LoadMailCache() started.", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.INFO);
			if (olNS == null)
				OpenAccess();
			if (olContactFolder == null && olNS != null)
				olContactFolder = GetFolder();
			nItems = LoadMailCacheFromFolder(olContactFolder, worker);
			Logging.LoggingHandler.Log("LoadMailCache() completed: " + nItems, LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.INFO);
			return nItems;
		}	// LoadMailCache

		// loads the mail cache from the contact folder of the given name, the configured folder
		// when no name is given
		public override int LoadMapiExCache(string folderName)
		{
			Outlook.MAPIFolder folder = null;

			if (olNS == null)
				OpenAccess();
			if (olNS == null)
				return -1;
			try
			{
				if (folderName == null || folderName.Length == 0)
					folder = GetFolder();
				else
				{
					foreach (Outlook.MAPIFolder iFolder in EnumerateFolders(null))
					{
						if (iFolder.Name == folderName)
						{
							folder = iFolder;
							break;
						}
					}
				}
			}
			catch (Exception exc)
			{
				LoggingHandler.ExceptionLog(exc);
				return -1;
			}
			return LoadMailCacheFromFolder(folder, null);
		}	// LoadMapiExCache

		private int LoadMailCacheFromFolder(Outlook.MAPIFolder folder, BackgroundWorker worker)
		{
			Outlook.Items olItems;
			Outlook.ContactItem olContact;
			object olItem;
			int nItems, idx = 0;

			if (folder == null)
			{
				Logging.LoggingHandler.Log("LoadMailCache(): contact folder is NULL", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.ERROR);
				return -1;
			}
			try
			{
				mMailCache.ClearMailCache();
				// an own Items collection, so GetNextContact's iteration is left alone
				olItems = folder.Items;
				nItems = olItems.Count;
				for (olItem = olItems.GetFirst(); olItem != null; olItem = olItems.GetNext())
				{
					idx++;
					olContact = olItem as Outlook.ContactItem;
					// Only phone book entries are cached: contacts with the phone book category or
					// with no category at all (as SetPBEUniqueIdByEntryId decides).
					if (olContact != null && (olContact.Categories == null || olContact.Categories.Contains(SIEMENS_PHONE_BOOK_ENTRY)))
						mMailCache.AddEntryToCache(MappingMSOContactToOCE(olContact));
					if (worker != null && worker.WorkerReportsProgress)
						worker.ReportProgress(idx * 100 / nItems, "GUIActMsgOutlookCache");
				}
			}
			catch (Exception exc)
			{
				LoggingHandler.ExceptionLog(exc);
				return -1;
			}
			return mMailCache.Count;
		}	// LoadMailCacheFromFolder

		//////////////////////////////////////////////////////
		// writes the mail cache to outlook: entries with an EntryId update their contact,
		// the others are added as new contacts when doAppend is set
		// returns the number of contacts written, -1 on failure
		/////////////////////////////////////////////////////
		public override int SaveMailCache(BackgroundWorker worker, bool doAppend)
		{
			MailCacheEntry oce;
			PhoneBookEntry pbe;
			int nItems, idx = 0, nSaved = 0;

			Logging.LoggingHandler.Log("SaveMailCache() started.", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.INFO);
			if (olNS == null)
				OpenAccess();
			if (olNS == null)
				return -1;
			try
			{
				nItems = mMailCache.Count;
				mMailCache.Reset();
				while (mMailCache.MoveNext())
				{
					idx++;
					oce = (MailCacheEntry)mMailCache.Current;
					if (oce.EntryId != null && oce.EntryId.Length > 0)
					{
						if (UpdadeContact(oce.UniqueId, null, oce.EntryId, oce))
							nSaved++;
					}
					else if (doAppend)
					{
						pbe = MappingOCEToPBE(oce);
						if (pbe != null && AddNewContact(ref pbe))
						{
							// the new contact's EntryID goes back into the cache entry
							oce.EntryId = pbe.EntryID;
							oce.keyEntryIdHash = HashEntryId(pbe.EntryID);
							SetPBECategory(pbe.EntryID);
							nSaved++;
						}
					}
					if (worker != null && worker.WorkerReportsProgress)
						worker.ReportProgress(idx * 100 / nItems, "GUIActMsgOutlookWriteCache");
				}
			}
			catch (Exception exc)
			{
				LoggingHandler.ExceptionLog(exc);
				return -1;
			}
			Logging.LoggingHandler.Log("SaveMailCache() completed: " + nSaved, LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.INFO);
			return nSaved;
		}	// SaveMailCache

		//////////////////////////////////////////////////////
		// finds the outlook contact by its EntryID (ExternalID), else by the unique id,
		// maps the cache entry (or, without one, the pbe) onto it and saves it
		/////////////////////////////////////////////////////
		public override bool UpdadeContact(string UniqueId, PhoneBookEntry pbe, string ExternalID, MailCacheEntry oce)
		{
			Outlook.ContactItem olContact = null;

			if (olNS == null)
				return false;
			try
			{
				if (ExternalID != null && ExternalID.Length > 0)
				{
					try
					{
						olContact = (Outlook.ContactItem)olNS.GetItemFromID(ExternalID, null);
					}
					catch (COMException exc)
					{
						LoggingHandler.ExceptionLog(exc);
					}
				}
				if (olContact == null && UniqueId != null && UniqueId.Length > 0)
				{
					if (olContactFolder == null)
						olContactFolder = GetFolder();
					olContact = (Outlook.ContactItem)olContactFolder.Items.Find(string.Format("[UniqueId]=\"{0}\"", UniqueId));
				}
				if (olContact == null)
					return false;

				if (oce != null)
					olContact = MappingOCEToMSOContact(olContact, oce);
				else
					olContact = MappingPBEToMSOContact(olContact, pbe);
				if (olContact == null)
					return false;
				olContact.Save();
			}
			catch (Exception exc)
			{
				LoggingHandler.ExceptionLog(exc);
				return false;
			}
			return true;
		}	// UpdadeContact

		//Map outlook contact to osm contact; null (end of the items) gives null
		public PhoneBookEntry MappingMSOContactToPBE(Outlook.ContactItem olContact)
		{
			if (olContact == null)
				return null;
			return MappingOCEToPBE(MappingMSOContactToOCE(olContact));
		}

		//Map outlook contact to a mail cache entry, its keys filled as the comparison needs them
		private MailCacheEntry MappingMSOContactToOCE(Outlook.ContactItem olContact)
		{
			MailCacheEntry oce = new MailCacheEntry();
			Outlook.UserProperty olCustomProperty;

			oce.EntryId = olContact.EntryID;
			oce.keyEntryIdHash = HashEntryId(olContact.EntryID);
			olCustomProperty = olContact.UserProperties.Find("UniqueId");
			if (olCustomProperty != null && olCustomProperty.Value != null)
				oce.UniqueId = olCustomProperty.Value.ToString();

			oce.LastName = olContact.LastName;
			oce.FirstName = olContact.FirstName;
			oce.Company = olContact.CompanyName;
			oce.JobTitle = olContact.JobTitle;
			oce.BusinessPhone = olContact.BusinessTelephoneNumber;
			oce.BusinessPhone2 = olContact.Business2TelephoneNumber;
			oce.MobilePhone = olContact.MobileTelephoneNumber;
			oce.HomePhone = olContact.HomeTelephoneNumber;
			oce.BusinessAddress = olContact.BusinessAddress;
			oce.BusinessAddressStreet = olContact.BusinessAddressStreet;
			oce.BusinessAddressPostalCode = olContact.BusinessAddressPostalCode;
			oce.BusinessAddressCity = olContact.BusinessAddressCity;
			oce.BusinessAddressState = olContact.BusinessAddressState;
			oce.BusinessAddressCountry = olContact.BusinessAddressCountry;
			oce.BusinessAddressPOBox = olContact.BusinessAddressPostOfficeBox;
			oce.Email = prospectForEmail(olContact.Email1Address, olContact.Email1DisplayName);
			oce.Email2 = prospectForEmail(olContact.Email2Address, olContact.Email2DisplayName);
			oce.Email3 = prospectForEmail(olContact.Email3Address, olContact.Email3DisplayName);
			oce.LastModificationTime = olContact.LastModificationTime;

			// key forms as preprocessPhonebookEntry makes them of a phone book entry
			oce.keyLastName = MailCacheEntry.preprocessKey(oce.LastName, 30);
			oce.keyFirstName = MailCacheEntry.preprocessKey(oce.FirstName, 30);
			oce.keyJobTitle = MailCacheEntry.preprocessKey(oce.JobTitle, 30);
			oce.keyCompany = MailCacheEntry.preprocessKey(oce.Company, 40);
			oce.keyEmail = MailCacheEntry.preprocessKey(oce.Email, 35);
			oce.keyEmail2 = MailCacheEntry.preprocessKey(oce.Email2, 35);
			oce.keyEmail3 = MailCacheEntry.preprocessKey(oce.Email3, 35);
			oce.keyEmailSelected = MailCacheEntry.preprocessKey(oce.EmailSelected, 35);
			oce.keyBusinessPhone = MailCacheEntry.removeSpecialCharsInKey(MailCacheEntry.preprocessKey(oce.BusinessPhone, 50));
			oce.keyBusinessPhone2 = MailCacheEntry.removeSpecialCharsInKey(MailCacheEntry.preprocessKey(oce.BusinessPhone2, 50));
			oce.keyMobilePhone = MailCacheEntry.removeSpecialCharsInKey(MailCacheEntry.preprocessKey(oce.MobilePhone, 50));
			oce.keyHomePhone = MailCacheEntry.removeSpecialCharsInKey(MailCacheEntry.preprocessKey(oce.HomePhone, 50));
			return oce;
		}	// MappingMSOContactToOCE

		// a character that may stand in an e-mail address
		private bool isAllowedEmailChar(ref string subItem)
		{
			char c = subItem[0];
			return char.IsLetterOrDigit(c) || "@.-_+".IndexOf(c) >= 0;
		}
	}
}
