/*
 * Keeps an Outlook contacts folder in step with phone-book entries through the Outlook COM object
 * model, and converts between Outlook contacts, mail-cache entries and phone-book entries. The
 * folder to work on is resolved lazily by GetFolder from a stored folder id, falling back to the
 * default Contacts folder, and cached in olContactFolder; GetFirstContact and GetContactCount fill
 * olContactFolderItems, which GetNextContact then walks. Phone-book entries store addresses as
 * keyword-prefixed, separator-terminated pairs cut to 40 characters, and MappingPBEToMSOContact
 * parses those pairs back into Outlook address fields. Contacts are tagged with a "UniqueId" user
 * property, which FindContactByUID searches on. CloseAccess must run last: it releases every COM
 * reference and clears the fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OsmRegistry;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Collections;
using System.Runtime.InteropServices;
using Logging;

namespace MailSynch 
{
	public partial class OutlookSynch: CommonMailSynch
	{
		/// <summary>
		/// Outlook application object; MappingContactToPBEFromFile creates it itself when it is
		/// still null.
		/// </summary>
		private Outlook.Application olApp = null;
		/// <summary>
		/// MAPI namespace used for id lookups, folder picking and default-folder access; most
		/// methods return false, null or -1 when it is null.
		/// </summary>
		private Outlook.NameSpace olNS = null;
		/// <summary>
		/// Working contacts folder, filled lazily by GetFolder on first use and kept until
		/// CloseAccess clears it.
		/// </summary>
		private Outlook.MAPIFolder olContactFolder = null;
		/// <summary>
		/// Item collection of the working folder; GetFirstContact and GetContactCount replace it,
		/// so calling either in the middle of an enumeration changes the collection GetNextContact
		/// continues on.
		/// </summary>
		private Outlook.Items olContactFolderItems = null;

		private string outlookVersionNumber;
		private string outlookVersion;

		/////////////////////////////////////////////////////////////////////
		// if e-mail address is given use it, else parse email adress from DisplayName
		/////////////////////////////////////////////////////////////////////
		private string prospectForEmail(string address, string displayName)
		{
			// if address has an @ character, then we probably have a email address
			// use it for lookup
			if (address != null && address.Contains("@"))
				return address;

			// if there is no address is not suitable for email, search for one in DisplayName
			if (displayName != null && displayName.Contains("@"))
			{
				// Only the first '@' is used. The scan runs outward from it in both directions for
				// as long as isAllowedEmailChar accepts each single character.
				int indexAt = displayName.IndexOf('@');
				int begin;
				int end;
				string subItem;
				// go right
				for (end = indexAt + 1; end < displayName.Length; end++)
				{
					// end stops on the first rejected character, which Substring then leaves out;
					// if none is rejected, end reaches displayName.Length.
					subItem = displayName.Substring(end, 1);
					if (isAllowedEmailChar(ref subItem) == false)
						break;
				}
				// go left
				for (begin = indexAt - 1; begin >= 0; begin--)
				{
					subItem = displayName.Substring(begin, 1);
					if (isAllowedEmailChar(ref subItem) == false)
					{
						// Steps back onto the last accepted character. Example: with '@' at 5 and
						// the first rejected characters at 2 and 8, begin ends at 3 and end at 8,
						// so Substring(3, 5) returns the characters at positions 3 through 7.
						begin++;
						break;
					}
				}
				// If every character left of '@' is accepted, the loop exits with begin at -1, and
				// this clamps it to the start of the string.
				if (begin < 0) begin = 0;
				return displayName.Substring(begin, end - begin);
			}

			// Neither value contains '@', so the address is returned unchanged, or an empty string
			// if it is null.
			return (address == null ? "" : address);

		}


        ///////////////////////////////////////////////////
        // if not called, outlook keeps hanging after app close
        ///////////////////////////////////////////////////
        public override void CloseAccess()
		{
			// Items and folder references are released before the namespace and application, and
			// the namespace is logged off before it is released. Only COM objects are released (the
			// Outlook stand-in's are plain objects).
			if (olContactFolder != null && Marshal.IsComObject(olContactFolder))
				Marshal.FinalReleaseComObject(olContactFolder);
			if (olContactFolderItems != null && Marshal.IsComObject(olContactFolderItems))
				Marshal.FinalReleaseComObject(olContactFolderItems);
			if (olNS != null)
			{
				// Logoff is called before the namespace's COM reference is dropped, because it
				// needs a live object.
				olNS.Logoff();
				if (Marshal.IsComObject(olNS))
					Marshal.FinalReleaseComObject(olNS);
			}
			if (olApp != null && Marshal.IsComObject(olApp))
				Marshal.FinalReleaseComObject(olApp);

			// Clearing the fields makes later calls rebuild their state through the lazy GetFolder
			// paths and null checks.
			olContactFolder		= null;
			olContactFolderItems = null;
			olNS				= null;
			olApp				= null;

		}	// close access ( not) needed

		/// <summary>
		/// Walks the folder tree depth first and returns a flat list of contact folders, each
		/// parent ahead of its subfolders. A null argument starts at the namespace's top-level
		/// stores, so olNS must be open in that case.
		/// </summary>
		public override ArrayList EnumerateFolders(Outlook.Folders folders)
		{
			Outlook.MAPIFolder folder;
			ArrayList folderList = new ArrayList();
			if (folders == null)
				folders = olNS.Folders;
			foreach (object iFolder in folders)
			{
				folder = (Outlook.MAPIFolder)iFolder;
				if (folder == null)
					Logging.LoggingHandler.Log("OutlookSynch::EnumerateFolders: folder NULL.", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.ERROR);
				else
				{
					// A folder is listed when its default item type is contact. Its subfolders are
					// still searched, so contact folders nested under any folder that is not a
					// post folder are found as well.
					if (folder.DefaultItemType == Outlook.OlItemType.olContactItem)
						folderList.Add(folder);
					if (folder.Folders != null && folder.DefaultItemType != Outlook.OlItemType.olPostItem)
						folderList.AddRange(EnumerateFolders(folder.Folders));
				}
			}
			return folderList;
		}	// EnumerateFolders

		public override string SelectFolder()
		{
			string folderEntryID;
			Outlook.MAPIFolder folder;
			// PickFolder returns null when the user cancels, and then null is returned as the id.
			folder = olNS.PickFolder();
			folderEntryID = (folder == null) ? null : folder.EntryID;
			return folderEntryID;
		}

		public override Outlook.MAPIFolder GetFolder()
		{
			string folderEntryID;
			Outlook.MAPIFolder folder;
			// The stored EntryID of the folder the user chose; it is missing until one has been
			// saved.
			folderEntryID = (string)OsmRegistry.Registry.getValue("ContactFolder", RegistrySection.OUTLOOK);
			if (folderEntryID == null)
			{
				return olNS.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
			}
			try
			{
				// A stored id that no longer resolves, for example because the folder was deleted,
				// raises COMException and falls back to the default Contacts folder below.
				folder = olNS.GetFolderFromID(folderEntryID, null);
			}
			catch (COMException)
			{
				return olNS.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
			}
			return folder;
		}

		public override void ClearMailCache()
		{
			Logging.LoggingHandler.Log("ClearMailCache() started.", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.INFO);
			mMailCache.ClearMailCache();
			Logging.LoggingHandler.Log("ClearMailCache() completed.", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.INFO);
		}

		/// <summary>
		/// Returns the item count of the working folder, or -1 when the namespace, folder or items
		/// are missing or any call throws. It also reassigns olContactFolderItems as a side effect.
		/// </summary>
		public override int GetContactCount()
		{
			int nItems;

			try
			{
				if (olNS == null)
				{
					Logging.LoggingHandler.Log("GetContactCount(): olNS is NULL", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.ERROR);
					return -1;
				}

				if (olContactFolder == null)
					olContactFolder = GetFolder();
				if (olContactFolder == null)
				{
					Logging.LoggingHandler.Log("GetContactCount(): olContactFolder is NULL", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.ERROR);
					return -1;
				}
				olContactFolderItems = olContactFolder.Items;
				if (olContactFolderItems == null)
				{
					Logging.LoggingHandler.Log("GetContactCount(): olContactFolderItems is NULL", LOGCATEGORY.OUTLOOK, 0, LOGSEVERITY.ERROR);
					return -1;
				}
				// Count covers every item in the folder, distribution lists included, while
				// GetFirstContact and GetNextContact skip items that are not contacts.
				nItems = olContactFolderItems.Count;
			}
			catch (Exception exc)
			{
				LoggingHandler.ExceptionLog(exc);
				return -1;
			}
			return nItems;
		}

		public override bool SetPBECategory(string EntryId)
		{
			Outlook.ContactItem			olContact;
			string						olCategory;
			Exception					exc = null;
			
			if (olNS == null)
				return false;
			try
			{
				// A failed lookup, or an item that is not a contact and so fails the cast, throws
				// into the catch below and yields false.
				olContact = (Outlook.ContactItem)olNS.GetItemFromID(EntryId, null);
				if (olContact == null)
					return false;

				//category support no category field support
				olCategory = olContact.Categories;
				// Categories is a semicolon-separated list. For example "Work" becomes "Work;"
				// followed by the phone-book category constant, and a null list becomes the
				// constant alone.
				if (olCategory == null)
					olContact.Categories = SIEMENS_PHONE_BOOK_ENTRY;
				else
				{
					// A substring test, so any existing category text that contains the constant
					// counts as already tagged and nothing is saved twice.
					if (olCategory.Contains(SIEMENS_PHONE_BOOK_ENTRY) == false)
						olContact.Categories = olCategory + ";" + SIEMENS_PHONE_BOOK_ENTRY;
				}
				olContact.Save();
			}
			catch (System.Exception exception1)
			{
				exc = exception1;
				Logging.LoggingHandler.ExceptionLog(exc);
				return false;
			}

			return true;

		}	// setPBECategory

		public override bool SetPBEUniqueIdByEntryId(string EntryId, string UniqueID)
		{
			Outlook.ContactItem			olContact = null;
			string						olCategory = null;
			bool						HasPBECategory = false;
			Outlook.UserProperty		olCustomProperty = null;
			Exception					exc = null;

			if (olNS == null)
				return false;
			try
			{
				olContact = (Outlook.ContactItem)olNS.GetItemFromID(EntryId, null);
				if (olContact == null)
					return false;

				olCategory = olContact.Categories;
				// A contact with no categories at all is treated like one carrying the phone-book
				// category, so it receives the id too; a contact with other categories only
				// returns false and is left unchanged.
				if (olCategory == null)
					HasPBECategory = true;
				else if (olCategory.Contains(SIEMENS_PHONE_BOOK_ENTRY))
					HasPBECategory = true;
				else
					HasPBECategory = false;

				if (HasPBECategory == true)
				{
					// Writes the id into the same "UniqueId" user property that FindContactByUID
					// filters on.
					olCustomProperty = olContact.UserProperties.Add("UniqueId",
						Outlook.OlUserPropertyType.olText,
						Outlook.OlDefaultFolders.olFolderContacts,
						Outlook.OlUserPropertyType.olText);
					olCustomProperty.Value = UniqueID;
					olContact.Save();
				}
				else
					return false;
			}
			catch (Exception exception1)
			{
				exc = exception1;
				LoggingHandler.ExceptionLog(exc);
				return false;
			}
			return true;
		}	// add OSM unique id

		//////////////////////////////////////////////////////
		// maps pbe contact into outlook contact
		// saves outlook contact
		/////////////////////////////////////////////////////
        public override bool AddNewContact(ref PhoneBookEntry pbe)
		{
			Outlook.ContactItem olContact;
			Outlook.ContactItem olContactMoved;

			if (olApp == null)
				return false;
			if (olContactFolder == null)
				olContactFolder = GetFolder();
			if (olContactFolder == null)
				return false;

			// CreateItem makes the new contact in the default Contacts folder, which is why only a
			// different target folder needs the Move below.
			olContact = (Outlook.ContactItem)olApp.CreateItem(Outlook.OlItemType.olContactItem);
			olContact = MappingPBEToMSOContact(olContact, pbe);
			if (olContact == null)
				return false;

			// Folders are compared by EntryID, because two folder references obtained separately
			// are different COM objects even when they point at the same folder.
			if (olContactFolder.EntryID == olNS.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts).EntryID)
			{	// don't need to move to default contacts folder, not supported by outlook
				olContact.Save();
				// EntryID is read after Save, so the entry receives the id of the stored item.
				pbe.EntryID = olContact.EntryID;
				Outlook.UserProperty olCustomProperty = olContact.UserProperties.Add("UniqueId",
					Outlook.OlUserPropertyType.olText,
					Outlook.OlDefaultFolders.olFolderContacts,
					Outlook.OlUserPropertyType.olText);
				olCustomProperty.Value = pbe.UniqueID;
			}
			else
			{	// move to Outlook cotact foler
				// Move returns the item in its new folder; from here on that returned item is
				// saved and supplies the EntryID, and the original reference is not used again.
				olContactMoved = (Outlook.ContactItem)olContact.Move(olContactFolder);
				olContactMoved.Save();
				pbe.EntryID = olContactMoved.EntryID;
				Outlook.UserProperty olCustomProperty = olContactMoved.UserProperties.Add("UniqueId",
					Outlook.OlUserPropertyType.olText,
					Outlook.OlDefaultFolders.olFolderContacts,
					Outlook.OlUserPropertyType.olText);
				olCustomProperty.Value = pbe.UniqueID;
			}
			return true;
		}	// AddContact

        /// <summary>
        /// Deletes by Outlook EntryID through the namespace. The working folder is resolved first
        /// only as a precondition, and the method returns false when no folder is available.
        /// </summary>
        public override bool DeleteContact(string ExternalID)
		{
			Outlook.ContactItem olContact = null;

			if (olContactFolder == null)
				olContactFolder = GetFolder();
			if (olContactFolder == null)
				return false;

			try
			{
				// Lookup failures are logged apart from delete failures; both paths return false.
				olContact = (Outlook.ContactItem)olNS.GetItemFromID(ExternalID, null);
			}
			catch (Exception exc)
			{
				LoggingHandler.ExceptionLog(exc);
				return false;
			}
			try
			{
				if (olContact == null)
					return false;

				olContact.Delete();
			}
			catch (Exception exc)
			{
				LoggingHandler.ExceptionLog(exc);
				return false;
			}
			return true;
		}	// DeleteContact

		public override PhoneBookEntry FindContactByUID(string UniqueId)
		{
			Outlook.ContactItem olContact = null;
			PhoneBookEntry		pbe;
			Exception			exc = null;

			if (olContactFolder == null)
				olContactFolder = GetFolder();

			// An empty or null id returns null without querying Outlook.
			if (olContactFolder == null || UniqueId == null || UniqueId.Length == 0)
				return null;

			string filter = string.Empty;
			// [ContactLastName] = "Doe" AND [ContactFirstName] == "John"
			filter = string.Format("[UniqueId]=\"{0}\"", UniqueId);
			try
			{
				olContact = (Outlook.ContactItem)( olContactFolder.Items.Find(filter));
				if (olContact == null)
					return null;
				pbe = MappingMSOContactToPBE(olContact);

				return pbe;
			}
			catch (System.Exception exception1)
			{
				exc = exception1;
				LoggingHandler.ExceptionLog(exc);
				return null;
			}
		}//FindContactByUID

		//Map OCE ( database telecom schema ) to MOS ( outlook telecom schema )
		public override PhoneBookEntry MappingOCEToPBE(MailCacheEntry mceContact)
		{
			PhoneBookEntry pbe;
			Exception exc = null;

			try
			{
				if (mceContact == null)
				{
					return null;
				}
				else
				{
					// Every string field starts empty so the mapping back to Outlook never meets
					// null; absent cache values stay empty.
					pbe = new PhoneBookEntry();
					pbe.LastName = string.Empty;
					pbe.FirstName = string.Empty;
					pbe.Business1 = string.Empty;
					pbe.Business2 = string.Empty;
					pbe.Mobile = string.Empty;
					pbe.Private = string.Empty;
					pbe.Address1 = string.Empty;
					pbe.Address2 = string.Empty;
					pbe.Company = string.Empty;
					pbe.Position = string.Empty;
					pbe.Email = string.Empty;
					pbe.EntryID = string.Empty;
					pbe.UniqueID = string.Empty;
					pbe.ContactImagePath = string.Empty;

					// Each field is cut to a fixed width: names and job title 30, phones 50,
					// address lines and company 40, e-mail 35.
					if (mceContact.LastName != null)
					{
						if (mceContact.LastName.Length > 30)
							pbe.LastName = mceContact.LastName.Substring(0, 30);
						else
							pbe.LastName = mceContact.LastName;
					}
					if (mceContact.FirstName != null)
					{
						if (mceContact.FirstName.Length > 30)
							pbe.FirstName = mceContact.FirstName.Substring(0, 30);
						else
							pbe.FirstName = mceContact.FirstName;
					}
					if (mceContact.BusinessPhone != null)
					{
						if (mceContact.BusinessPhone.Length > 50)
							pbe.Business1 = mceContact.BusinessPhone.Substring(0, 50);
						else
							pbe.Business1 = mceContact.BusinessPhone;
					}
					if (mceContact.BusinessPhone2 != null)
					{
						if (mceContact.BusinessPhone2.Length > 50)
							pbe.Business2 = mceContact.BusinessPhone2.Substring(0, 50);
						else
							pbe.Business2 = mceContact.BusinessPhone2;
					}
					if (mceContact.MobilePhone != null)
					{
						if (mceContact.MobilePhone.Length > 50)
							pbe.Mobile = mceContact.MobilePhone.Substring(0, 50);
						else
							pbe.Mobile = mceContact.MobilePhone;
					}
					if (mceContact.HomePhone != null)
					{
						if (mceContact.HomePhone.Length > 50)
							pbe.Private = mceContact.HomePhone.Substring(0, 50);
						else
							pbe.Private = mceContact.HomePhone;
					}
					if (mceContact.ContactImagePath != null)
					{
						pbe.ContactImagePath = mceContact.ContactImagePath;
					}
					if (mceContact.BusinessAddressStreet != null)
					{
						// Address1 becomes street keyword + street + separator. If the result is
						// longer than 40, the cut drops the trailing separator, and
						// MappingPBEToMSOContact then reads the street up to the end of the
						// string.
						pbe.Address1 = string.Format("{0}{1}{2}",
							ADDRESS_KW_STREET,
							mceContact.BusinessAddressStreet,
							Convert.ToChar(ADDRESS_SEPARATOR_CHAR));
					}
					//replace crlf with blank, crlf not allowed in enscalibur
					pbe.Address1 = pbe.Address1.Replace("\r\n", " ");
					if (pbe.Address1.Length > 40)
						pbe.Address1 = pbe.Address1.Substring(0, 40);

					if (mceContact.BusinessAddressPostalCode != null)
					{
						// Address2 packs the postal code pair and then the city pair, each ending
						// in the separator. When only the city is present, the zip pair is missing
						// and += appends to the empty string set above.
						pbe.Address2 = string.Format("{0}{1}{2}",
							ADDRESS_KW_ZIP,
							mceContact.BusinessAddressPostalCode,
							Convert.ToChar(ADDRESS_SEPARATOR_CHAR));
					}
					if (mceContact.BusinessAddressCity != null)
					{
						pbe.Address2 += string.Format("{0}{1}{2}",
							ADDRESS_KW_CITY,
							mceContact.BusinessAddressCity,
							Convert.ToChar(ADDRESS_SEPARATOR_CHAR));
					}
					//replace crlf with blank, crlf not allowed in enscalibur
					pbe.Address2 = pbe.Address2.Replace("\r\n", " ");
					// A cut at 40 can remove the city's separator or part of the zip pair, which
					// changes what the reverse parse can recover.
					if (pbe.Address2.Length > 40)
						pbe.Address2 = pbe.Address2.Substring(0, 40);

					if (mceContact.Company != null)
					{
						if (mceContact.Company.Length > 40)
							pbe.Company = mceContact.Company.Substring(0, 40);
						else
							pbe.Company = mceContact.Company;
					}
					if (mceContact.JobTitle != null)
					{
						if (mceContact.JobTitle.Length > 30)
							pbe.Position = mceContact.JobTitle.Substring(0, 30);
						else
							pbe.Position = mceContact.JobTitle;
					}
					if (mceContact.Email != null)
					{
						if (mceContact.Email.Length > 35)
							pbe.Email = mceContact.Email.Substring(0, 35);
						else
							pbe.Email = mceContact.Email;
					}
					if (mceContact.EntryId != null)
					{
						pbe.EntryID = mceContact.EntryId;
					}
					// ExternalID is copied only when the hash exists; unlike the other fields it
					// is not reset to empty first.
					if (mceContact.keyEntryIdHash != null)
					{
						pbe.ExternalID = mceContact.keyEntryIdHash;
					}
					pbe.UniqueID = mceContact.UniqueId;
				}

				return pbe;
			}
			catch (System.Exception exception1)
			{
				exc = exception1;
				LoggingHandler.ExceptionLog(exc);
				return null;
			}

		}	//mappingocetopbe

		/// <summary>
		/// Builds a phone-book entry from a contact file. It first opens Outlook itself
		/// (application, MAPI namespace and working folder) if the access objects are missing, and
		/// returns null when the file does not exist or any step fails.
		/// </summary>
		public override PhoneBookEntry MappingContactToPBEFromFile(string fileName)
		{
			PhoneBookEntry pbe;
			Outlook.ContactItem olContact = null;

			try
			{
				if (olContactFolder == null && olNS != null)
				{
					olContactFolder = GetFolder();
				}
				if (olContactFolder == null || olApp == null)
				{
					if (olApp == null)
					{
						olApp = new Outlook.Application();
					}
					if (olApp != null && olNS == null)
					{
						olNS = olApp.GetNamespace("MAPI");
					}
					if (olNS != null && olContactFolder == null)
					{
						olContactFolder = GetFolder();
					}
				}

				if (File.Exists(fileName))
				{
					try
					{
						olContact = (Outlook.ContactItem)olApp.CreateItemFromTemplate(fileName, olContactFolder);
					}
					catch (COMException exc)
					{
						// if no outlook contact store is availabel ( outlook without mail account ) ,
						// outlook contact store dll will fail , need to initialize outlook contact
						// store again after that
						OpenAccess();
						// Exactly one retry after reopening access; if it throws again, the outer
						// catch logs that and returns null. The first exception is logged only
						// after the retry succeeds.
						olContact = (Outlook.ContactItem)olApp.CreateItemFromTemplate(fileName, olContactFolder);
						LoggingHandler.ExceptionLog(exc);
					}
					if (olContact == null)
						return null;

					pbe = MappingMSOContactToPBE(olContact);

					return pbe;
				}
				return null;
			}
			catch (System.Exception exception1)
			{
				LoggingHandler.ExceptionLog(exception1);
				return null;
			}
		}	//mappingContactToPBEFromFile

		/// <summary>
		/// Maps the entry onto a new Outlook contact and saves it as an .msg file in a subfolder of
		/// the temp path. The file path is returned and recorded in tmpFileDropList so
		/// RemoveTemporaryFiles can delete it later; any failure returns null.
		/// </summary>
		public override string SaveAsPBE(PhoneBookEntry pbe)
		{
			Outlook.ContactItem olContact = null;
			string filename;
			int idx;

			try
			{
				if (pbe == null)
				{
					return null;
				}

				// Passing null makes MappingPBEToMSOContact create a fresh contact item.
				olContact = MappingPBEToMSOContact(olContact, pbe);
				if (olContact == null)
				{
					return null;
				}
				else
				{
					if (tmpFileDropList == null)
						tmpFileDropList = new ArrayList();
					// GetTempFileName creates an empty file in the temp root; only its name is
					// reused under the DordeRixManager subfolder.
					string shortFileName = Path.GetFileName(Path.GetTempFileName());
					string ospTempFolder = Path.GetTempPath() + "DordeRixManager\\";

					if (Directory.Exists(ospTempFolder) == false)
					{
						if (Directory.CreateDirectory(ospTempFolder).Exists == false)
							return null;
					}

					// The list index returned by Add is reused to read the exact path back for
					// SaveAs and for the return value.
					idx = tmpFileDropList.Add(ospTempFolder + shortFileName);
					olContact.SaveAs((string)tmpFileDropList[idx], Outlook.OlSaveAsType.olMSG);
					return (string)tmpFileDropList[idx];
				}
			}
			catch (System.Exception exception1)
			{
				LoggingHandler.ExceptionLog(exception1);
				return null;
			}
		}	//saveAsPBE

		/// <summary>
		/// The first contact from olItem on in olContactFolderItems: other items of the folder,
		/// such as distribution lists, are passed over. Null at the end of the folder.
		/// </summary>
		private Outlook.ContactItem FirstContactFrom(object olItem)
		{
			while (olItem != null && !(olItem is Outlook.ContactItem))
				olItem = olContactFolderItems.GetNext();
			// At the end of the folder olItem is null, and the cast passes that null through.
			return (Outlook.ContactItem)olItem;
		}

		public override PhoneBookEntry GetFirstContact()
		{
			PhoneBookEntry pbe;
			Exception exc = null;

			try
			{
				if (olContactFolder == null)
				{
					olContactFolder = GetFolder();
				}
				if (olContactFolder == null)
				{
					return null;
				}
				// Taking a fresh Items collection each time restarts the enumeration from the
				// first item.
				olContactFolderItems = olContactFolder.Items;
				if (olContactFolderItems == null)
				{
					return null;
				}
				Outlook.ContactItem olContact = FirstContactFrom(olContactFolderItems.GetFirst());
				pbe = MappingMSOContactToPBE(olContact);

				return pbe;
			}
			catch (System.Exception exception1)
			{
				exc = exception1;
				LoggingHandler.ExceptionLog(exc);
				return null;
			}
		}	// GetFirstContact

		public override PhoneBookEntry GetNextContact()
		{
			PhoneBookEntry pbe;
			Exception exc = null;

			try
			{
				// GetFirstContact or GetContactCount must have run first; otherwise there is no
				// collection to advance and null is returned.
				if (olContactFolderItems == null)
				{
					return null;
				}
				Outlook.ContactItem olContact = FirstContactFrom(olContactFolderItems.GetNext());
				pbe = MappingMSOContactToPBE(olContact);

				return pbe;
			}
			catch (System.Exception exception1)
			{
				exc = exception1;
				LoggingHandler.ExceptionLog(exc);
				return null;
			}
		}	// GetNextContact

		// needed beacsue Outlook 2002 doesn't support PR74CEEn removing by soft
		public override bool RemoveTemporaryFiles()
		{
			int	idx;

			// Files that have already vanished are skipped. If a delete throws, the list is not
			// cleared and false is returned, so the remaining paths are tried again on the next
			// call.
			try
			{
				if (tmpFileDropList == null)
					return true;
				for (idx = 0; idx < tmpFileDropList.Count; idx++)
				{
					if (File.Exists((string)tmpFileDropList[idx]) == true)
					{
						File.Delete((string)tmpFileDropList[idx]);
					}
				}
				tmpFileDropList.Clear();
				return true;
			}
			catch (System.Exception exception1)
			{
				LoggingHandler.ExceptionLog(exception1);
				return false;
			}
		}
		//Map osm contact to outlook contact
		public Outlook.ContactItem MappingPBEToMSOContact(Outlook.ContactItem olContact, PhoneBookEntry pbe)
		{
			int keyValuePairStartIndex;
			int keyValuePairEndIndex;
			string sFileName = null;
			Exception exc = null;

			try
			{
				if (pbe == null)
				{
					return null;
				}

				if (olContact == null)
				{
					olContact = (Outlook.ContactItem)olApp.CreateItem(Outlook.OlItemType.olContactItem);
				}
				// Both branches write only a non-empty name, so an empty LastName or FirstName in
				// the entry keeps the name already on the contact.
				if (olContact.LastName != null && pbe.LastName != null)
				{
					if (pbe.LastName.Length > 0)
						olContact.LastName = pbe.LastName;
				}
				else
				{
					if (pbe.LastName.Length > 0)
						olContact.LastName = pbe.LastName;
				}
				if (olContact.FirstName != null && pbe.FirstName != null)
				{
					if (pbe.FirstName.Length > 0)
						olContact.FirstName = pbe.FirstName;
				}
				else
				{
					if (pbe.FirstName.Length > 0)
						olContact.FirstName = pbe.FirstName;
				}
				// Unlike names, a non-null phone value always overwrites, so the empty strings set
				// by MappingOCEToPBE clear the matching Outlook numbers.
				if (pbe.Business1 != null)
				{
					olContact.BusinessTelephoneNumber = pbe.Business1;
				}
				if (pbe.Business2 != null)
				{
					olContact.Business2TelephoneNumber = pbe.Business2;
				}
				if (pbe.Mobile != null)
				{
					olContact.MobileTelephoneNumber = pbe.Mobile;
				}
				if (pbe.Private != null)
				{
					olContact.HomeTelephoneNumber = pbe.Private;
				}
				// Reverses MappingOCEToPBE's packing: find the keyword, and end at the separator
				// when the text still ends with one, else at the string end (the case where the
				// 40-character cut removed it). Example: keyword + "Main St 1" + separator gives
				// "Main St 1".
				keyValuePairStartIndex = pbe.Address1.IndexOf(ADDRESS_KW_STREET);
				if (keyValuePairStartIndex >= 0)
				{
					if (pbe.Address1.EndsWith(Convert.ToString(ADDRESS_SEPARATOR_CHAR)))
					{
						keyValuePairEndIndex = pbe.Address1.IndexOf(ADDRESS_SEPARATOR_CHAR, keyValuePairStartIndex);
					}
					else
					{
						keyValuePairEndIndex = pbe.Address1.Length;
					}
					if (keyValuePairEndIndex >= 0 && keyValuePairEndIndex - keyValuePairStartIndex >= 0)
					{
						keyValuePairStartIndex += ADDRESS_KW_STREET.Length;
						olContact.BusinessAddressStreet = pbe.Address1.Substring(keyValuePairStartIndex, keyValuePairEndIndex - keyValuePairStartIndex);
					}
				}
				// The postal code pair is parsed only when a separator follows its keyword;
				// otherwise the postal code field is left untouched.
				keyValuePairStartIndex = pbe.Address2.IndexOf(ADDRESS_KW_ZIP);
				if (keyValuePairStartIndex >= 0)
				{
					keyValuePairEndIndex = pbe.Address2.IndexOf(ADDRESS_SEPARATOR_CHAR, keyValuePairStartIndex);
					if (keyValuePairEndIndex >= 0 && keyValuePairEndIndex - keyValuePairStartIndex >= 0)
					{
						keyValuePairStartIndex += ADDRESS_KW_ZIP.Length;
						olContact.BusinessAddressPostalCode = pbe.Address2.Substring(keyValuePairStartIndex, keyValuePairEndIndex - keyValuePairStartIndex);
					}
				}
				// The city is parsed like the street, so a truncated city without its separator is
				// read to the end of Address2.
				keyValuePairStartIndex = pbe.Address2.IndexOf(ADDRESS_KW_CITY);
				if (keyValuePairStartIndex >= 0)
				{
					if (pbe.Address2.EndsWith(Convert.ToString(ADDRESS_SEPARATOR_CHAR)))
					{
						keyValuePairEndIndex = pbe.Address2.IndexOf(ADDRESS_SEPARATOR_CHAR, keyValuePairStartIndex);
					}
					else
					{
						keyValuePairEndIndex = pbe.Address2.Length;
					}
					if (keyValuePairEndIndex >= 0 && keyValuePairEndIndex - keyValuePairStartIndex >= 0)
					{
						keyValuePairStartIndex += ADDRESS_KW_CITY.Length;
						olContact.BusinessAddressCity = pbe.Address2.Substring(keyValuePairStartIndex, keyValuePairEndIndex - keyValuePairStartIndex);
					}
				}

				if (pbe.Company != null)
				{
					olContact.CompanyName = pbe.Company;
				}
				if (pbe.Position != null)
				{
					olContact.JobTitle = pbe.Position;
				}
				if (pbe.Email != null)
				{
					olContact.Email1Address = pbe.Email;
				}
				// The image path is relative to mOsmImagesTempFolder, and a picture is added only
				// when that combined file exists.
				if (pbe.ContactImagePath != null && mOsmImagesTempFolder != null)
				{
					sFileName = Path.Combine(mOsmImagesTempFolder, pbe.ContactImagePath);
					if (File.Exists(sFileName))
					{
						olContact.AddPicture(sFileName);
					}
				}
				// Always stamps the "UniqueId" user property, which the callers AddNewContact and
				// SaveAsPBE rely on, from the entry's UniqueID.
				Outlook.UserProperty olCustomProperty = olContact.UserProperties.Add("UniqueId",
								Outlook.OlUserPropertyType.olText,
								Outlook.OlDefaultFolders.olFolderContacts,
								Outlook.OlUserPropertyType.olText);
				olCustomProperty.Value = pbe.UniqueID;

				return olContact;
			}
			catch (System.Exception exception1)
			{
				exc = exception1;
				LoggingHandler.ExceptionLog(exc);
				return null;
			}
		}

		/// <summary>
		/// Maps a mail-cache entry straight onto an Outlook contact, creating one when none is
		/// passed in, and returns null on a null entry or on any exception.
		/// </summary>
		public Outlook.ContactItem MappingOCEToMSOContact(Outlook.ContactItem olContact, MailCacheEntry oce)
		{
			string sFileName = null;

			try
			{
				if (oce == null)
				{
					return null;
				}

				if (olContact == null)
				{
					olContact = (Outlook.ContactItem)olApp.CreateItem(Outlook.OlItemType.olContactItem);
				}
				// LastName is written only when the contact's existing LastName is non-null and
				// the new one is non-empty; FirstName, by contrast, also has a branch for a null
				// existing value.
				if (olContact.LastName != null && oce.LastName != null)
				{
					if (oce.LastName.Length > 0)
					{
						olContact.LastName = oce.LastName;
					}
				}
				if (olContact.FirstName != null && oce.FirstName != null)
				{
					if (oce.FirstName.Length > 0)
						olContact.FirstName = oce.FirstName;
				}
				else
				{
					if (oce.FirstName != null && oce.FirstName.Length > 0)
						olContact.FirstName = oce.FirstName;
				}
				if (oce.BusinessPhone != null)
				{
					olContact.BusinessTelephoneNumber = oce.BusinessPhone;
				}
				if (oce.BusinessPhone2 != null)
				{
					olContact.Business2TelephoneNumber = oce.BusinessPhone2;
				}
				if (oce.MobilePhone != null)
				{
					olContact.MobileTelephoneNumber = oce.MobilePhone;
				}
				if (oce.HomePhone != null)
				{
					olContact.HomeTelephoneNumber = oce.HomePhone;
				}

				// Address parts are copied verbatim with no null check, so null cache values are
				// passed straight to Outlook.
				olContact.BusinessAddressStreet = oce.BusinessAddressStreet;
				olContact.BusinessAddressPostalCode = oce.BusinessAddressPostalCode;
				olContact.BusinessAddressCity = oce.BusinessAddressCity;

				if (oce.Company != null)
				{
					olContact.CompanyName = oce.Company;
				}
				if (oce.JobTitle != null)
				{
					olContact.JobTitle = oce.JobTitle;
				}
				if (oce.Email != null)
				{
					olContact.Email1Address = oce.Email;
				}
				if (oce.ContactImagePath != null && mOsmImagesTempFolder!=null)
				{
					// sFileName stays null when there is no image path or no image folder, and
					// File.Exists then returns false, so no picture is added.
					sFileName = Path.Combine(mOsmImagesTempFolder, oce.ContactImagePath);
				}
				// An existing picture is removed only when the cache entry has no image path but
				// does carry a unique id.
				if (string.IsNullOrEmpty(oce.ContactImagePath))
				{
					if(!string.IsNullOrEmpty(oce.UniqueId))
					{
						if (olContact.HasPicture)
						{
							olContact.RemovePicture();
						}
					}
				}
				if (File.Exists(sFileName))
				{
					olContact.AddPicture(sFileName);
				}

				Outlook.UserProperty olCustomProperty = olContact.UserProperties.Add("UniqueId",
					Outlook.OlUserPropertyType.olText,
					Outlook.OlDefaultFolders.olFolderContacts,
					Outlook.OlUserPropertyType.olText);
				// Writes the cache entry's UniqueId into the same user property that
				// FindContactByUID searches.
				olCustomProperty.Value = oce.UniqueId;

				return olContact;
			}
			catch (System.Exception exception1)
			{
				LoggingHandler.ExceptionLog(exception1);
				return null;
			}
		}	//mappingOCEToMsoContact
	}
}
