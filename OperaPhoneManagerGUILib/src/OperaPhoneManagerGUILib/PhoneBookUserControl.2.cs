/*
 * Copies the phone book maintenance table into the Outlook mail cache and keeps the chosen
 * synchronisation direction in the registry and in the split button's drop-down. Two background
 * workers run in a chain. The Step0 worker raises a sync-started event and saves through
 * pbmActionSL. Its completion handler finalizes the data cache update and starts the second
 * worker, passing on the first string result; that worker loads the mail cache on its own STA
 * thread, then runs SynchronizePhoneToOutlookEx and saves the mail cache. Further helpers compare
 * UniqueIDs, mark phone rows that Outlook lacks for deletion, and find or update rows by UniqueID.
 * The last completion handler resets the status bar, re-enables the controls and raises the
 * completion events.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using OperaPhoneManagerGUILib;
using SolbeTix;
using System.ComponentModel;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using Logging;
using PhoneCommunicationManager;
using static PhoneCommunicationManager.PhoneDataCache;
using PhoneCommunicationManager.OperaPhoneBook;
using PhoneCommunicationManager.OperaConfiguration;

using OsmRegistry;
using OsmProfileConfServiceClient;

namespace OperaPhoneManagerGUILib
{
	public partial class PhoneBookUserControl : System.Windows.Forms.UserControl, IDropTargetControl		
	{
        #region "synchronize methods"
        /// <summary>
        /// Synchronize Phone to Outlook
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool SynchronizePhoneToOutlookEx(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // sTrace and mceRemoteEntry are handed by ref to FindEntryInMailCache on each row.
            // They are declared outside the loop, so the same variables serve every lookup and
            // every log line.
            string sTrace = null;
            StringBuilder sb;
            // position counts every row visited, including skipped ones, so the bar still reaches
            // its end when rows are deleted. fProgBarProg holds the last fraction reported, so
            // ReportProgress fires only when the fraction grows.
            int position = 0;
            float fProgBarProg = 0;

            MailSynch.MailCacheEntry mceRemoteEntry = null;
            // aUniqueIdsOutlook gathers each UniqueId met while walking the mail cache, so a
            // second cache entry with the same ID is caught as a duplicate. aPhoneUniqueIDs holds
            // the distinct Id values of the phone rows and decides which cache entries survive.
            ArrayList aUniqueIdsOutlook = new ArrayList();
            ArrayList aPhoneUniqueIDs = new ArrayList();
            try
            {
                Logging.LoggingHandler.Log("Synchronisation to Outlook started.", LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
                // EQ counts cache entries refreshed from an equal row, NF counts entries newly
                // added; both appear only in the closing log line.
                uint uiSynEqualEntries = 0, uiSynNewEntries = 0;
                
                blnValidOutlookCache = true;

                // A missing factory, table or row collection ends the method with false before any
                // progress is reported. The caller ignores the return value and still saves the
                // mail cache.
                DataCacheFactory pDataCacheFactory = DataCacheFactory.GetDataCacheFactory();
                if (pDataCacheFactory == null)
                    return false;
                PhoneBookMaintenanceTableDataTable pPCMTD = pDataCacheFactory.GetPhoneBookMaintenanceTable();
                if (pPCMTD == null)
                    return false;

                DataRowCollection dRowsCol = pPCMTD.Rows;
                if (dRowsCol == null)
                    return false;

                // Progress example: with 400 rows, row 1 gives 0.0025, reported as (int)0.25 = 0.
                // Row 399 gives 0.9975, which is at least 0.995, so it is snapped to 1 and
                // reported as 100. Row 400 gives 1, which is not greater than 1, so nothing more
                // is sent.
                int numContacts = dRowsCol.Count;
                foreach (DataRow dRow in dRowsCol)
                {
                    // update progressbar
                    position++;
                    // Both operands are cast to float before the division. The loop body only runs
                    // when rows exist, so numContacts is at least 1 here.
                    double frac = (float)position / (float)numContacts;
                    if (frac > fProgBarProg)
                    {
                        fProgBarProg = (float)frac;
                        if (fProgBarProg >= 0.995)
                            fProgBarProg = 1;
                        worker.ReportProgress((int)(fProgBarProg * 100d), "GUIActMsgOutlookSyncProgStep1");
                    }
                    
                    if (dRow == null)
                        continue;

                    if (dRow.RowState == DataRowState.Deleted)
                        continue;

                    // Two entries are filled from the same row. pbePhoneEntry is handed to the
                    // lookup and pbePhoneEntry2 is copied into the cache entry, so the lookup
                    // argument and the copy source are separate objects.
                    MailSynch.PhoneBookEntry pbePhoneEntry = new MailSynch.PhoneBookEntry();
                    MailSynch.PhoneBookEntry pbePhoneEntry2 = new MailSynch.PhoneBookEntry();

                    // Each column goes through ToString, so a DBNull value becomes an empty string
                    // rather than null.
                    pbePhoneEntry.Address1 = dRow["Address1"].ToString();
                    pbePhoneEntry.Address2 = dRow["Address2"].ToString();
                    pbePhoneEntry.Business1 = dRow["Business1"].ToString();
                    pbePhoneEntry.Business2 = dRow["Business2"].ToString();
                    pbePhoneEntry.Company = dRow["Company"].ToString();
                    pbePhoneEntry.Email = dRow["Email"].ToString();
                    pbePhoneEntry.FirstName = dRow["FirstName"].ToString();
                    pbePhoneEntry.LastName = dRow["LastName"].ToString();
                    pbePhoneEntry.Mobile = dRow["Mobile"].ToString();
                    pbePhoneEntry.Position = dRow["Position"].ToString();
                    pbePhoneEntry.Private = dRow["Private"].ToString();
                    pbePhoneEntry.UniqueID = dRow["Id"].ToString();
                    pbePhoneEntry.ExternalID = dRow["ExternalID"].ToString();
                   
                    pbePhoneEntry.ContactImagePath = (dRow["ImageId"].ToString()); 

                    pbePhoneEntry2.Address1 = dRow["Address1"].ToString();
                    pbePhoneEntry2.Address2 = dRow["Address2"].ToString();
                    pbePhoneEntry2.Business1 = dRow["Business1"].ToString();
                    pbePhoneEntry2.Business2 = dRow["Business2"].ToString();
                    pbePhoneEntry2.Company = dRow["Company"].ToString();
                    pbePhoneEntry2.Email = dRow["Email"].ToString();
                    pbePhoneEntry2.FirstName = dRow["FirstName"].ToString();
                    pbePhoneEntry2.LastName = dRow["LastName"].ToString();
                    pbePhoneEntry2.Mobile = dRow["Mobile"].ToString();
                    pbePhoneEntry2.Position = dRow["Position"].ToString();
                    pbePhoneEntry2.Private = dRow["Private"].ToString();
                    pbePhoneEntry2.UniqueID = dRow["Id"].ToString();
                    pbePhoneEntry2.ExternalID = dRow["ExternalID"].ToString();
                   
                    pbePhoneEntry2.ContactImagePath = (dRow["ImageId"].ToString());

                    // Only distinct IDs are stored. ArrayList.Contains is a linear scan, so each
                    // check costs one pass over the IDs gathered so far.
                    if (!aPhoneUniqueIDs.Contains(pbePhoneEntry.UniqueID))
                    {
                        aPhoneUniqueIDs.Add(pbePhoneEntry.UniqueID);
                    }
                    MailSynch.COMPARISON_RESULT cr = pOutlookSynch.FindEntryInMailCache(pbePhoneEntry, ref sTrace, ref mceRemoteEntry);
                    
                    // One log block is built per row, giving the phone entry, the cache entry
                    // afterwards and the comparison result.
                    sb = new StringBuilder("PBMT:" + pbePhoneEntry.ToString() + "\r\n");
                   
                        // Only EQUID_EQKEY and NOT_FOUND change the cache; any other comparison
                        // result is only logged.
                        if (cr == MailSynch.COMPARISON_RESULT.EQUID_EQKEY)
                        {
                            // For an equal UniqueID and key, the cache entry found by the lookup
                            // is refreshed from the row and counted as equal.
                            if (mceRemoteEntry != null)
                            {
                                    mceRemoteEntry.UpdateFromPhonbookEntry(pbePhoneEntry2);		
                                uiSynEqualEntries++;
                            }
                        }
                        else if (cr == MailSynch.COMPARISON_RESULT.NOT_FOUND)
                        {
                            // For NOT_FOUND, a fresh cache entry is filled from the row, added to
                            // the cache and counted as new.
                            mceRemoteEntry = new MailSynch.MailCacheEntry();
                                mceRemoteEntry.UpdateFromPhonbookEntry(pbePhoneEntry2);	
                            if (mceRemoteEntry != null)
                            {
                                pOutlookSynch.AddEntryToCache(mceRemoteEntry);    
                                uiSynNewEntries++;
                            }
                        }
                    // mceRemoteEntry is printed as "(NULL)" when it holds nothing; cr is written
                    // through its enum name.
                    sb.Append("      --> MAIL:"+(mceRemoteEntry==null?"(NULL)":mceRemoteEntry.ToString())+"\r\n" + 
                              string.Format("          :{0}:\r\n\r\n", cr));
                    Logging.LoggingHandler.Log(sb.ToString(), LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
                }
                //Now check remote for delete.
                if (pOutlookSynch.CacheCount > -1)
                {
                    // Entries are only collected while CacheMoveNext walks the cache and are
                    // removed afterwards, so the collection is not changed during the walk. The
                    // walk also covers entries added in the loop above.
                    System.Collections.ArrayList arrToDel = new System.Collections.ArrayList();
                    pOutlookSynch.CacheReset();
                    while (pOutlookSynch.CacheMoveNext())
                    {
                        MailSynch.MailCacheEntry mceCurrentEntry = (MailSynch.MailCacheEntry)pOutlookSynch.CacheCurrent;
                        
                        // An entry is deleted for one of three reasons, checked in order: an empty
                        // UniqueId, a UniqueId already seen earlier in the cache, or an ID that no
                        // phone row has. Example: cache IDs "5", "5", "9" with phone IDs {"5"}.
                        // The first "5" is kept, the second is deleted as a duplicate, and "9" is
                        // deleted as unknown to the phone.
                        if (string.IsNullOrEmpty(mceCurrentEntry.UniqueId))
                        {
                            arrToDel.Add(mceCurrentEntry);
                            Logging.LoggingHandler.Log("Contact has empty UniqueID:"+mceCurrentEntry.ToString(), LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
                            continue;
                        }
                        if (aUniqueIdsOutlook.Contains(mceCurrentEntry.UniqueId))
                        {
                            arrToDel.Add(mceCurrentEntry);    
                            Logging.LoggingHandler.Log("Contact has duplicate UniqueID:"+mceCurrentEntry.ToString(), LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
                            continue;
                        }
                        // The ID is recorded only after the empty and duplicate checks, so the
                        // first occurrence of an ID is the one kept.
                        aUniqueIdsOutlook.Add(mceCurrentEntry.UniqueId);
                        if ((!aPhoneUniqueIDs.Contains(mceCurrentEntry.UniqueId)))
                        {
                            arrToDel.Add(mceCurrentEntry);
                            Logging.LoggingHandler.Log("Contact was marked to be deleted from Outlook:"+mceCurrentEntry.ToString(), LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
                        }
                    }
                    IEnumerator arrRemItor = arrToDel.GetEnumerator();
                    // OpenAccess and CloseAccess bracket the deletions. Each entry is deleted in
                    // Outlook by its EntryId and then removed from the cache collection. An
                    // exception inside the loop jumps to the catch block without reaching
                    // CloseAccess.
                    pOutlookSynch.OpenAccess();
                    while (arrRemItor.MoveNext())
                    {
                        MailSynch.MailCacheEntry mceToDel = (MailSynch.MailCacheEntry)arrRemItor.Current;
                        pOutlookSynch.DeleteContact(mceToDel.EntryId);
                        pOutlookSynch.DeleteCacheEntry(mceToDel);/*Also remove from cache collection!*/
                        Logging.LoggingHandler.Log("Contact was deleted in Outlook:"+mceToDel.ToString(), LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
                    }
                    pOutlookSynch.CloseAccess();
                }
                Logging.LoggingHandler.Log(string.Format("Synchronisation to Outlook finished: EQ {0}, NF {1}",
                                                uiSynEqualEntries, uiSynNewEntries), LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);

            }
            catch (Exception ch)
            {                
                // Any exception reports 100 percent with the error message key and returns false.
                // The UserState strings passed here and below are message keys for the status
                // displayer.
                worker.ReportProgress(100, "GUIActMsgOutlookSyncError");
                Logging.LoggingHandler.ExceptionLog(ch, EXCEPTIONPOLICY.LogHumanReadable);
                return false;
            }

            worker.ReportProgress(100, "GUIActMsgOutlookSyncSuccReady");
            return true;
        }
                
        /// <summary>
        /// Reads "Last synchronize". When the value is missing, SYNCH_PHONE is written as the
        /// default and returned. Otherwise the stored object is unboxed to int and cast to the
        /// enum. Any exception is logged and gives UNDEFINED, including an unboxing failure when
        /// the stored value is not an int.
        /// </summary>
        private DROPDOWNMENU_SYNCHRONIZE getSynchronizeStatusFromReg()
        {
            try
            {
                int synchChoice;
                if (Registry.getValue("Last synchronize", OsmRegistry.RegistrySection.PhoneBookMaintenance) == null)
                {
                    // first start, set default value -> phone
                    Registry.setDwordValue("Last synchronize", DROPDOWNMENU_SYNCHRONIZE.SYNCH_PHONE, OsmRegistry.RegistrySection.PhoneBookMaintenance);
                    synchChoice = (int)DROPDOWNMENU_SYNCHRONIZE.SYNCH_PHONE;
                }
                else
                {
                    synchChoice = (int)Registry.getValue("Last synchronize", OsmRegistry.RegistrySection.PhoneBookMaintenance);
                }
                return (DROPDOWNMENU_SYNCHRONIZE)synchChoice;
            }
            catch(Exception ex )			{
                Logging.LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LogHumanReadable);
			}
            return DROPDOWNMENU_SYNCHRONIZE.UNDEFINED;
        }

        /// <summary>
        /// Writes the direction as a DWORD under the same name and section that
        /// getSynchronizeStatusFromReg reads. Failures are only logged, so the caller gets no
        /// signal.
        /// </summary>
        private void setSynchronizeStatusInReg(DROPDOWNMENU_SYNCHRONIZE stat)
        {
            try
            {
                Registry.setDwordValue("Last synchronize", stat, OsmRegistry.RegistrySection.PhoneBookMaintenance);
            }
            catch (Exception ex)
            {
				Logging.LoggingHandler.ExceptionLog ( ex,
													  EXCEPTIONPOLICY.LogHumanReadable );
			}
        }

        /// <summary>
        /// Walks the drop-down items in order and returns the direction of the first checked item.
        /// Tag "O2P" maps to SYNCH_PHONE, "P2O" to SYNCH_OUTLOOK and "BOTH" to SYNCH_BOTH, and
        /// items tagged "SEP" are passed over. With no matching checked item, UNDEFINED is
        /// returned.
        /// </summary>
        private DROPDOWNMENU_SYNCHRONIZE getToolStripSplitButtonSynchronizeMenuItemChecked()
        {
            const bool CHECKED = true;
            const string NO_SEPARATOR = "SEP";
            const string O2P_SYNCH_CHOICE = "O2P";
            const string P2O_SYNCH_CHOICE = "P2O";
            const string BOTH_SYNCH_CHOICE = "BOTH";
            foreach (ToolStripItem b in this.toolStripSplitButtonSynchronize.DropDownItems)
            {
                if (b.Tag == NO_SEPARATOR)
                    continue;
                ToolStripMenuItem item = b as ToolStripMenuItem;
                if (item.Tag == O2P_SYNCH_CHOICE)
                {
                    if (item.Checked == CHECKED)
                        return DROPDOWNMENU_SYNCHRONIZE.SYNCH_PHONE;
                }
                else if (item.Tag == P2O_SYNCH_CHOICE)
                {
                    if (item.Checked == CHECKED)
                        return DROPDOWNMENU_SYNCHRONIZE.SYNCH_OUTLOOK;
                }
                else if (item.Tag == BOTH_SYNCH_CHOICE)
                {
                    if (item.Checked == CHECKED)
                        return DROPDOWNMENU_SYNCHRONIZE.SYNCH_BOTH;
                }
            }
            return DROPDOWNMENU_SYNCHRONIZE.UNDEFINED;
        }

        /// <summary>
        /// Sets Checked to true on the item whose tag matches stat. No item is unchecked here, and
        /// UNDEFINED checks nothing.
        /// </summary>
        private void setToolStripSplitButtonSynchronizeMenuItemChecked(DROPDOWNMENU_SYNCHRONIZE stat)
        {
            const string NO_SEPARATOR = "SEP";
            const string O2P_SYNCH_CHOICE = "O2P";
            const string P2O_SYNCH_CHOICE = "P2O";
            const string BOTH_SYNCH_CHOICE = "BOTH";
            foreach (ToolStripItem b in this.toolStripSplitButtonSynchronize.DropDownItems)
            {
                if (b.Tag == NO_SEPARATOR)
                    continue;
                ToolStripMenuItem item = b as ToolStripMenuItem;
                if (item.Tag == O2P_SYNCH_CHOICE)
                {
                    if (stat == DROPDOWNMENU_SYNCHRONIZE.SYNCH_PHONE)
                        item.Checked = true;
                }
                else if (item.Tag == P2O_SYNCH_CHOICE)
                {
                    if (stat == DROPDOWNMENU_SYNCHRONIZE.SYNCH_OUTLOOK)
                        item.Checked = true;
                }
                else if (item.Tag == BOTH_SYNCH_CHOICE)
                {
                    if (stat == DROPDOWNMENU_SYNCHRONIZE.SYNCH_BOTH)
                        item.Checked = true;
                }
            }
        }

        /// <summary>
        /// Phone IDs are compared as numbers when both parse as numbers ("9" before "10"),
        /// otherwise as strings.
        /// </summary>
        private static int CompareUniqueIDs(string id1, string id2)
        {
            // Example: "9" against "10" parses both, and 9 < 10 gives a negative result, whereas
            // plain string order would put "10" first. "10" against "A1" falls back to the
            // culture-sensitive string CompareTo. On that fallback, a null id2 makes the result 1
            // and a null id1 throws.
            long lId1, lId2;
            return (long.TryParse(id1, out lId1) && long.TryParse(id2, out lId2))
                ? lId1.CompareTo(lId2)
                : id1.CompareTo(id2);
        }

		/// <summary>
		/// <para>Checks the phone contacts against the UniqueIDs read from Outlook during sync Outlook to Phone.</para>
		/// 
		/// <para>A phone contact whose UniqueID is not among the Outlook UniqueIDs is added to the
		/// Outlook cache if both ways are synchronized and its UniqueID is greater than the
		/// maximum UniqueID; otherwise its row is marked to be deleted from the phone.</para>
		/// </summary>
		/// <param name="UniqueIDs">Collection of UniqueIDs from Outlook.</param>
		/// <param name="bothWays">TRUE if PC should be synchronized with Phone too.</param>
        private void DeleteOldOCEs(System.Collections.ArrayList UniqueIDs, 
            bool bothWays)
        {
            Logging.LoggingHandler.Log("DeleteOldOCEs started.", LOGCATEGORY.UI, 0,
                LOGSEVERITY.DEBUG);
            try
            {

                // MaxUniqueID comes from the registry. When it is absent, the Outlook IDs are
                // sorted in place with CompareUniqueIDs, so the caller's list is reordered, and
                // the last one is taken. Example: {"12", "3", "100"} sorts to 3, 12, 100, giving
                // "100". An empty list gives "0". A stored value that is not a string makes the
                // cast throw, which ends in the catch block with nothing marked.
                object regMaxUniqueId = Registry.getValue("MaxUniqueID",
                OsmRegistry.RegistrySection.AnAppPersProfileIF);
                string maxUniqueID = (string)regMaxUniqueId;
                if (maxUniqueID == null)
                {
                    if (UniqueIDs.Count > 0)
                    {
                        UniqueIDs.Sort(Comparer<string>.Create(CompareUniqueIDs));
                        maxUniqueID = (string)UniqueIDs[UniqueIDs.Count-1];
                    }
                    else
                    {
                        maxUniqueID = "0";
                    }
                }
                Logging.LoggingHandler.Log("maxUniqueID: " + maxUniqueID, LOGCATEGORY.UI, 0,
                    LOGSEVERITY.DEBUG);
                 // Missing factory or table ends the scan quietly, with no row added or marked.
                 DataCacheFactory pDataCacheFactory = DataCacheFactory.GetDataCacheFactory();
                    if (pDataCacheFactory == null)
                        return;
                    PhoneBookMaintenanceTableDataTable pPCMTD = pDataCacheFactory.GetPhoneBookMaintenanceTable();
                    if (pPCMTD == null)
                        return;
                
                DataRowCollection dRowsCol = pPCMTD.Rows;
                int numContacts = dRowsCol.Count;
                if (dRowsCol == null)
                    return;

                // The index runs over every row, including deleted ones, which are skipped just
                // below.
                for (int i = 0; i < numContacts; i++)
                {
                    DataRow dRow = dRowsCol[i];
                    if (dRow == null)
                        continue;
                    
                    if (dRow.RowState == DataRowState.Deleted)
                        continue;

                    MailSynch.PhoneBookEntry pbe1 = new MailSynch.PhoneBookEntry();
                    pbe1.UniqueID = dRow["Id"] as string;
                    
                    // Rows whose Id is among the Outlook IDs are left untouched. Only rows missing
                    // from Outlook reach the branch below.
                    if (!UniqueIDs.Contains(pbe1.UniqueID))
                    {
                        //first check if it is a new contact
                        Logging.LoggingHandler.Log("New contact in phone found: " +
                            dataRowToString(ref dRow),
                            LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
                        // A phone row is added to the cache only when both ways are synchronized
                        // and its ID sorts above maxUniqueID. Every other phone row missing from
                        // Outlook is marked for deletion, so with bothWays false all of them are
                        // marked.
                        int iresult = CompareUniqueIDs(pbe1.UniqueID, maxUniqueID);
                        // my new or edited contact                      
                        if (bothWays&&iresult > 0)
                        {
                            Logging.LoggingHandler.Log("To be created in Outlook.", LOGCATEGORY.UI, 0,
                                    LOGSEVERITY.DEBUG);
                            
                            // The entry is filled from the row's columns in the same way as in
                            // SynchronizePhoneToOutlookEx, then copied into a new cache entry.
                            MailSynch.PhoneBookEntry pbeItem = new MailSynch.PhoneBookEntry();
                            pbeItem.Address1 = dRow["Address1"].ToString();
                            pbeItem.Address2 = dRow["Address2"].ToString();
                            pbeItem.Business1 = dRow["Business1"].ToString();
                            pbeItem.Business2 = dRow["Business2"].ToString();
                            pbeItem.Company = dRow["Company"].ToString();
                            pbeItem.Email = dRow["Email"].ToString();
                            pbeItem.FirstName = dRow["FirstName"].ToString();
                            pbeItem.LastName = dRow["LastName"].ToString();
                            pbeItem.Mobile = dRow["Mobile"].ToString();
                            pbeItem.Position = dRow["Position"].ToString();
                            pbeItem.Private = dRow["Private"].ToString();
                            pbeItem.UniqueID = dRow["Id"].ToString();
                            pbeItem.ExternalID = dRow["ExternalID"].ToString();
                            pbeItem.ContactImagePath = (dRow["ImageId"].ToString());

                            MailSynch.MailCacheEntry mceRemoteEntry = new MailSynch.MailCacheEntry();
                                mceRemoteEntry.UpdateFromPhonbookEntry(pbeItem);	
                        
                            if (mceRemoteEntry != null)
                            {
                                pOutlookSynch.AddEntryToCache(mceRemoteEntry);
                                Logging.LoggingHandler.Log("Added to Outlook cache: " +
                                                mceRemoteEntry.ToString(), LOGCATEGORY.UI, 0,
                                                LOGSEVERITY.DEBUG);
                            }
                        }
                        else // old contact not in synch with Outlook
                        {
                            Logging.LoggingHandler.Log("To be deleted in phone.", LOGCATEGORY.UI, 0,
                                LOGSEVERITY.DEBUG);
                            // drsToDelete is a field. Here rows are only collected, and the table
                            // itself is not changed.
                            drsToDelete.Add(dRow);
                        }
                    }
                }
            }
            catch(Exception ex )	{				
                // An exception stops the scan. Rows already marked and entries already added stay
                // as they are.
                Logging.LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LogHumanReadable);
            }
            Logging.LoggingHandler.Log("DeleteOldOCEs completed.", LOGCATEGORY.UI, 0,
                LOGSEVERITY.DEBUG);
        }
        
        /// <summary> Finds the current OCE of the mail cache in the data cache.</summary>
        /// <param name="ReturnRowId">Receives the index of the row holding the UniqueID found.</param>
        /// <returns>EQUID_EQKEY if the UniqueID was found, otherwise NOT_FOUND.</returns>
        private MailSynch.COMPARISON_RESULT FindOCEInDataCache(ref int ReturnRowId)
        {
            Logging.LoggingHandler.Log("FindOCEInDataCache started.", LOGCATEGORY.UI, 0,
                LOGSEVERITY.DEBUG);

            // Uses the mail cache's current entry, so the caller must position the cache cursor
            // before calling.
            MailSynch.MailCacheEntry mceLocal = (MailSynch.MailCacheEntry)pOutlookSynch.CacheCurrent;
            try
            {
                // get phonebook from database
                
                    DataCacheFactory pDataCacheFactory = DataCacheFactory.GetDataCacheFactory();
                if (pDataCacheFactory == null)
                {
                    Logging.LoggingHandler.Log("DataCacheFactory NULL.",
                        LOGCATEGORY.UI, 0, LOGSEVERITY.WARNING);
                    return MailSynch.COMPARISON_RESULT.NOT_FOUND;
                }
                PhoneBookMaintenanceTableDataTable pPCMTD = pDataCacheFactory.GetPhoneBookMaintenanceTable();
                if (pPCMTD == null)
                {
                    Logging.LoggingHandler.Log("PhoneBookMaintenanceTableDataTable NULL.",
                        LOGCATEGORY.UI, 0, LOGSEVERITY.WARNING);
                    return MailSynch.COMPARISON_RESULT.NOT_FOUND;
                }

                DataRowCollection dRowsCol = pPCMTD.Rows;
                int rowCount = dRowsCol.Count;
                if (dRowsCol == null)
                {
                    Logging.LoggingHandler.Log("DataRowCollection NULL.",
                        LOGCATEGORY.UI, 0, LOGSEVERITY.WARNING);
                    return MailSynch.COMPARISON_RESULT.NOT_FOUND;
                }

                // try to find current row in result set
                for (int i = 0; i < rowCount; i++)
                {
                    DataRow dRow = dRowsCol[i];
                    if (dRow == null)
                        continue;

                    if (dRow.RowState == DataRowState.Deleted)
                        continue;

                    MailSynch.PhoneBookEntry pbe = new MailSynch.PhoneBookEntry();
                    pbe.UniqueID = dRow["Id"] as string;
                   
                    //primary keys are equal
                    if (!string.IsNullOrEmpty(pbe.UniqueID) && pbe.UniqueID.Equals(mceLocal.UniqueId))
                    {
                        {
                            ReturnRowId = i;
                            Logging.LoggingHandler.Log("FindOCEInDataCache completed (EQUID_EQKEY).",
                                LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
                            return MailSynch.COMPARISON_RESULT.EQUID_EQKEY;
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and falls through to NOT_FOUND, the same result as a real
                // miss.
                Logging.LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LogHumanReadable);
            }

            Logging.LoggingHandler.Log("FindOCEInDataCache completed (NOT_FOUND).",
                LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
            return MailSynch.COMPARISON_RESULT.NOT_FOUND;
        }

		/// <summary>
		/// Update the existing phonebook data row
		/// </summary>
		/// <param name="dr">phonebook data row</param>
		/// <param name="pbeItem">phonebook entry holding the new values</param>
		private bool UpdatePhoneBookMaintenanceDataRow( ref DataRow dr,
                                                        MailSynch.PhoneBookEntry pbeItem )
		{
			// When called off the control's thread, the same method is re-run through Invoke on
			// the control's thread, and the boxed bool it returns is unboxed.
			if ( this.InvokeRequired )
				return (bool)this.Invoke ( new delegateOfUpdatePhoneBookMaintenanceDataRow(UpdatePhoneBookMaintenanceDataRow),
                                           new object []{dr, pbeItem} );
			// ExternalID is written in its own try block, so a failure there is logged but neither
			// stops the other columns nor changes the result.
			try
			{
                dr["ExternalID"] = pbeItem.ExternalID;
			}
			catch ( Exception ex )
			{
				Logging.LoggingHandler.ExceptionLog ( ex,
													  EXCEPTIONPOLICY.LogHumanReadable );
			}		
			try
			{					
                // Assignments to a DataRow take effect at once. If one fails, the columns assigned
                // before it keep their new values and false is returned.
                dr["Address1"] = pbeItem.Address1;
                dr["Address2"] = pbeItem.Address2;
                dr["Business1"] = pbeItem.Business1;
                dr["Business2"] = pbeItem.Business2;
                dr["Company"] = pbeItem.Company;
                dr["Email"] = pbeItem.Email;
                dr["FirstName"] = pbeItem.FirstName;
                dr["LastName"] = pbeItem.LastName;
                dr["Mobile"] = pbeItem.Mobile;
                dr["Position"] = pbeItem.Position;
                dr["Private"] = pbeItem.Private;
                dr["ImageId"] = pbeItem.ContactImagePath;
            
			}
			catch ( Exception ex )
			{
				Logging.LoggingHandler.ExceptionLog ( ex,
													  EXCEPTIONPOLICY.LogHumanReadable );
				return false;
			}	
			return true;
		}        

		/// <summary>
		/// Reserved for adding a new phonebook data row; no row is added and success is reported.
		/// </summary>
		/// <param name="pbeItem">an storagehelpers phonebook entry ( has to be transferred as we might want to have more members in memory as are stored in the database.</param>
		/// <returns></returns>
		private bool AddPhoneBookMaintenanceDataRow( MailSynch.PhoneBookEntry pbeItem )
		{
			try
			{
			}
			catch ( Exception ex )
			{
				Logging.LoggingHandler.ExceptionLog ( ex,
													  EXCEPTIONPOLICY.LogHumanReadable );
				return false;
			}	
			return true;
		}
        #endregion

		#region "tool strip button event handlers"
		/// <summary>
		/// Send the phonebook data to the PhoneCommunicationManagerApplication
		///  ( which will handle the transfer to the phone )
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripSendButton_Click(object sender, System.EventArgs e)
		{
			UpdatePhoneBook(false);
		}

		#endregion

		#region "control event handlers"
        private void HandleCheckAdaptDefDialWithResetBindings()
        {
            // ResetBindings(false) makes the grid re-read every item while keeping its schema. The
            // DataSource must be a BindingSource, or the cast throws.
            if (CheckAdaptDefDial() == true)
            {
                ((BindingSource)dataGridViewDatas.DataSource).ResetBindings(false);
            }
        }
        #endregion


        #region "BackgroundWorkerOutlookSynchronisationPhoneToOutlook_..."
        private void backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_DoWork(object sender, DoWorkEventArgs e)
        {
            Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_DoWork Begin", LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
            // SYNC_STARTED is raised from the worker thread, not from the control's thread.
            DordeRixManagerEventArg oArgs = new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
                OSM_EVENTREASON.SYNC_STARTED);
            raise_DordeRixEvent(this, ref oArgs);
            // e is passed on, so whatever Save places in e.Result reaches
            // Step0_RunWorkerCompleted.
            pbmActionSL.Save(backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0, e);
            Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_DoWork End", LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
        }

        /// <summary>
        /// Runs on the control's thread. The parent form must implement IStatusDisplayer or the
        /// cast throws. UserState may be a single key or a key array, and the action text is
        /// cleared on each update.
        /// </summary>
        private void backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            const bool b = true;
            Form pcmanager = this.ParentForm;
            IStatusDisplayer displayer = (IStatusDisplayer)pcmanager;
            displayer.SetStatusBarProgress(e.ProgressPercentage);
            if (e.UserState.GetType().IsArray == b)
                displayer.SetStatusBarStateText((string[])e.UserState);
            else
                displayer.SetStatusBarStateText((string)e.UserState);
            displayer.SetStatusBarActionText("");
        }

        /// <summary>
        /// On an error, the failure is shown and logged, and the Outlook step is not started.
        /// </summary>
        private void backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            const bool b = true;
            Logging.LoggingHandler.Log("backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_RunWorkerCompleted", LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
            Form pcmanager = this.ParentForm;
            IStatusDisplayer displayer = (IStatusDisplayer)pcmanager;
            string retVal = "";
            if (e.Error != null)
            {
                localizer.ShowMsgBoxNotOnActiveDeskTop(new string[] { "PBErrorHappened" });
                Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_RunWorkerCompleted exception happened while saving to phone", LOGCATEGORY.UI, 0, LOGSEVERITY.ERROR);
                Logging.LoggingHandler.ExceptionLog(e.Error, EXCEPTIONPOLICY.LogHumanReadable);
            }
            else
            {
                // Result is expected to be an ArrayList. Only a first element that is a string is
                // taken, and anything else leaves retVal empty.
                if (e.Result != null)
                {
                    ArrayList resultList = (ArrayList)e.Result;
                    if (resultList.Count >= 1 && resultList[0].GetType() == typeof(string))
                        retVal = (string)resultList[0];
                }
                // Example: a first element containing "Error:Phonebook full" shows the
                // phonebook-full status. The chain still goes on, and the same text is handed to
                // the next worker.
                if (retVal.Contains("Error:Phonebook full") == b)
                {
                    displayer.SetStatusBarStateText("GUIActMsgErrorPhonebookFull");
                    Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_RunWorkerCompleted Phonebook full exception happened", LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
                }
                // The data cache update is finalized before the Outlook worker starts.
                // RunWorkerAsync throws if that worker is still busy.
                FinalizeDCFUpdate(e, true);
                backgroundWorkerOutlookSynchronisationPhoneToOutlook.RunWorkerAsync(retVal);
            }
        }
		#endregion


        // load the mail cache, synchronize to Outlook and save the mail cache
        private void backgroundWorkerOutlookSynchronisationPhoneToOutlook_DoWork(object sender, DoWorkEventArgs e)
        {
            Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerOutlookSynchronisationPhoneToOutlook_DoWork Begin", LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
            // The Step0 string is copied into Result so that it reaches the final completion
            // handler unchanged.
            if (e.Argument != null)
                e.Result = e.Argument;
            // A background worker thread is not an STA thread, so the cache load runs on its own
            // STA thread. Join blocks this worker until the load ends, so loadMapiCacheFailed is
            // read only after it is set.
            Thread newThread = new Thread(new ThreadStart(callLoadMailCache));
            newThread.SetApartmentState(System.Threading.ApartmentState.STA);
            newThread.Start();
            newThread.Join();
            if ( ! loadMapiCacheFailed)    
            {
                // The return value is ignored, so the mail cache is saved even when
                // synchronisation returned false. When the load failed, neither step runs.
                SynchronizePhoneToOutlookEx((BackgroundWorker)sender, e); // Outlook synchronisation
                pOutlookSynch.OpenAccess();
                pOutlookSynch.SaveMailCache((BackgroundWorker)sender, true);
                pOutlookSynch.CloseAccess();
            }
            Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerOutlookSynchronisationPhoneToOutlook_DoWork End", LOGCATEGORY.UI, 0, LOGSEVERITY.DEBUG);
        }
        
        /// <summary>
        /// Same as the Step0 progress handler, except that the action text is left as it is.
        /// </summary>
        private void backgroundWorkerOutlookSynchronisationPhoneToOutlook_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            const bool b = true;
            Form pcmanager = this.ParentForm;
            IStatusDisplayer displayer = (IStatusDisplayer)pcmanager;
            displayer.SetStatusBarProgress(e.ProgressPercentage);
            if (e.UserState.GetType().IsArray == b)
                displayer.SetStatusBarStateText((string[])e.UserState);
            else
                displayer.SetStatusBarStateText((string)e.UserState);
        }

        private void backgroundWorkerOutlookSynchronisationPhoneToOutlook_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            const bool b = true;
            Form pcmanager = this.ParentForm;
            IStatusDisplayer displayer = (IStatusDisplayer)pcmanager;

            string retVal = "";
            // Only a string result is used. It is the Step0 text passed through the DoWork
            // handler.
            if (e.Result != null && e.Result.GetType() == typeof(string))
            {
                retVal = (string)e.Result;
            }
            if (e.Error != null)
            {
                Logging.LoggingHandler.ExceptionLog(e.Error, EXCEPTIONPOLICY.LogHumanReadable);
            }
            // Progress is reset first. A cache load failure then replaces whichever state text was
            // just set.
            displayer.SetStatusBarProgress(0);
            if (retVal.Contains("Error:Phonebook full") == b)
            {
                displayer.SetStatusBarStateText("GUIActMsgErrorPhonebookFull");
            }
            else
            {
                displayer.SetStatusBarStateText("GUIActMsgReady");
            }
            if (loadMapiCacheFailed)
            {
                displayer.SetStatusBarStateText("GUIActMsgOutlookSyncError");
                DordeRixManagerEventArg oArgsPBMT3 = new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
                    OSM_EVENTREASON.OutlookSyncPBMUserControlFilled);
                raise_DordeRixEvent(this, ref oArgsPBMT3);
            }
            // The controls are re-enabled only here, at the end of the two-worker chain.
            bButtonEnableAllowed = true;
            this.toolStripSendButton.Enabled = true;
            this.toolStripSplitButtonSynchronize.Enabled = true;
            this.tabControl.Enabled = true;
            this.Cursor = Cursors.Default;
//perform further handling after synchronizing of phonebook changes with outlookcache is completed
			DordeRixManagerEventArg oArgsSyncCompO2P = new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
																				OSM_EVENTREASON.SYNC_COMPLETED);
			// Three events are raised in order: synchronisation completed, a request for phone
			// book maintenance data, and notice that the data cache has changed.
			raise_DordeRixEvent(this, ref oArgsSyncCompO2P);            
            DordeRixManagerEventArg oArgsGetPBMD = new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
                OSM_EVENTREASON.GetPhoneBookMaintenanceData);
            raise_DordeRixEvent(this, ref oArgsGetPBMD);
            DordeRixManagerEventArg oArgsMaintainContacts = new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
                OSM_EVENTREASON.PhoneBookDataCacheHasChanged);
            raise_DordeRixEvent(this, ref oArgsMaintainContacts);
        }
    }
}
