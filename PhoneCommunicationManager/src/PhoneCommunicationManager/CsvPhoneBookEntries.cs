/*
 * Reads phone book entries from delimited text files and exports the cached phone book as a table
 * with the same canonical columns. The constructor sets the separator and whether the first line
 * names the columns, then fills HeaderTrans, an alias table that maps many English and German
 * header spellings to twelve canonical names. Load turns each header cell into a canonical name
 * through GetConvertedHeader and finds each field's column by that name. For every line it cleans
 * and truncates the fields, picks a default dial type, and hands the line to the data cache
 * factory. Save walks the cached maintenance rows in canonical key order and passes the filled
 * DataTable to SaveTable, so without a header line Load assumes exactly the column order Save
 * builds.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using Logging;
using PhoneCommunicationManager;

namespace PhoneCommunicationManager
{
    // import entries from a csv-file,
    // export all entries to a csv-file
    public class CsvPhoneBookEntries : AbstractCsv
    {
        /// <summary>
        /// Maps each canonical column name to every header spelling accepted for it. It is filled
        /// once by InitData and read only by GetConvertedHeader. Keys keep their insertion order,
        /// which fixes the column order used when no header line is read and on export.
        /// </summary>
        NameValueCollection HeaderTrans;

        /// <summary>
        /// The separator string is later turned into a character array for Split, so each character
        /// in it is a delimiter on its own; for example "; " would cut a line at both semicolons
        /// and spaces. InitData must run here because both Load and Save read HeaderTrans.
        /// </summary>
        public CsvPhoneBookEntries(string seperator, bool useColumnLine)
        {
            m_Seperator = seperator;
            m_UseColumnLine = useColumnLine;
            InitData();
        }

        /// <summary>
        /// Returns true after the last line, and false when no known column is found or when any
        /// exception occurs inside the try block, which is then logged. When a BackgroundWorker
        /// passes event args, e.Result is set to the same list that every call to
        /// PBERowsToBeAddedToDataCache receives, so whatever that call puts there stays visible to
        /// the caller even if a later line fails.
        /// </summary>
        public override bool Load(string fileName, BackgroundWorker worker, DoWorkEventArgs e)
        {
            int idx;
            // Holds one slot per looked-up canonical name, in the order assigned below; -1 means
            // that name has no column in this file.
            int[] arrHeaderColmNo = new int[16];
            string[] arrRowConvHeader;
            string strLastName, strFirstName, strBusiness1, strBusiness2, strMobile, strPrivate, strCompany;
            string strAddress1a, strAddress1b, strAddress1, strAddress2a, strAddress2b, strAddress2;
            string strPosition, strEmail, strDefaultDial;
            StreamReader objFile = null;
            ArrayList resultPhoneEntries;
            string tmpFile1 = "temp.csv";
            // Gets the cache factory once; it supplies the column length limits and takes each
            // finished entry.
            DataCacheFactory datacachef = DataCacheFactory.GetDataCacheFactory();
            DefImageType imgtype;

            // preset result if worker-thread is called
            if (e != null)
            {
                // An existing list in e.Result is reused rather than replaced, so entries already
                // in it are kept and new ones are added after them.
                if (e.Result != null)
                {
                    // The cast expects e.Result to hold an ArrayList; any other type throws here,
                    // before the try block, so that exception is neither caught nor logged by this
                    // method.
                    resultPhoneEntries = (ArrayList)e.Result;
                }
                else
                {
                    resultPhoneEntries = new ArrayList();
                }
                e.Result = resultPhoneEntries;
            }
            else
            {
                // Without event args the list is local, and the caller sees only the returned
                // flag.
                resultPhoneEntries = new ArrayList();
            }

            try
            {
                // Reads the file with Encoding.Default, so umlaut aliases such as "Geschäft" match
                // only when the file was written in that same encoding.
                objFile = new StreamReader(fileName, Encoding.Default);
                // m_UseColumnLine decides whether the first line is a header or already a data
                // line.
                if (m_UseColumnLine == true)
                {
                    // An empty file makes ReadLine return null, so Split throws and the method
                    // ends in the catch block with false. Header cells keep any surrounding quotes
                    // here, which is why HeaderTrans also lists quoted spellings.
                    arrRowConvHeader = objFile.ReadLine().Split(m_Seperator.ToCharArray());
                    arrRowConvHeader = GetConvertedHeader(arrRowConvHeader);
                }
                else
                {
                    // Without a header line the columns are taken to be the canonical keys in
                    // HeaderTrans order: LastName, FirstName, Business1, Business2, Mobile1,
                    // Private1, Company1, Address1, Address2, Position, Email1, DefaultDial.
                    arrRowConvHeader = GetConvertedHeader(null);
                }

                // stringarray containing all known headernames
                // reads index of column-header in the line
                arrHeaderColmNo[0] = Array.IndexOf(arrRowConvHeader, "LastName");
                // Array.IndexOf returns the first match. When two file columns map to the same
                // canonical name, for example "Business" and "Geschäft" both becoming Business1,
                // only the leftmost of them is read.
                arrHeaderColmNo[1] = Array.IndexOf(arrRowConvHeader, "FirstName");
                arrHeaderColmNo[2] = Array.IndexOf(arrRowConvHeader, "Business1");
                arrHeaderColmNo[3] = Array.IndexOf(arrRowConvHeader, "Business2");
                arrHeaderColmNo[4] = Array.IndexOf(arrRowConvHeader, "Mobile1");
                arrHeaderColmNo[5] = Array.IndexOf(arrRowConvHeader, "Private1");
                arrHeaderColmNo[6] = Array.IndexOf(arrRowConvHeader, "Company1");
                arrHeaderColmNo[7] = Array.IndexOf(arrRowConvHeader, "Address1");
                arrHeaderColmNo[8] = Array.IndexOf(arrRowConvHeader, "Address1_1st");
                arrHeaderColmNo[9] = Array.IndexOf(arrRowConvHeader, "Address1_2nd");
                arrHeaderColmNo[10] = Array.IndexOf(arrRowConvHeader, "Address2");
                arrHeaderColmNo[11] = Array.IndexOf(arrRowConvHeader, "Address2_1st");
                arrHeaderColmNo[12] = Array.IndexOf(arrRowConvHeader, "Address2_2nd");
                arrHeaderColmNo[13] = Array.IndexOf(arrRowConvHeader, "Position");
                arrHeaderColmNo[14] = Array.IndexOf(arrRowConvHeader, "Email1");
                arrHeaderColmNo[15] = Array.IndexOf(arrRowConvHeader, "DefaultDial");
                int j;
                bool blnFound = false;
                // Loading goes on if at least one of the sixteen names was found. A header that
                // matches nothing returns false before any data line is read, and the finally
                // block still closes the reader.
                for (j = 0; j < arrHeaderColmNo.Length; j++)
                {
                    if (arrHeaderColmNo[j] >= 0)
                    {
                        blnFound = true;
                    }
                }
                if (blnFound == false)
                {
                    return false;
                }

                // Each remaining line becomes one entry, blank lines included. A blank line splits
                // into a single empty field, so it yields an entry with every text field empty and
                // the DF type.
                while (!(objFile.EndOfStream))
                {
                    // The split is plain, so quotes do not protect a separator: a quoted value
                    // containing the separator ends up in two fields and shifts every later field
                    // one place right.
                    string[] strRow = objFile.ReadLine().Split(m_Seperator.ToCharArray());
                    for (idx = 0; idx < strRow.Length; idx++)
                    {
                        // Only a field that both starts and ends with a double quote loses its
                        // outer pair; inner quotes and one-sided quotes remain. For example
                        // "\"Doe\"" becomes "Doe", while "\"Doe" is kept unchanged.
                        if (strRow[idx].StartsWith("\"") == true && strRow[idx].EndsWith("\"") == true)
                        {
                            strRow[idx] = strRow[idx].Substring(1, strRow[idx].Length - 2);
                        }
                    }
                    idx = arrHeaderColmNo[0];
                    // A missing column (-1) or a line shorter than the header gives an empty
                    // string, so ragged lines load with blanks instead of throwing. The fifteen
                    // fields below follow the same pattern.
                    if (idx >= 0 && idx < strRow.Length)
                        strLastName = strRow[idx];
                    else strLastName = "";
                    idx = arrHeaderColmNo[1];
                    if (idx >= 0 && idx < strRow.Length)
                        strFirstName = strRow[idx];
                    else strFirstName = "";
                    idx = arrHeaderColmNo[2];
                    if (idx >= 0 && idx < strRow.Length)
                        strBusiness1 = strRow[idx];
                    else strBusiness1 = "";
                    idx = arrHeaderColmNo[3];
                    if (idx >= 0 && idx < strRow.Length)
                        strBusiness2 = strRow[idx];
                    else strBusiness2 = "";
                    idx = arrHeaderColmNo[4];
                    if (idx >= 0 && idx < strRow.Length)
                        strMobile = strRow[idx];
                    else strMobile = "";
                    idx = arrHeaderColmNo[5];
                    if (idx >= 0 && idx < strRow.Length)
                        strPrivate = strRow[idx];
                    else strPrivate = "";
                    idx = arrHeaderColmNo[6];
                    if (idx >= 0 && idx < strRow.Length)
                        strCompany = strRow[idx];
                    else strCompany = "";
                    idx = arrHeaderColmNo[7];
                    if (idx >= 0 && idx < strRow.Length)
                        strAddress1 = strRow[idx];
                    else strAddress1 = "";
                    idx = arrHeaderColmNo[8];
                    if (idx >= 0 && idx < strRow.Length)
                        strAddress1a = strRow[idx];
                    else strAddress1a = "";
                    idx = arrHeaderColmNo[9];
                    if (idx >= 0 && idx < strRow.Length)
                        strAddress1b = strRow[idx];
                    else strAddress1b = "";
                    idx = arrHeaderColmNo[10];
                    if (idx >= 0 && idx < strRow.Length)
                        strAddress2 = strRow[idx];
                    else strAddress2 = "";
                    idx = arrHeaderColmNo[11];
                    if (idx >= 0 && idx < strRow.Length)
                        strAddress2a = strRow[idx];
                    else strAddress2a = "";
                    idx = arrHeaderColmNo[12];
                    if (idx >= 0 && idx < strRow.Length)
                        strAddress2b = strRow[idx];
                    else strAddress2b = "";
                    idx = arrHeaderColmNo[13];
                    if (idx >= 0 && idx < strRow.Length)
                        strPosition = strRow[idx];
                    else strPosition = "";
                    idx = arrHeaderColmNo[14];
                    if (idx >= 0 && idx < strRow.Length)
                        strEmail = strRow[idx];
                    else strEmail = "";
                    idx = arrHeaderColmNo[15];
                    if (idx >= 0 && idx < strRow.Length)
                        strDefaultDial = strRow[idx];
                    else strDefaultDial = "";

                    if (strAddress1.Length <= 0)
                    {
                        if (strAddress1a.Length > 0 || strAddress1b.Length > 0)
                        {
                            strAddress1 = strAddress1a + "; " + strAddress1b;
                        }
                    }
                    if (strAddress2.Length <= 0)
                    {
                        if (strAddress2a.Length > 0 || strAddress2b.Length > 0)
                        {
                            strAddress2 = strAddress2a + "; " + strAddress2b;
                        }
                    }

                    // entsprechende Spaltenlaenge ermitteln
                    idx = datacachef.GetPhoneBookMaintenanceTable().LastNameColumn.MaxLength;
                    // Text longer than the matching column's MaxLength in the phone book
                    // maintenance table is cut to that length. For example, a 60-character last
                    // name with a MaxLength of 50 keeps its first 50 characters. DefaultDial is
                    // not cut because it is cleared before being passed on.
                    if (strLastName.Length > idx)
                        strLastName = strLastName.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().FirstNameColumn.MaxLength;
                    if (strFirstName.Length > idx)
                        strFirstName = strFirstName.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().Business1Column.MaxLength;
                    if (strBusiness1.Length > idx)
                        strBusiness1 = strBusiness1.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().Business2Column.MaxLength;
                    if (strBusiness2.Length > idx)
                        strBusiness2 = strBusiness2.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().MobileColumn.MaxLength;
                    if (strMobile.Length > idx)
                        strMobile = strMobile.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().PrivateColumn.MaxLength;
                    if (strPrivate.Length > idx)
                        strPrivate = strPrivate.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().CompanyColumn.MaxLength;
                    if (strCompany.Length > idx)
                        strCompany = strCompany.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().Address1Column.MaxLength;
                    if (strAddress1.Length > idx)
                        strAddress1 = strAddress1.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().Address2Column.MaxLength;
                    if (strAddress2.Length > idx)
                        strAddress2 = strAddress2.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().PositionColumn.MaxLength;
                    if (strPosition.Length > idx)
                        strPosition = strPosition.Substring(0, idx);
                    idx = datacachef.GetPhoneBookMaintenanceTable().EmailColumn.MaxLength;
                    if (strEmail.Length > idx)
                        strEmail = strEmail.Substring(0, idx);

                    // DF remains the type when the line has none of the four numbers.
                    imgtype = DefImageType.DF;
                    bool blnDefaultSet = false;
                    // An explicit DefaultDial of "1" to "4" wins only if the number it points at
                    // is non-empty. Any other text, or a code pointing at an empty number, leaves
                    // blnDefaultSet false and falls through to the automatic choice below.
                    if (strDefaultDial.Length > 0)
                    {
                        if (strDefaultDial.Equals("1") == true && strBusiness1.Length > 0)    // Dial Business 1
                        {
                            imgtype = DefImageType.B1;
                            blnDefaultSet = true;
                        }
                        else if (strDefaultDial.Equals("2") == true && strBusiness2.Length > 0) // Dial Business 2
                        {
                            imgtype = DefImageType.B2;
                            blnDefaultSet = true;
                        }
                        else if (strDefaultDial.Equals("3") == true && strMobile.Length > 0) // Dial Mobile
                        {
                            imgtype = DefImageType.M1;
                            blnDefaultSet = true;
                        }
                        else if (strDefaultDial.Equals("4") == true && strPrivate.Length > 0) // Dial Private
                        {
                            imgtype = DefImageType.P1;
                            blnDefaultSet = true;
                        }
                    }
                    // load ImageType from number
                    if (blnDefaultSet == false)
                    {
                        // The automatic choice takes the first non-empty number in the order
                        // Business1, Business2, Mobile, Private. For example, DefaultDial "3" with
                        // Mobile and Business1 empty and Business2 "555" ends as B2.
                        if (strBusiness1.Length > 0)
                        {
                            imgtype = DefImageType.B1;
                        }
                        else if (strBusiness2.Length > 0)
                        {
                            imgtype = DefImageType.B2;
                        }
                        else if (strMobile.Length > 0)
                        {
                            imgtype = DefImageType.M1;
                        }
                        else if (strPrivate.Length > 0)
                        {
                            imgtype = DefImageType.P1;
                        }
                    }

                    // The dial code is already expressed by imgtype, so the raw column text is
                    // cleared and only the type reaches the cache.
                    strDefaultDial = "";
                    // resultPhoneEntries is passed as the collection argument with every line. The
                    // leading empty string, the trailing false and the two trailing empty strings
                    // are the same for every line.
                    datacachef.PBERowsToBeAddedToDataCache(resultPhoneEntries, "",
                            imgtype, strLastName, strFirstName, strBusiness1, strBusiness2, strMobile, strPrivate,
                            strAddress1, strAddress2, strCompany, strPosition, strEmail, strDefaultDial, false, "", "");
                }
                // True means every line was processed; the finally block then closes the reader.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception inside the try block, from opening the file to handling a field,
                // is logged and turned into false. Nothing already handed to the cache for earlier
                // lines is removed by this method.
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
                if (objFile != null)
                {
                    objFile.Close();
                }
                if (File.Exists(tmpFile1))
                {
                    File.Delete(tmpFile1);
                }
                return false;
            }
            finally
            {
                // Runs on every exit, including the early false return and the true return, so the
                // reader is closed in each case.
                if (objFile != null)
                {
                    objFile.Close();
                }
                if (File.Exists(tmpFile1))
                {
                    File.Delete(tmpFile1);
                }
            }
        }

        /// <summary>
        /// Writes every cached phone book row as one table row with all canonical columns, then
        /// hands the table to SaveTable for output. Any exception yields false without logging.
        /// </summary>
        public override bool Save(string fileName, BackgroundWorker worker, DoWorkEventArgs e)
        {
            string strContent;
            string[] arrRowConvHeader;

            // Starts an empty table that will get one string column per canonical key.
            DataTable datatb = new DataTable();
            try
            {
                // convert Header
                arrRowConvHeader = GetConvertedHeader(null);

                // add DataColumn to DataTable
                foreach (string item in arrRowConvHeader)
                {
                    DataColumn myDataColumn = new DataColumn(item, Type.GetType("System.String"));
                    // With AllowDBNull false and a default of "", every cell of a new row starts
                    // as an empty string instead of DBNull.
                    myDataColumn.AllowDBNull = false;
                    myDataColumn.DefaultValue = "";
                    datatb.Columns.Add(myDataColumn);
                }

                // fill data
                PhoneDataCache.PhoneBookMaintenanceTableDataTable pbemntb =
                    DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable();
                // Each cached row produces one output row. An empty cache table still yields a
                // table with all twelve columns and no rows, which is passed to SaveTable as well.
                foreach (PhoneDataCache.PhoneBookMaintenanceTableRow item in pbemntb.Rows)
                {
                    DataRow datar = datatb.NewRow();
                    for (int i = 0; i < arrRowConvHeader.Length; i++)
                    {
                        // Each cell starts empty, and only the test whose name equals this
                        // column's name can set it. A null property leaves the empty string.
                        strContent = "";
                        if (arrRowConvHeader[i].Equals("LastName") == true &&
                        item.LastName != null)
                            strContent = item.LastName;
                        if (arrRowConvHeader[i].Equals("FirstName") == true &&
                            item.FirstName != null)
                            strContent = item.FirstName;
                        if (arrRowConvHeader[i].Equals("Business1") == true &&
                            item.Business1 != null)
                            strContent = item.Business1;
                        if (arrRowConvHeader[i].Equals("Business2") == true &&
                            item.Business2 != null)
                            strContent = item.Business2;
                        if (arrRowConvHeader[i].Equals("Mobile1") == true &&
                            item.Mobile != null)
                            strContent = item.Mobile;
                        if (arrRowConvHeader[i].Equals("Private1") == true &&
                            item.Private != null)
                            strContent = item.Private;
                        if (arrRowConvHeader[i].Equals("Company1") == true &&
                            item.Company != null)
                            strContent = item.Company;
                        if (arrRowConvHeader[i].Equals("Address1") == true &&
                            item.Address1 != null)
                            strContent = item.Address1;
                        if (arrRowConvHeader[i].Equals("Address2") == true &&
                            item.Address2 != null)
                            strContent = item.Address2;
                        if (arrRowConvHeader[i].Equals("Position") == true &&
                            item.Position != null)
                            strContent = item.Position;
                        if (arrRowConvHeader[i].Equals("Email1") == true &&
                            item.Email != null)
                            strContent = item.Email;
                        // The stored DefDialImageId is turned back into the "1" to "4" codes that
                        // Load understands. Any other id, such as DF, exports as an empty cell,
                        // which Load later resolves again with the automatic
                        // first-non-empty-number rule.
                        if (arrRowConvHeader[i].Equals("DefaultDial") == true &&
                            item.DefDialImageId != null)
                        {
                            if (item.DefDialImageId.Equals("B1") == true)
                                strContent = "1";
                            if (item.DefDialImageId.Equals("B2") == true)
                                strContent = "2";
                            if (item.DefDialImageId.Equals("M1") == true)
                                strContent = "3";
                            if (item.DefDialImageId.Equals("P1") == true)
                                strContent = "4";
                        }

                        // replace wrong seperators
                        if (m_Seperator.Equals(",") == true)
                            strContent = strContent.Replace(",", ";");
                        else
                            strContent = strContent.Replace(";", ",");

                        // Cells are addressed by column name, which is unique because each key
                        // appears once in the converted header.
                        datar[arrRowConvHeader[i]] = strContent;
                    }
                    datatb.Rows.Add(datar);
                }
                // Writing the table to fileName and any reporting through worker and e are left to
                // SaveTable, whose result becomes this method's return value.
                return SaveTable(worker, e, fileName, datatb);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// NameValueCollection.Add with an existing key appends another value, so each canonical
        /// name collects a list of accepted spellings. Most spellings appear four ways (plain, in
        /// double quotes, with a trailing colon, and quoted with a colon) because header cells are
        /// compared before their quotes are removed. Values are compared exactly and
        /// case-sensitively, so "lastname" or " Name" with a leading space matches nothing.
        /// </summary>
        private void InitData()
        {
            HeaderTrans = new NameValueCollection();

            // The first Add for a key fixes that key's position among the twelve keys. The
            // canonical name is listed as its own alias, so a header made of canonical names is
            // recognized.
            string strLastName = "LastName";
            HeaderTrans.Add(strLastName, strLastName);
            HeaderTrans.Add("LastName", "\"LastName\"");
            HeaderTrans.Add("LastName", "LastName:");
            HeaderTrans.Add("LastName", "\"LastName:\"");
            HeaderTrans.Add("LastName", "Last Name");
            HeaderTrans.Add("LastName", "\"Last Name\"");
            HeaderTrans.Add("LastName", "Last Name:");
            HeaderTrans.Add("LastName", "\"Last Name:\"");
            // A bare "Name" maps to LastName, so a file with a single "Name" column loads it as
            // the last name.
            HeaderTrans.Add("LastName", "Name");
            HeaderTrans.Add("LastName", "\"Name\"");
            HeaderTrans.Add("LastName", "Name:");
            HeaderTrans.Add("LastName", "\"Name:\"");
            HeaderTrans.Add("LastName", "Nachname");
            HeaderTrans.Add("LastName", "\"Nachname\"");
            HeaderTrans.Add("LastName", "Nachname:");
            HeaderTrans.Add("LastName", "\"Nachname:\"");

            string strFirstName = "FirstName";
            HeaderTrans.Add(strFirstName, strFirstName);
            HeaderTrans.Add("FirstName", "\"FirstName\"");
            HeaderTrans.Add("FirstName", "FirstName:");
            HeaderTrans.Add("FirstName", "\"FirstName:\"");
            HeaderTrans.Add("FirstName", "First Name");
            HeaderTrans.Add("FirstName", "\"First Name\"");
            HeaderTrans.Add("FirstName", "First Name:");
            HeaderTrans.Add("FirstName", "\"First Name:\"");
            HeaderTrans.Add("FirstName", "Vorname");
            HeaderTrans.Add("FirstName", "\"Vorname\"");
            HeaderTrans.Add("FirstName", "Vorname:");
            HeaderTrans.Add("FirstName", "\"Vorname:\"");

            string strBusiness1 = "Business1";
            HeaderTrans.Add(strBusiness1, strBusiness1);
            HeaderTrans.Add("Business1", "\"Business1\"");
            HeaderTrans.Add("Business1", "Business1:");
            HeaderTrans.Add("Business1", "\"Business1:\"");
            HeaderTrans.Add("Business1", "Business 1");
            HeaderTrans.Add("Business1", "\"Business 1\"");
            HeaderTrans.Add("Business1", "Business 1:");
            HeaderTrans.Add("Business1", "\"Business 1:\"");
            // Business1 also takes the unnumbered "Business", "Rufnummer", "Geschäft" and
            // "Geschäftlich" spellings, so a file with one such phone column fills Business1.
            HeaderTrans.Add("Business1", "Business");
            HeaderTrans.Add("Business1", "\"Business\"");
            HeaderTrans.Add("Business1", "Business:");
            HeaderTrans.Add("Business1", "\"Business:\"");
            HeaderTrans.Add("Business1", "Rufnummer1");
            HeaderTrans.Add("Business1", "\"Rufnummer1\"");
            HeaderTrans.Add("Business1", "Rufnummer1:");
            HeaderTrans.Add("Business1", "\"Rufnummer1:\"");
            HeaderTrans.Add("Business1", "Rufnummer 1");
            HeaderTrans.Add("Business1", "\"Rufnummer 1\"");
            HeaderTrans.Add("Business1", "Rufnummer 1:");
            HeaderTrans.Add("Business1", "\"Rufnummer 1:\"");
            HeaderTrans.Add("Business1", "Rufnummer");
            HeaderTrans.Add("Business1", "\"Rufnummer\"");
            HeaderTrans.Add("Business1", "Rufnummer:");
            HeaderTrans.Add("Business1", "\"Rufnummer:\"");
            HeaderTrans.Add("Business1", "Geschäft1");
            HeaderTrans.Add("Business1", "\"Geschäft1\"");
            HeaderTrans.Add("Business1", "Geschäft1:");
            HeaderTrans.Add("Business1", "\"Geschäft1:\"");
            HeaderTrans.Add("Business1", "Geschäft 1");
            HeaderTrans.Add("Business1", "\"Geschäft 1\"");
            HeaderTrans.Add("Business1", "Geschäft 1:");
            HeaderTrans.Add("Business1", "\"Geschäft 1:\"");
            HeaderTrans.Add("Business1", "Geschäft");
            HeaderTrans.Add("Business1", "\"Geschäft\"");
            HeaderTrans.Add("Business1", "Geschäft:");
            HeaderTrans.Add("Business1", "\"Geschäft:\"");
            HeaderTrans.Add("Business1", "Geschäftlich1");
            HeaderTrans.Add("Business1", "\"Geschäftlich1\"");
            HeaderTrans.Add("Business1", "Geschäftlich1:");
            HeaderTrans.Add("Business1", "\"Geschäftlich1:\"");
            HeaderTrans.Add("Business1", "Geschäftlich 1");
            HeaderTrans.Add("Business1", "\"Geschäftlich 1\"");
            HeaderTrans.Add("Business1", "Geschäftlich 1:");
            HeaderTrans.Add("Business1", "\"Geschäftlich 1:\"");
            HeaderTrans.Add("Business1", "Geschäftlich");
            HeaderTrans.Add("Business1", "\"Geschäftlich\"");
            HeaderTrans.Add("Business1", "Geschäftlich:");
            HeaderTrans.Add("Business1", "\"Geschäftlich:\"");

            string strBusiness2 = "Business2";
            HeaderTrans.Add(strBusiness2, strBusiness2);
            HeaderTrans.Add("Business2", "\"Business2\"");
            HeaderTrans.Add("Business2", "Business2:");
            HeaderTrans.Add("Business2", "\"Business2:\"");
            HeaderTrans.Add("Business2", "Business 2");
            HeaderTrans.Add("Business2", "\"Business 2\"");
            HeaderTrans.Add("Business2", "Business 2:");
            HeaderTrans.Add("Business2", "\"Business 2:\"");
            HeaderTrans.Add("Business2", "Rufnummer2");
            HeaderTrans.Add("Business2", "\"Rufnummer2\"");
            HeaderTrans.Add("Business2", "Rufnummer2:");
            HeaderTrans.Add("Business2", "\"Rufnummer2:\"");
            HeaderTrans.Add("Business2", "Rufnummer 2");
            HeaderTrans.Add("Business2", "\"Rufnummer 2\"");
            HeaderTrans.Add("Business2", "Rufnummer 2:");
            HeaderTrans.Add("Business2", "\"Rufnummer 2:\"");
            HeaderTrans.Add("Business2", "Geschäft2");
            HeaderTrans.Add("Business2", "\"Geschäft2\"");
            HeaderTrans.Add("Business2", "Geschäft2:");
            HeaderTrans.Add("Business2", "\"Geschäft2:\"");
            HeaderTrans.Add("Business2", "Geschäft 2");
            HeaderTrans.Add("Business2", "\"Geschäft 2\"");
            HeaderTrans.Add("Business2", "Geschäft 2:");
            HeaderTrans.Add("Business2", "\"Geschäft 2:\"");
            HeaderTrans.Add("Business2", "Geschäftlich2");
            HeaderTrans.Add("Business2", "\"Geschäftlich2\"");
            HeaderTrans.Add("Business2", "Geschäftlich2:");
            HeaderTrans.Add("Business2", "\"Geschäftlich2:\"");
            HeaderTrans.Add("Business2", "Geschäftlich 2");
            HeaderTrans.Add("Business2", "\"Geschäftlich 2\"");
            HeaderTrans.Add("Business2", "Geschäftlich 2:");
            HeaderTrans.Add("Business2", "\"Geschäftlich 2:\"");

            string strMobile = "Mobile1";
            HeaderTrans.Add(strMobile, strMobile);
            HeaderTrans.Add("Mobile1", "\"Mobile1\"");
            HeaderTrans.Add("Mobile1", "Mobile1:");
            HeaderTrans.Add("Mobile1", "\"Mobile1:\"");
            HeaderTrans.Add("Mobile1", "Mobile 1");
            HeaderTrans.Add("Mobile1", "\"Mobile 1\"");
            HeaderTrans.Add("Mobile1", "Mobile 1:");
            HeaderTrans.Add("Mobile1", "\"Mobile 1:\"");
            HeaderTrans.Add("Mobile1", "Mobile");
            HeaderTrans.Add("Mobile1", "\"Mobile\"");
            HeaderTrans.Add("Mobile1", "Mobile:");
            HeaderTrans.Add("Mobile1", "\"Mobile:\"");
            // Numbered "Rufnummer" headers are assigned by number: 1 and 2 go to the business
            // numbers, 3 to Mobile1 and 4 to Private1, the same order as the DefaultDial codes 1
            // to 4.
            HeaderTrans.Add("Mobile1", "Rufnummer3");
            HeaderTrans.Add("Mobile1", "\"Rufnummer3\"");
            HeaderTrans.Add("Mobile1", "Rufnummer3:");
            HeaderTrans.Add("Mobile1", "\"Rufnummer3:\"");
            HeaderTrans.Add("Mobile1", "Rufnummer 3");
            HeaderTrans.Add("Mobile1", "\"Rufnummer 3\"");
            HeaderTrans.Add("Mobile1", "Rufnummer 3:");
            HeaderTrans.Add("Mobile1", "\"Rufnummer 3:\"");
            HeaderTrans.Add("Mobile1", "Mobil1");
            HeaderTrans.Add("Mobile1", "\"Mobil1\"");
            HeaderTrans.Add("Mobile1", "Mobil1:");
            HeaderTrans.Add("Mobile1", "\"Mobil1:\"");
            HeaderTrans.Add("Mobile1", "Mobil 1");
            HeaderTrans.Add("Mobile1", "\"Mobil 1\"");
            HeaderTrans.Add("Mobile1", "Mobil 1:");
            HeaderTrans.Add("Mobile1", "\"Mobil 1:\"");
            HeaderTrans.Add("Mobile1", "Mobil");
            HeaderTrans.Add("Mobile1", "\"Mobil\"");
            HeaderTrans.Add("Mobile1", "Mobil:");
            HeaderTrans.Add("Mobile1", "\"Mobil:\"");

            string strPrivate = "Private1";
            HeaderTrans.Add(strPrivate, strPrivate);
            HeaderTrans.Add("Private1", "\"Private1\"");
            HeaderTrans.Add("Private1", "Private1:");
            HeaderTrans.Add("Private1", "\"Private1:\"");
            HeaderTrans.Add("Private1", "Private 1");
            HeaderTrans.Add("Private1", "\"Private 1\"");
            HeaderTrans.Add("Private1", "Private 1:");
            HeaderTrans.Add("Private1", "\"Private 1:\"");
            HeaderTrans.Add("Private1", "Private");
            HeaderTrans.Add("Private1", "\"Private\"");
            HeaderTrans.Add("Private1", "Private:");
            HeaderTrans.Add("Private1", "\"Private:\"");
            HeaderTrans.Add("Private1", "Rufnummer4");
            HeaderTrans.Add("Private1", "\"Rufnummer4\"");
            HeaderTrans.Add("Private1", "Rufnummer4:");
            HeaderTrans.Add("Private1", "\"Rufnummer4:\"");
            HeaderTrans.Add("Private1", "Rufnummer 4");
            HeaderTrans.Add("Private1", "\"Rufnummer 4\"");
            HeaderTrans.Add("Private1", "Rufnummer 4:");
            HeaderTrans.Add("Private1", "\"Rufnummer 4:\"");
            HeaderTrans.Add("Private1", "Privat1");
            HeaderTrans.Add("Private1", "\"Privat1\"");
            HeaderTrans.Add("Private1", "Privat1:");
            HeaderTrans.Add("Private1", "\"Privat1:\"");
            HeaderTrans.Add("Private1", "Privat 1");
            HeaderTrans.Add("Private1", "\"Privat 1\"");
            HeaderTrans.Add("Private1", "Privat 1:");
            HeaderTrans.Add("Private1", "\"Privat 1:\"");
            HeaderTrans.Add("Private1", "Privat");
            HeaderTrans.Add("Private1", "\"Privat\"");
            HeaderTrans.Add("Private1", "Privat:");
            HeaderTrans.Add("Private1", "\"Privat:\"");

            string strCompany = "Company1";
            HeaderTrans.Add(strCompany, strCompany);
            HeaderTrans.Add("Company1", "\"Company1\"");
            HeaderTrans.Add("Company1", "Company1:");
            HeaderTrans.Add("Company1", "\"Company1:\"");
            HeaderTrans.Add("Company1", "Company 1");
            HeaderTrans.Add("Company1", "\"Company 1\"");
            HeaderTrans.Add("Company1", "Company 1:");
            HeaderTrans.Add("Company1", "\"Company 1:\"");
            HeaderTrans.Add("Company1", "Company");
            HeaderTrans.Add("Company1", "\"Company\"");
            HeaderTrans.Add("Company1", "Company:");
            HeaderTrans.Add("Company1", "\"Company:\"");
            HeaderTrans.Add("Company1", "Firma1");
            HeaderTrans.Add("Company1", "\"Firma1\"");
            HeaderTrans.Add("Company1", "Firma1:");
            HeaderTrans.Add("Company1", "\"Firma1:\"");
            HeaderTrans.Add("Company1", "Firma 1");
            HeaderTrans.Add("Company1", "\"Firma 1\"");
            HeaderTrans.Add("Company1", "Firma 1:");
            HeaderTrans.Add("Company1", "\"Firma 1:\"");
            HeaderTrans.Add("Company1", "Firma");
            HeaderTrans.Add("Company1", "\"Firma\"");
            HeaderTrans.Add("Company1", "Firma:");
            HeaderTrans.Add("Company1", "\"Firma:\"");

            string strAddress1 = "Address1";
            HeaderTrans.Add(strAddress1, strAddress1);
            HeaderTrans.Add("Address1", "\"Address1\"");
            HeaderTrans.Add("Address1", "Address1:");
            HeaderTrans.Add("Address1", "\"Address1:\"");
            HeaderTrans.Add("Address1", "Address 1");
            HeaderTrans.Add("Address1", "\"Address 1\"");
            HeaderTrans.Add("Address1", "Address 1:");
            HeaderTrans.Add("Address1", "\"Address 1:\"");
            // Address1 also accepts the unnumbered forms in three spellings, "Address", "Addresse"
            // and "Adresse"; Address2 accepts only the numbered forms.
            HeaderTrans.Add("Address1", "Address");
            HeaderTrans.Add("Address1", "\"Address\"");
            HeaderTrans.Add("Address1", "Address:");
            HeaderTrans.Add("Address1", "\"Address:\"");
            HeaderTrans.Add("Address1", "Addresse1");
            HeaderTrans.Add("Address1", "\"Addresse1\"");
            HeaderTrans.Add("Address1", "Addresse1:");
            HeaderTrans.Add("Address1", "\"Addresse1:\"");
            HeaderTrans.Add("Address1", "Addresse 1");
            HeaderTrans.Add("Address1", "\"Addresse 1\"");
            HeaderTrans.Add("Address1", "Addresse 1:");
            HeaderTrans.Add("Address1", "\"Addresse 1:\"");
            HeaderTrans.Add("Address1", "Addresse");
            HeaderTrans.Add("Address1", "\"Addresse\"");
            HeaderTrans.Add("Address1", "Addresse:");
            HeaderTrans.Add("Address1", "\"Addresse:\"");
            HeaderTrans.Add("Address1", "Adresse1");
            HeaderTrans.Add("Address1", "\"Adresse1\"");
            HeaderTrans.Add("Address1", "Adresse1:");
            HeaderTrans.Add("Address1", "\"Adresse1:\"");
            HeaderTrans.Add("Address1", "Adresse 1");
            HeaderTrans.Add("Address1", "\"Adresse 1\"");
            HeaderTrans.Add("Address1", "Adresse 1:");
            HeaderTrans.Add("Address1", "\"Adresse 1:\"");
            HeaderTrans.Add("Address1", "Adresse");
            HeaderTrans.Add("Address1", "\"Adresse\"");
            HeaderTrans.Add("Address1", "Adresse:");
            HeaderTrans.Add("Address1", "\"Adresse:\"");

            string strAddress2 = "Address2";
            HeaderTrans.Add(strAddress2, strAddress2);
            HeaderTrans.Add("Address2", "\"Address2\"");
            HeaderTrans.Add("Address2", "Address2:");
            HeaderTrans.Add("Address2", "\"Address2:\"");
            HeaderTrans.Add("Address2", "Address 2");
            HeaderTrans.Add("Address2", "\"Address 2\"");
            HeaderTrans.Add("Address2", "Address 2:");
            HeaderTrans.Add("Address2", "\"Address 2:\"");
            HeaderTrans.Add("Address2", "Addresse2");
            HeaderTrans.Add("Address2", "\"Addresse2\"");
            HeaderTrans.Add("Address2", "Addresse2:");
            HeaderTrans.Add("Address2", "\"Addresse2:\"");
            HeaderTrans.Add("Address2", "Addresse 2");
            HeaderTrans.Add("Address2", "\"Addresse 2\"");
            HeaderTrans.Add("Address2", "Addresse 2:");
            HeaderTrans.Add("Address2", "\"Addresse 2:\"");
            HeaderTrans.Add("Address2", "Adresse2");
            HeaderTrans.Add("Address2", "\"Adresse2\"");
            HeaderTrans.Add("Address2", "Adresse2:");
            HeaderTrans.Add("Address2", "\"Adresse2:\"");
            HeaderTrans.Add("Address2", "Adresse 2");
            HeaderTrans.Add("Address2", "\"Adresse 2\"");
            HeaderTrans.Add("Address2", "Adresse 2:");
            HeaderTrans.Add("Address2", "\"Adresse 2:\"");

            string strPosition = "Position";
            HeaderTrans.Add(strPosition, strPosition);
            HeaderTrans.Add("Position", "\"Position\"");
            HeaderTrans.Add("Position", "Position:");
            HeaderTrans.Add("Position", "\"Position:\"");
            // Position accepts the German job-title header written both as one word and with a
            // space.
            HeaderTrans.Add("Position", "BeruflicheFunktion");
            HeaderTrans.Add("Position", "\"BeruflicheFunktion\"");
            HeaderTrans.Add("Position", "BeruflicheFunktion:");
            HeaderTrans.Add("Position", "\"BeruflicheFunktion:\"");
            HeaderTrans.Add("Position", "Berufliche Funktion");
            HeaderTrans.Add("Position", "\"Berufliche Funktion\"");
            HeaderTrans.Add("Position", "Berufliche Funktion:");
            HeaderTrans.Add("Position", "\"Berufliche Funktion:\"");

            string strEmail = "Email1";
            HeaderTrans.Add(strEmail, strEmail);
            HeaderTrans.Add("Email1", "\"Email1\"");
            HeaderTrans.Add("Email1", "Email1:");
            HeaderTrans.Add("Email1", "\"Email1:\"");
            HeaderTrans.Add("Email1", "Email 1");
            HeaderTrans.Add("Email1", "\"Email 1\"");
            HeaderTrans.Add("Email1", "Email 1:");
            HeaderTrans.Add("Email1", "\"Email 1:\"");
            HeaderTrans.Add("Email1", "Email");
            HeaderTrans.Add("Email1", "\"Email\"");
            HeaderTrans.Add("Email1", "Email:");
            HeaderTrans.Add("Email1", "\"Email:\"");

            string strDefaultDial = "DefaultDial";
            HeaderTrans.Add(strDefaultDial, strDefaultDial);
            HeaderTrans.Add("DefaultDial", "\"DefaultDial\"");
            HeaderTrans.Add("DefaultDial", "DefaultDial:");
            HeaderTrans.Add("DefaultDial", "\"DefaultDial:\"");
            HeaderTrans.Add("DefaultDial", "Default Dial");
            HeaderTrans.Add("DefaultDial", "\"Default Dial\"");
            HeaderTrans.Add("DefaultDial", "Default Dial:");
            HeaderTrans.Add("DefaultDial", "\"Default Dial:\"");
            HeaderTrans.Add("DefaultDial", "DefaultNumber");
            HeaderTrans.Add("DefaultDial", "\"DefaultNumber\"");
            HeaderTrans.Add("DefaultDial", "DefaultNumber:");
            HeaderTrans.Add("DefaultDial", "\"DefaultNumber:\"");
            HeaderTrans.Add("DefaultDial", "Default Number");
            HeaderTrans.Add("DefaultDial", "\"Default Number\"");
            HeaderTrans.Add("DefaultDial", "Default Number:");
            HeaderTrans.Add("DefaultDial", "\"Default Number:\"");
            // The "(1-4)" variants, with and without a space before the bracket, let a header that
            // states the code range still map to DefaultDial.
            HeaderTrans.Add("DefaultDial", "DefaultDial(1-4)");
            HeaderTrans.Add("DefaultDial", "\"DefaultDial(1-4)\"");
            HeaderTrans.Add("DefaultDial", "DefaultDial(1-4):");
            HeaderTrans.Add("DefaultDial", "\"DefaultDial(1-4):\"");
            HeaderTrans.Add("DefaultDial", "Default Dial(1-4)");
            HeaderTrans.Add("DefaultDial", "\"Default Dial(1-4)\"");
            HeaderTrans.Add("DefaultDial", "Default Dial(1-4):");
            HeaderTrans.Add("DefaultDial", "\"Default Dial(1-4):\"");
            HeaderTrans.Add("DefaultDial", "DefaultDial (1-4)");
            HeaderTrans.Add("DefaultDial", "\"DefaultDial (1-4)\"");
            HeaderTrans.Add("DefaultDial", "DefaultDial (1-4):");
            HeaderTrans.Add("DefaultDial", "\"DefaultDial (1-4):\"");
            HeaderTrans.Add("DefaultDial", "Default Dial (1-4)");
            HeaderTrans.Add("DefaultDial", "\"Default Dial (1-4)\"");
            HeaderTrans.Add("DefaultDial", "Default Dial (1-4):");
            HeaderTrans.Add("DefaultDial", "\"Default Dial (1-4):\"");
            HeaderTrans.Add("DefaultDial", "DefaultNumber(1-4)");
            HeaderTrans.Add("DefaultDial", "\"DefaultNumber(1-4)\"");
            HeaderTrans.Add("DefaultDial", "DefaultNumber(1-4):");
            HeaderTrans.Add("DefaultDial", "\"DefaultNumber(1-4):\"");
            HeaderTrans.Add("DefaultDial", "Default Number(1-4)");
            HeaderTrans.Add("DefaultDial", "\"Default Number(1-4)\"");
            HeaderTrans.Add("DefaultDial", "Default Number(1-4):");
            HeaderTrans.Add("DefaultDial", "\"Default Number(1-4):\"");
            HeaderTrans.Add("DefaultDial", "DefaultNumber (1-4)");
            HeaderTrans.Add("DefaultDial", "\"DefaultNumber (1-4)\"");
            HeaderTrans.Add("DefaultDial", "DefaultNumber (1-4):");
            HeaderTrans.Add("DefaultDial", "\"DefaultNumber (1-4):\"");
            HeaderTrans.Add("DefaultDial", "Default Number (1-4)");
            HeaderTrans.Add("DefaultDial", "\"Default Number (1-4)\"");
            HeaderTrans.Add("DefaultDial", "Default Number (1-4):");
            HeaderTrans.Add("DefaultDial", "\"Default Number (1-4):\"");
        }
        /// <summary>
        /// For a real header, returns an array of the same length in which each cell is replaced by
        /// the first canonical key, in key order, whose alias list contains it exactly. A cell that
        /// matches no alias becomes the literal "Unkown", which Load never looks up, so that column
        /// is skipped. For example, ["\"Vorname\"", "Notes", "Mobil"] becomes ["FirstName",
        /// "Unkown", "Mobile1"].
        /// </summary>
        private string[] GetConvertedHeader(string[] arrFileHeader)
        {
            int i, j;
            string[] arrFileHeaderConv;
            if (arrFileHeader != null)
            {
                int len = arrFileHeader.Length;
                arrFileHeaderConv = new string[len];
                for (i = 0; i < arrFileHeader.Length; i++)
                {
                    arrFileHeaderConv[i] = "Unkown";
                    // Checks each header cell against up to twelve alias lists; the break keeps
                    // the first key that matches.
                    for (j = 0; j < HeaderTrans.Count; j++)
                    {
                        if (Array.IndexOf(HeaderTrans.GetValues(j), arrFileHeader[i]) >= 0)
                        {
                            arrFileHeaderConv[i] = HeaderTrans.GetKey(j);
                            break;
                        }
                    }
                }
            }
            else
            {
                // A null argument means there is no header line, and the key array gives Load and
                // Save the canonical order directly.
                arrFileHeaderConv = HeaderTrans.AllKeys;
            }
            return arrFileHeaderConv;
        }
    }
}
