using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace MailSynch
{
	/// <summary>
	/// Base of the mail client connectors (OutlookSynch, LotusSynch). It owns the mail cache, the
	/// copy of the mail client's contacts that the phone book panel compares with the phone, and
	/// hands the panel's cache calls on to it. The connectors fill the cache from the mail client
	/// (LoadMailCache) and write it back (SaveMailCache).
	/// </summary>
	public abstract class CommonMailSynch
	{
		// Phone address fields hold keyword/value pairs, each ended by the separator, for example
		// Address1 "Str:Main St 1;" and Address2 "Zip:10115;City:Berlin;".
		public const string ADDRESS_KW_STREET = "Str:";
		public const string ADDRESS_KW_ZIP = "Zip:";
		public const string ADDRESS_KW_CITY = "City:";
		public const char ADDRESS_SEPARATOR_CHAR = ';';

		// Category that marks a mail client contact as a phone book entry.
		public const string SIEMENS_PHONE_BOOK_ENTRY = "Phone Book Entry";

		protected MailCache mMailCache = new MailCache();

		// Files written by SaveAsPBE for copy and drag; RemoveTemporaryFiles deletes them.
		protected ArrayList tmpFileDropList;

		// Folder holding the phone's contact images by image id; pictures are skipped while unset.
		protected string mOsmImagesTempFolder;

		public abstract void OpenAccess();
		public abstract void CloseAccess();
		public abstract int LoadMailCache(BackgroundWorker worker);
		public abstract int LoadMapiExCache(string folderName);
		public abstract int SaveMailCache(BackgroundWorker worker, bool doAppend);
		public abstract void ClearMailCache();
		public abstract int GetContactCount();
		public abstract bool SetPBECategory(string EntryId);
		public abstract bool SetPBEUniqueIdByEntryId(string EntryId, string UniqueID);
		public abstract bool AddNewContact(ref PhoneBookEntry pbe);
		public abstract bool UpdadeContact(string UniqueId, PhoneBookEntry pbe, string ExternalID, MailCacheEntry oce);
		public abstract PhoneBookEntry FindContactByUID(string UniqueId);
		public abstract PhoneBookEntry MappingOCEToPBE(MailCacheEntry mceContact);
		public abstract PhoneBookEntry MappingContactToPBEFromFile(string fileName);
		public abstract string SaveAsPBE(PhoneBookEntry pbe);
		public abstract PhoneBookEntry GetFirstContact();
		public abstract PhoneBookEntry GetNextContact();

		/// <summary>
		/// A connector without folders, deletion or temporary files keeps these answers.
		/// </summary>
		public virtual ArrayList EnumerateFolders(Outlook.Folders folders)
		{
			return new ArrayList();
		}

		public virtual string SelectFolder()
		{
			return null;
		}

		public virtual Outlook.MAPIFolder GetFolder()
		{
			return null;
		}

		public virtual bool DeleteContact(string ExternalID)
		{
			return false;
		}

		public virtual bool RemoveTemporaryFiles()
		{
			return true;
		}

		/// <summary>
		/// Whether the mail client can be reached on this machine.
		/// </summary>
		public virtual bool IsInstalled
		{
			get
			{
				return false;
			}
		}

		#region mail cache

		/// <summary>
		/// Number of cached contacts, -1 when there is no cache.
		/// </summary>
		public int CacheCount
		{
			get
			{
				return mMailCache == null ? -1 : mMailCache.Count;
			}
		}

		public void CacheReset()
		{
			mMailCache.Reset();
		}

		public bool CacheMoveNext()
		{
			return mMailCache.MoveNext();
		}

		public object CacheCurrent
		{
			get
			{
				return mMailCache.Current;
			}
		}

		public bool AddEntryToCache(MailCacheEntry newEntry)
		{
			return mMailCache.AddEntryToCache(newEntry);
		}

		public bool DeleteCacheEntry(MailCacheEntry entry)
		{
			return mMailCache.DeleteCacheEntry(entry);
		}

		public COMPARISON_RESULT FindEntryInMailCache(PhoneBookEntry e, ref string EntryId, ref MailCacheEntry entry)
		{
			return mMailCache.FindEntryInMailCache(e, ref EntryId, ref entry);
		}

		#endregion

		/// <summary>
		/// The key a cache entry keeps of its mail client EntryID (keyEntryIdHash), which the
		/// phone stores as ExternalID: the MD5 of the EntryID in hex, the same on every runtime.
		/// </summary>
		protected static string HashEntryId(string EntryId)
		{
			if (string.IsNullOrEmpty(EntryId))
				return string.Empty;
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(EntryId));
				return BitConverter.ToString(hash).Replace("-", "");
			}
		}
	}
}
