/*
 * Reads and writes phone book data as CSV files, choosing each file's field separator from its
 * first line. The five-argument Load handles optional images, groups and phone book entries files
 * in that order, passing the same worker and DoWorkEventArgs to CsvImages, CsvGroups and
 * CsvPhoneBookEntries. A file that cannot be read, or has no separator, is reported but does not
 * stop the remaining files. The three-argument Load handles a single phone book file and marks the
 * work cancelled on such errors. Save always writes with a semicolon separator.
 */
#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;

using System.ComponentModel;
using System.Collections;
using Logging;
using Common;

#endregion

namespace PhoneCommunicationManager
{
    public class PhoneBookMaintananceActionCsv : PhoneBookMaintananceAction<OperaPhoneCommMgrStreamEventArgs>
    {
        #region Constructor/Destructor
        #endregion

        #region Start/Stop
        /// <summary>
        /// A null file name skips that file. The loaders' own return values are ignored here, and
        /// the method returns 0 whatever happened.
        /// </summary>
        public virtual int Load(BackgroundWorker worker, DoWorkEventArgs e, string filenamePhoneBookEntries, string filenameImagesEntries, string filenameGroupsEntries)
        {
            if (filenameImagesEntries != null)
            {
                string csvImageSeparater = GetSeperaterOfCsv(filenameImagesEntries);
                // An empty separator means the file is missing, unreadable or has no ';' or ',' in
                // its first line. "ERROR_ACCESS" is longer than one character, so it is tested
                // before the length check.
                if (csvImageSeparater.Equals("ERROR_ACCESS") == true)
                {
                    ReportAccessError(worker, e);
                }
                else if (csvImageSeparater.Length >= 1)
                {
                    // The separator found in the first line is passed to the loader, so a file
                    // whose first line is "Name;Number" is read with ";".
                    CsvImages csvImage = new CsvImages(csvImageSeparater, true);

                    if (worker != null)
                    {
                        // Progress 1 and 100 bracket each file, so the percentage starts over for
                        // every file loaded in this call.
                        worker.ReportProgress(1, "GUIActMsgBeginLoadingImagesCSV");
                    }
                    csvImage.Load(filenameImagesEntries, worker, e);
                    if (worker != null)
                    {
                        worker.ReportProgress(100, "GUIActMsgEndLoadingImagesCSV");
                    }
                }
                else
                {
                    // Reached when the file is missing, failed to open with an error other than
                    // IOException, or has a first line that is empty or lacks both ';' and ','.
                    if (e.Result == null)
                    {
                        e.Result = new System.Collections.ArrayList();
                    }
                }
            }
            if (filenameGroupsEntries != null)
            {
                string csvGroupSeparater = GetSeperaterOfCsv(filenameGroupsEntries);
                if (csvGroupSeparater.Equals("ERROR_ACCESS") == true)
                {
                    ReportAccessError(worker, e);
                }
                else if (csvGroupSeparater.Length >= 1)
                {
                    CsvGroups csvGroup = new CsvGroups(csvGroupSeparater, true);

                    if (worker != null)
                    {
                        worker.ReportProgress(1, "GUIActMsgBeginLoadingGroupsCSV");
                    }
                    csvGroup.Load(filenameGroupsEntries, worker, e);
                    if (worker != null)
                    {
                        worker.ReportProgress(100, "GUIActMsgEndLoadingGroupsCSV");
                    }
                }
                else
                {
                    if (e.Result == null)
                    {
                        e.Result = new System.Collections.ArrayList();
                    }
                }
            }
            if (filenamePhoneBookEntries != null)
            {
                string csvPbeSeparater = GetSeperaterOfCsv(filenamePhoneBookEntries);
                if (csvPbeSeparater.Equals("ERROR_ACCESS") == true)
                {
                    ReportAccessError(worker, e);
                }
                else if (csvPbeSeparater.Length >= 1)
                {
                    CsvPhoneBookEntries csvPbe = new CsvPhoneBookEntries(csvPbeSeparater, true);

                    if (worker != null)
                    {
                        worker.ReportProgress(1, "GUIActMsgBeginLoadingPBCSV");
                    }
                    csvPbe.Load(filenamePhoneBookEntries, worker, e);
                    if (worker != null)
                    {
                        worker.ReportProgress(100, "GUIActMsgEndLoadingPBCSV");
                    }
                }
                else
                {
                    if (e.Result == null)
                    {
                        e.Result = new System.Collections.ArrayList();
                    }
                }
            }

            return 0;
        }
        /// <summary>
        /// A file of the three that cannot be accessed is reported; like a file without a
        /// separator, it leaves Result an empty list only if no earlier file filled it.
        /// </summary>
        private static void ReportAccessError(BackgroundWorker worker, DoWorkEventArgs e)
        {
            if (worker != null)
            {
                worker.ReportProgress(0, "GUIActMsgFileAccessError");
            }
            if (e.Result == null)
            {
                e.Result = new System.Collections.ArrayList();
            }
        }

        /// <summary>
        /// Unlike the five-argument Load, both error branches here replace Result with an empty
        /// list whether or not it was already set, and they also set Cancel.
        /// </summary>
        public virtual int Load(BackgroundWorker worker, DoWorkEventArgs e, string filenamePhoneBookEntries)
        {
            bool bTrue = true;

            if (filenamePhoneBookEntries != null)
            {
                string csvSeparater = GetSeperaterOfCsv(filenamePhoneBookEntries);
                if (csvSeparater.Equals("ERROR_ACCESS") == bTrue)
                {
                    if (worker != null)
                    {
                        worker.ReportProgress(0, "GUIActMsgFileAccessError");
                    }
                    e.Result = new System.Collections.ArrayList();
                    e.Cancel = true;
                }
                else if (csvSeparater.Length >= 1)
                {
                    CsvPhoneBookEntries csvPbe = new CsvPhoneBookEntries(csvSeparater, true);

                    if (worker != null)
                    {
                        worker.ReportProgress(1, "GUIActMsgBeginLoadingPBCSV");
                    }
                    // Only here is the loader's bool result checked. A false result reports
                    // GUIActMsgError but, unlike the branches above, leaves Result and Cancel to
                    // the loader.
                    if (csvPbe.Load(filenamePhoneBookEntries, worker, e) == bTrue)
                    {
                        if (worker != null)
                        {
                            worker.ReportProgress(100, "GUIActMsgEndLoadingPBCSV");
                        }
                    }
                    else
                    {
                        if (worker != null)
                        {
                            worker.ReportProgress(0, "GUIActMsgError");
                        }
                    }
                }
                else
                {
                    // Reached when the file is missing, or its first line is empty or has no ';'
                    // or ','.
                    if (worker != null)
                    {
                        worker.ReportProgress(0, "GUIActMsgError");
                    }
                    e.Result = new System.Collections.ArrayList();
                    e.Cancel = true;
                }
            }
            return 0; 
        }
        public virtual int Save(BackgroundWorker worker, DoWorkEventArgs e, string filenamePhoneBookEntries)
        { 
            bool bTrue = true;

            if (filenamePhoneBookEntries != null)
            {
                // The separator is fixed to ";" no matter which separator the file was loaded
                // with.
                CsvPhoneBookEntries csvPbe = new CsvPhoneBookEntries(";", true);

                // A false result from the loader is only reported through progress; the method
                // still returns 0.
                if (csvPbe.Save(filenamePhoneBookEntries, worker, e) != bTrue)
                {
                    if (worker != null)
                    {
                        worker.ReportProgress(0, "GUIActMsgError");
                    }
                }
            }

            return 0; 
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Returns ";" when the first line contains a semicolon, even if it also has commas.
        /// Otherwise it returns ",", then "ERROR_ACCESS" after an IOException, and otherwise an
        /// empty string. For example, "Name;Phone,Mobile" gives ";" and "Name,Phone" gives ",".
        /// </summary>
        private string GetSeperaterOfCsv(string sCsvFile)
        {
            bool bTrue = true;
            string sFirstLine = "";

            StreamReader sr = null;

            // A file that does not exist skips the read and yields an empty string, not
            // ERROR_ACCESS.
            if (File.Exists(sCsvFile) == bTrue)
            {
                try
                {
                    sr = new StreamReader(sCsvFile);
                    // Only the first line is read. ReadLine returns null for an empty file, and
                    // the IsNullOrEmpty test below turns that into an empty result.
                    sFirstLine = sr.ReadLine();
                }
                catch(System.IO.IOException)
                {
                    // An IOException, such as a file locked by another process, is the only case
                    // marked as an access error.
                    sFirstLine = "ERROR_ACCESS";
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    // The reader is closed whether or not ReadLine threw.
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }

            if (!string.IsNullOrEmpty(sFirstLine))
            {
                if (sFirstLine.Contains(";") == bTrue)
                {
                    return ";";
                }
                else if (sFirstLine.Contains(",") == bTrue)
                {
                    return ",";
                }
                else  if (sFirstLine.Equals("ERROR_ACCESS") == bTrue)
                {
                    // "ERROR_ACCESS" contains neither ';' nor ',', so it reaches this test. A
                    // first line that reads exactly ERROR_ACCESS is returned the same way.
                    return sFirstLine;
                }
            }

            return "";
        }

        #endregion

        #region Event Functions

        #region Member Fields

        // Member(s)
        public event SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixManagerEvent;

        #endregion

        #region Member Methods

        /// <summary>
        /// Event get fired when the dorderix manager has a event for the application.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="osmEventArgs_">The dorderix manager event args.</param>
        protected void raise_DordeRixManagerEvent(object sender, ref SolbeTix.DordeRixManagerEventArg osmEventArgs_)
        {
            // The delegate is copied to a local first, so the null test and the call use the same
            // handler list even if handlers are removed in between.
            SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = DordeRixManagerEvent;
            if (handler != null)
            {
                handler(sender, ref osmEventArgs_);
            }
        }

        #endregion

        #endregion
    }
}
