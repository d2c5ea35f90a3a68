using System;
using System.Collections;
using System.Diagnostics;

namespace MailSynch
{
	/// <summary>
	/// List of MailCacheEntry objects that also acts as its own enumerator. Reset must be called
	/// before MoveNext or Current, because m_Enumerator is null until then.
	/// </summary>
	public class MailCache : IEnumerator, IDisposable
	{
		private IEnumerator m_Enumerator;
		private ArrayList CacheEntries;

		public MailCache()
		{
			ArrayList ar = new ArrayList();
			CacheEntries = ar;
			ar.Clear();
		}

		private void ReleaseCacheEntries()
		{
			// ArrayList does not implement IDisposable, so this cast gives null and nothing is
			// disposed.
			IDisposable disp = CacheEntries as IDisposable;
			if (disp != null)
			{
				disp.Dispose();
			}
		}

		public void ClearMailCache()
		{
			// Any enumerator created by Reset is invalidated by this change to the list. Reset
			// must be called again before enumerating.
			CacheEntries.Clear();

		}

		// Element hinzufügen
		public bool AddEntryToCache(MailCacheEntry newEntry)
		{
			try
			{
				if (newEntry != null)
				{
					this.CacheEntries.Add(newEntry);
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		// Element löschen
		public bool DeleteCacheEntry(MailCacheEntry entry)
		{
			try
			{
				if (entry != null)
				{
					this.CacheEntries.Remove(entry);
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		//Receives: Pointer to phone book entry
		//Returns : status (return value), matching entry (parameter entry)
		//Procedures
		//- Compare phone book entry with all Mail list objects by unique id
		public COMPARISON_RESULT FindEntryInMailCache(PhoneBookEntry e, ref string EntryId, ref MailCacheEntry entry)
		{
			try
			{
				PhoneBookEntry preparedPb = MailCacheEntry.preprocessPhonebookEntry(e);

				for (int i = 0; i < this.CacheEntries.Count; i++)
				{
					MailCacheEntry entryAction = (MailCacheEntry)this.CacheEntries[i];
					if (entryAction.UniqueId != null && entryAction.UniqueId.Length > 0 &&
						e.UniqueID != null && e.UniqueID.Length > 0)
					{
						if (entryAction.UniqueId == e.UniqueID)
						{
							entry = (MailCacheEntry)this.CacheEntries[i];
							return COMPARISON_RESULT.EQUID_EQKEY;
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
			}
			return COMPARISON_RESULT.NOT_FOUND;
		}

		/*
			Called by: CommonMailSynch::DoSynch
		Arguments:	parmEntryIdHash: uses key element entry-hash, 
						parmOutEntryId : EntryId which identifies the mail cache entry,
						parmOutMailCacheEntry: filled by this method with the matching entry
		Returns   :   true if a matching record was found, and in parmOutMailCacheEntry the matching record and in
						parmOutEntryId the associated entryId
		Proceeding:   searches for matching element in MailCache
		*/
		public bool FindEntryInMailCache(string parmEntryIdHash, ref string parmOutEntryId, ref MailCacheEntry parmOutMailCacheEntry)
		{
			this.Reset();
			MailCacheEntry currentMailCacheEntry;

			bool bRetVal = false;

			// Reset has already run, so the enumerator is ready even for an empty list. The Count
			// check only returns early.
			if (this.Count == 0)
			{
				return false;
			}

			while (m_Enumerator.MoveNext())
			{
				currentMailCacheEntry = (MailCacheEntry)m_Enumerator.Current;
				if (currentMailCacheEntry.keyEntryIdHash == parmEntryIdHash)
				{
					bRetVal = true;

					parmOutEntryId = currentMailCacheEntry.EntryId;

					parmOutMailCacheEntry = currentMailCacheEntry;
					break;
				}
			}

			return bRetVal;
		}


		/// <summary>
		/// Compares the entry at the enumerator's current position. This needs a prior Reset and a
		/// MoveNext that returned true. It also normalizes e in place.
		/// </summary>
		public bool CompareCurrentWithPhonebookEntry(PhoneBookEntry e)
		{
			//  Vergleicht den aktuellen MailCache-Eintrag mit dem übergebenen Outlook Kontakt-Eintrag

			PhoneBookEntry preparedPb = MailCacheEntry.preprocessPhonebookEntry(e);

			return ((MailCacheEntry)this.Current).CompareWithPhonebookEntry(preparedPb);

		}

		#region IEnumerator Members

		public virtual void Reset()
		{
			IEnumerator it = this.CacheEntries.GetEnumerator();
			m_Enumerator = it;
			it.Reset();
		}

		public virtual bool MoveNext()
		{
			return this.m_Enumerator.MoveNext();
		}

		public virtual object Current
		{
			get
			{
				return this.m_Enumerator.Current;
			}
		}

		public virtual int Count
		{
			get
			{
				return CacheEntries.Count;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				IDisposable disp = CacheEntries as IDisposable;
				if (disp != null)
				{
					disp.Dispose();
				}
			}
		}



		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
