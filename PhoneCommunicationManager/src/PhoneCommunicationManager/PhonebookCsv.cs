/*
 * Writes phone data tables to separator-delimited text files and reads group rows back from one.
 * AbstractCsv holds the separator and the header option and provides SaveTable, which writes a
 * single table. CsvGroups sets both options in its constructor. Its Load passes each data line's
 * first three fields to the data cache factory, collecting them into an ArrayList kept in the
 * worker's result. Its Save writes the added, modified and deleted group tables to three separate
 * files.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Data;

namespace PhoneCommunicationManager
{
    public abstract class AbstractCsv : ICsv
    {
        #region privatge members
        /// <summary>
        /// Set by subclasses; saving joins cells with it, and loading splits on it, where each of
        /// its characters counts as a separator.
        /// </summary>
        protected string m_Seperator;
        /// <summary>
        /// When true, saving writes the column names as the first line and loading skips the first
        /// line.
        /// </summary>
        protected bool m_UseColumnLine;
        #endregion

        #region ICsv Members

        public abstract bool Load(string fileName, BackgroundWorker worker, DoWorkEventArgs e);
        public abstract bool Save(string fileName, BackgroundWorker worker, DoWorkEventArgs e);
        protected virtual bool SaveTable(BackgroundWorker worker, DoWorkEventArgs e, string csvFileName, DataTable csvDataTable)
        {
            // A null table or an empty file name returns false without touching the disk.
            if ((csvDataTable != null) && (string.IsNullOrEmpty(csvFileName) != true))
            {
                bool ret = true;
                FileStream filestream = null;
                StreamWriter sw = null;
                StringBuilder sb = new StringBuilder(101);

                try
                {
                    // FileMode.Create replaces any existing file.
                    filestream = new FileStream(csvFileName, FileMode.Create, FileAccess.Write);
                    sw = new StreamWriter(filestream, Encoding.Default);
                    string seperator = "";

                    if (m_UseColumnLine == true)
                    {
                        foreach (DataColumn dc in csvDataTable.Columns)
                        {
                            // The separator starts empty and is set after the first cell, so no
                            // line begins with one. With columns Id and Name and ";", the header
                            // is Id;Name and a row may read 1;Family.
                            sb.Append(seperator).Append(dc.ColumnName);
                            seperator = m_Seperator;
                        }
                        sw.WriteLine(sb.ToString());
                    }

                    foreach (DataRow dr in csvDataTable.Rows)
                    {
                        seperator = "";
                        // The builder is reused across lines; clearing it drops the previous line.
                        sb.Remove(0, sb.Length);
                        foreach (DataColumn dc in csvDataTable.Columns)
                        {
                            sb.Append(seperator).Append(dr[dc.ColumnName]);
                            seperator = m_Seperator;
                        }
                        sw.WriteLine(sb.ToString());
                    }

                }
                catch (Exception)
                {
                    // Any write error gives false; lines written before the error stay in the
                    // file.
                    ret = false;
                }
                finally
                {
                    if (sw != null)
                        sw.Close();

                    if (filestream != null)
                        filestream.Close();
                }

                return ret;

            }
            return false;
        }
        #endregion
    }

    public class CsvGroups : AbstractCsv
    {
        public CsvGroups(string seperator, bool useColumnLine)
        {
            m_Seperator = seperator;
            m_UseColumnLine = useColumnLine;
        }

        #region ICsv Members

        public override bool Load(string fileName, BackgroundWorker worker, DoWorkEventArgs e)
        {
            StreamReader sr = null;
            ArrayList list;
            // An existing list in e.Result is reused, so several loads collect into one list. It
            // is stored back before reading, so rows added before a failure are kept there.
            if (e.Result != null)
            {
                list = (ArrayList)e.Result;
            }
            else
            {
                list = new ArrayList();
            }
            e.Result = list;
            
            try
            {
                sr = new StreamReader(fileName);
                string[] columns;
                bool useColumnLine = m_UseColumnLine;
                while (sr.EndOfStream != true)
                {
                    columns = sr.ReadLine().Split(m_Seperator.ToCharArray());
                    // Only the first line is skipped; a local copy is used so the field keeps its
                    // value.
                    if (useColumnLine == true)
                    {
                        useColumnLine = false;
                        continue;
                    }
                    DataCacheFactory.GetDataCacheFactory().GroupRowsToBeAddedToDataCache(list, 
                        columns[0],
                        columns[1],
                        columns[2]);
                }
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }
            return true;
        }

        public override bool Save(string fileName, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // For groups.csv the files are groups.csv.Added, groups.csv.Modified and
            // groups.csv.Deleted, matched by index to the tables below.
            string[] csvFileNames = { fileName + ".Added", fileName + ".Modified", fileName + ".Deleted" };           
            PhoneDataCache.GroupTableDataTable[] csvDataTables = new PhoneDataCache.GroupTableDataTable[3];
            DataCacheFactory DataCacheFactoryInstance = DataCacheFactory.GetDataCacheFactory();
            csvDataTables[0] = DataCacheFactoryInstance.GetAddedToGroupTable();
            csvDataTables[1] = DataCacheFactoryInstance.GetModifiedToGroupTable();
            csvDataTables[2] = DataCacheFactoryInstance.GetDeletedToGroupTable();
            
            bool ret = true;
            for (int i=0; i<3; i++)
            {
                // A missing table writes no file; a failed write of a present table makes
                // Save return false, while the remaining files are still written.
                if ((csvDataTables[i] != null) && (SaveTable(worker, e, csvFileNames[i], csvDataTables[i]) != true))
                    ret = false;
            }
            
            
            return ret;
        }

        #endregion
    }
}
