/*
 * Reads and writes image rows as separator-delimited text for a background worker. Load passes the
 * first two fields of each line to the shared data cache factory, collecting rows in the worker's
 * result list, while Save writes the cache's added, modified and deleted image tables to three
 * files through SaveTable.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections;

namespace PhoneCommunicationManager
{
    public class CsvImages : AbstractCsv
    {
        public CsvImages(string seperator, bool useColumnLine)
        {
            m_Seperator = seperator;
            m_UseColumnLine = useColumnLine;
        }

        public override bool Load(string fileName, BackgroundWorker worker, DoWorkEventArgs e)
        {
            StreamReader sr = null;
            string[] items;
            bool firstItem;

            ArrayList rowsArrayList;

            // A list already in e.Result is reused, so repeated loads append to it; storing it
            // back hands it to the worker's caller.
            if (e.Result != null)
            {
                rowsArrayList = (ArrayList)e.Result;
            }
            else
            {
                rowsArrayList = new ArrayList();
            }
            e.Result = rowsArrayList;

            try
            {
                sr = new StreamReader(fileName);
                String line = m_Seperator;

                // With a column line, the first line read is skipped as a header.
                firstItem = m_UseColumnLine;
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    // Each separator character is a delimiter; every data line needs at least two
                    // fields.
                    items = line.Split(m_Seperator.ToCharArray());

                    if (firstItem)
                    {
                        firstItem = false;
                    }
                    else
                    {
                        DataCacheFactory.GetDataCacheFactory().ImageRowsToBeAddedToDataCache(rowsArrayList, items[0], items[1]);
                    }
                }
            }
            finally
            {
                // The reader closes even when reading or caching throws; the exception still
                // propagates.
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return true;
        }

        public override bool Save(string fileName, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // For "img.csv" this gives img.csv.Added, img.csv.Modified and img.csv.Deleted,
            // matched by index to the tables.
            string[] appendTxt = { fileName + ".Added", fileName + ".Modified", fileName + ".Deleted" };

            PhoneDataCache.ImagesTableDataTable[] tables = {
                DataCacheFactory.GetDataCacheFactory().GetAddedToImagesTable(),
                DataCacheFactory.GetDataCacheFactory().GetModifiedToImagesTable(),
                DataCacheFactory.GetDataCacheFactory().GetDeletedToImagesTable()};

            bool ret = true;
            int idx = 0;

            do
            {
                // Null tables are skipped; one failed save returns false, but the remaining tables
                // are still saved.
                if ((tables[idx] != null) && (SaveTable(worker, e, appendTxt[idx], tables[idx]) != true))
                    ret = false;
                idx++;
            }
            while (idx < 3);

            return ret;
        }
    }
}
