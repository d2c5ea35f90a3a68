using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Logging;
using SolbeTix;
using PhoneCommunicationManager;
using static PhoneCommunicationManager.PhoneDataCache;
using OperaPhoneManager;

namespace OperaPhoneManagerGUILib
{
    public partial class PhoneBookUserControl
    {
        #region events

        private SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler dordeRixEventDelegate;

        /// <summary>
        /// Tells the main window about loads, saves, synchronisations and CSV actions.
        /// </summary>
        public event SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                dordeRixEventDelegate += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                dordeRixEventDelegate -= value;
            }
        }

        protected void raise_DordeRixEvent(object sender, ref DordeRixManagerEventArg eventArg)
        {
            SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = dordeRixEventDelegate;
            if (handler != null)
            {
                handler(sender, ref eventArg);
            }
        }

        private void RaiseEvent(OSM_EVENTREASON reason)
        {
            DordeRixManagerEventArg arg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC, reason, this);
            raise_DordeRixEvent(this, ref arg);
        }

        #endregion

        #region public members

        /// <summary>
        /// Set by the main window when it starts the next save itself; that save raises no
        /// UpdateStarting event.
        /// </summary>
        public bool throwUpdateEvent
        {
            get { return mthrowEventUpdate; }
            set { mthrowEventUpdate = value; }
        }

        /// <summary>
        /// The name of the selected tab page ("PhoneBook", "Images", "Groups", "Synchronisation").
        /// </summary>
        public string NameOfActiveTab
        {
            get { return tabControl.SelectedTab == null ? "" : tabControl.SelectedTab.Name; }
        }

        public int GetSelectedTabIndex()
        {
            return tabControl.SelectedIndex;
        }

        public void selectPhonebook()
        {
            tabControl.SelectedTab = tabPagePhoneBook;
        }

        /// <summary>
        /// Reports the running workers and returns true when the phone book holds changes not yet
        /// sent to the phone.
        /// </summary>
        public bool CheckChangesBeforeExit(ref OSM_BACKGROUNDWORKER_ISBUSY backgroundWorkers)
        {
            EndGridEditing();
            backgroundWorkers.FILLDATA |= backgroundWorkerFillData.IsBusy;
            backgroundWorkers.SAVE |= backgroundWorkerSave.IsBusy;
            backgroundWorkers.SAVEALL |= backgroundWorkerSaveAll.IsBusy;
            backgroundWorkers.SYNCHUNIQUEIDS |= backgroundWorkerOutlookSynchronizeUniqueIDS.IsBusy;
            backgroundWorkers.SYNCOUTLOOKTOPHONE |= backgroundWorkerOutlookSynchronisationOutlookToPhone.IsBusy;
            backgroundWorkers.SYNCPHONETOOUTLOOK |= backgroundWorkerOutlookSynchronisationPhoneToOutlook.IsBusy;
            backgroundWorkers.SYNCPHONETOOUTLOOK_STEP0 |= backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0.IsBusy;
            backgroundWorkers.IMPORTCSV |= backgroundWorkerImportCsv.IsBusy;
            backgroundWorkers.EXPORTCSV |= backgroundWorkerExportCsv.IsBusy;

            DataCacheFactory fac = DataCacheFactory.GetDataCacheFactory();
            if (fac == null)
            {
                return false;
            }
            if (fac.GetPhoneBookMaintenanceTable().GetChanges() != null || fac.GetGroupTable().GetChanges() != null)
            {
                return true;
            }
            // The "not assigned" image row (empty id) that every load adds is no change of the user's.
            DataTable images = fac.GetImagesTable().GetChanges();
            if (images != null)
            {
                foreach (DataRow row in images.Rows)
                {
                    if (row.RowState == DataRowState.Deleted || row["Id"].ToString().Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the changes of the phone book to the phone: the save worker, then the unique ID
        /// sync; phonebookSavedBackgroundworkerFinished is set when both are done. With bSaveAll
        /// the save runs whatever tab is active.
        /// </summary>
        public void UpdatePhoneBook(bool bSaveAll)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new delegateOfTogglingToolStripButtons(UpdatePhoneBookInvoked), new object[] { bSaveAll });
                return;
            }
            try
            {
                phonebookSavedBackgroundworkerFinished.Reset();
                EndGridEditing();
                // More entries than the phone holds are not sent at all.
                if (isPhoneBookLimitExceeded())
                {
                    localizer.ShowMsgBoxNotOnActiveDeskTop("PBPhonebookFull");
                    phonebookSavedBackgroundworkerFinished.Set();
                    return;
                }
                if (backgroundWorkerSave.IsBusy || backgroundWorkerSaveAll.IsBusy || backgroundWorkerFillData.IsBusy)
                {
                    return;
                }
                DisableForAction();
                if (bSaveAll)
                {
                    backgroundWorkerSaveAll.RunWorkerAsync(BuildSaveArgument());
                }
                else
                {
                    backgroundWorkerSave.RunWorkerAsync(BuildSaveArgument());
                }
            }
            catch (Exception ex)
            {
                Logging.LoggingHandler.ExceptionLog(ex);
                phonebookSavedBackgroundworkerFinished.Set();
            }
        }

        private void UpdatePhoneBookInvoked(object bSaveAll)
        {
            UpdatePhoneBook((bool)bSaveAll);
        }

        /// <summary>
        /// Loads the phone book from the phone without the window being shown, then synchronises
        /// it with the mail client in the direction chosen last.
        /// </summary>
        public void LoadForAutoSynchronization()
        {
            Logging.LoggingHandler.Log("PhoneBookUserControl::LoadForAutoSynchronization", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            bAutoSynchronization = true;
            StartLoading();
        }

        public void ImportCsvFile(string fileName)
        {
            if (backgroundWorkerImportCsv.IsBusy || backgroundWorkerFillData.IsBusy)
            {
                return;
            }
            EndGridEditing();
            RaiseEvent(OSM_EVENTREASON.CSVIMPORT_STARTED);
            DisableForAction();
            backgroundWorkerImportCsv.RunWorkerAsync(fileName);
        }

        public void ExportCsvFile(string fileName)
        {
            if (backgroundWorkerExportCsv.IsBusy)
            {
                return;
            }
            EndGridEditing();
            RaiseEvent(OSM_EVENTREASON.CSVEXPORT_STARTED);
            DisableForAction();
            backgroundWorkerExportCsv.RunWorkerAsync(fileName);
        }

        /// <summary>
        /// Ctrl+S sends, Ctrl+F goes to the search, Ctrl+1 to Ctrl+4 select the tabs.
        /// </summary>
        public void PhoneBookUserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Control || e.Alt || e.Shift)
            {
                return;
            }
            switch (e.KeyCode)
            {
                case Keys.S:
                    if (toolStripSendButton.Enabled)
                    {
                        UpdatePhoneBook(false);
                        e.Handled = true;
                    }
                    break;
                case Keys.F:
                    toolStripTextBoxSearch.Focus();
                    e.Handled = true;
                    break;
                case Keys.D1:
                case Keys.D2:
                case Keys.D3:
                case Keys.D4:
                    if (tabControl.Enabled && (e.KeyCode - Keys.D1) < tabControl.TabPages.Count)
                    {
                        tabControl.SelectedIndex = e.KeyCode - Keys.D1;
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the contacts of the given files (contacts saved by the mail client) as new entries.
        /// </summary>
        public void AddContactFiles(string[] fileNames)
        {
            ArrayList entries = new ArrayList();
            DataCacheFactory fac = DataCacheFactory.GetDataCacheFactory();
            foreach (string fileName in fileNames)
            {
                MailSynch.PhoneBookEntry pbe = pOutlookSynch.MappingContactToPBEFromFile(fileName);
                if (pbe == null)
                {
                    continue;
                }
                fac.PBERowsToBeAddedToDataCache(entries, String.Empty,
                    DefaultDialOf(pbe.Business1, pbe.Business2, pbe.Mobile, pbe.Private),
                    pbe.LastName, pbe.FirstName, pbe.Business1, pbe.Business2, pbe.Mobile, pbe.Private,
                    pbe.Address1, pbe.Address2, pbe.Company, pbe.Position, pbe.Email,
                    "0", false, "", pbe.ExternalID);
            }
            foreach (EntryDataStore oEDS in entries)
            {
                oEDS.AddEntryToDataStore();
            }
        }

        #endregion

        #region printing

        public void BeginPrint(object sender, PrintEventArgs e)
        {
            EndGridEditing();
            printRowIndex = 0;
            printWidths = null;
        }

        /// <summary>
        /// Prints the phone book entries as the grid sorts and filters them, one line each, with
        /// as many lines per page as fit. Positions are in points, the page's bounds (hundredths of
        /// an inch) converted: Mono's printer graphics takes its coordinates as points whatever its
        /// page unit says. Each column is as wide as its widest text (measured on the job's first
        /// page); where the columns together are wider than the page, the font is made smaller (to 6 pt at least), and then the
        /// columns narrower (Mono draws and measures printer fonts a third larger than their size).
        /// </summary>
        public void PrintPage(object sender, PrintPageEventArgs e)
        {
            string[] columns = { "LastName", "FirstName", "Business1", "Business2", "Mobile", "Private", "Company" };
            const float gap = 8f;
            e.Graphics.PageUnit = GraphicsUnit.Point;
            RectangleF margins = new RectangleF(e.MarginBounds.X * 0.72f, e.MarginBounds.Y * 0.72f,
                                                e.MarginBounds.Width * 0.72f, e.MarginBounds.Height * 0.72f);
            if (printWidths == null)
            {
                float[] widths = new float[columns.Length];
                float textWidth = 0;
                using (Font font = new Font(FontFamily.GenericSansSerif, 9f))
                using (Font bold = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold))
                {
                    for (int c = 0; c < columns.Length; c++)
                    {
                        widths[c] = e.Graphics.MeasureString(dataGridViewDatas.Columns[columns[c]].HeaderText, bold).Width;
                        foreach (DataRowView row in phoneBookMaintenanceTableBindingSource)
                        {
                            widths[c] = Math.Max(widths[c], e.Graphics.MeasureString(row[columns[c]].ToString(), font).Width);
                        }
                        textWidth += widths[c];
                    }
                }
                printFontSize = Math.Max(6f, Math.Min(9f, 9f * (margins.Width - gap * columns.Length) / textWidth));
                float narrower = Math.Min(1f, margins.Width / (textWidth * printFontSize / 9f + gap * columns.Length));
                for (int c = 0; c < columns.Length; c++)
                {
                    widths[c] = (widths[c] * printFontSize / 9f + gap) * narrower;
                }
                printWidths = widths;
            }
            using (Font font = new Font(FontFamily.GenericSansSerif, printFontSize))
            using (Font bold = new Font(FontFamily.GenericSansSerif, printFontSize, FontStyle.Bold))
            {
                float lineHeight = font.GetHeight(e.Graphics) + 2;
                float y = margins.Top;
                float x = margins.Left;
                for (int c = 0; c < columns.Length; c++)
                {
                    DataGridViewColumn col = dataGridViewDatas.Columns[columns[c]];
                    e.Graphics.DrawString(FitText(e.Graphics, col.HeaderText, bold, printWidths[c] - gap / 2), bold, Brushes.Black, x, y);
                    x += printWidths[c];
                }
                y += lineHeight * 1.5f;
                while (printRowIndex < phoneBookMaintenanceTableBindingSource.Count)
                {
                    if (y + lineHeight > margins.Bottom)
                    {
                        e.HasMorePages = true;
                        return;
                    }
                    DataRowView row = (DataRowView)phoneBookMaintenanceTableBindingSource[printRowIndex];
                    x = margins.Left;
                    for (int c = 0; c < columns.Length; c++)
                    {
                        e.Graphics.DrawString(FitText(e.Graphics, row[columns[c]].ToString(), font, printWidths[c] - gap / 2), font, Brushes.Black, x, y);
                        x += printWidths[c];
                    }
                    y += lineHeight;
                    printRowIndex++;
                }
                e.HasMorePages = false;
            }
        }

        /// <summary>
        /// The text cut to the width of its column (Mono's printer graphics draws nothing into a
        /// layout rectangle).
        /// </summary>
        private static string FitText(Graphics graphics, string text, Font font, float width)
        {
            while (text.Length > 0 && graphics.MeasureString(text, font).Width > width)
            {
                text = text.Substring(0, text.Length - 1);
            }
            return text;
        }

        #endregion

        #region loading and data binding

        /// <summary>True while the load was started by LoadForAutoSynchronization.</summary>
        private bool bAutoSynchronization = false;

        private void PhoneBookUserControl_Load(object sender, EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
            StartLoading();
        }

        /// <summary>
        /// Binds the grids to the data cache and starts loading the phone book from the phone.
        /// </summary>
        private void StartLoading()
        {
            if (backgroundWorkerFillData.IsBusy || DataCacheFactory.GetDataCacheFactory() == null)
            {
                return;
            }
            PhoneDataCache ds = DataCacheFactory.GetDataCacheFactory().m_DataSet;
            if (phoneBookMaintenanceTableBindingSource.DataSource != ds)
            {
                phoneBookMaintenanceTableBindingSource.DataSource = ds;
                phoneBookMaintenanceTableBindingSource.DataMember = "PhoneBookMaintenanceTable";
                imagesTableBindingSourceForImagesTable.DataSource = ds;
                imagesTableBindingSourceForImagesTable.DataMember = "ImagesTable";
                groupTableBindingSourceForGroupTable.DataSource = ds;
                groupTableBindingSourceForGroupTable.DataMember = "GroupTable";
                // Mono's grid binds the columns it already has only when its own data source is set.
                dataGridViewDatas.DataSource = null;
                dataGridViewDatas.DataSource = phoneBookMaintenanceTableBindingSource;
                SetDataSourceForSourceFileComboBox();
            }
            this.Cursor = Cursors.WaitCursor;
            backgroundWorkerFillData.RunWorkerAsync();
        }

        /// <summary>
        /// Runs after the fill worker's own completion handler; an automatic synchronisation goes
        /// on from here with the direction chosen last.
        /// </summary>
        private void backgroundWorkerFillData_AutoSynchronization(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Cursor = Cursors.Default;
            if (!bAutoSynchronization)
            {
                return;
            }
            if (e.Error != null || e.Cancelled)
            {
                bAutoSynchronization = false;
                RaiseEvent(OSM_EVENTREASON.AUTO_SYNC_FAILED);
                return;
            }
            StartSynchronization(getSynchronizeStatusFromReg());
        }

        /// <summary>
        /// Offers the images of the data cache (and none) in the image column of the phone book.
        /// </summary>
        private void SetDataSourceForSourceFileComboBox()
        {
            DataTable images = new DataTable("Images");
            images.Columns.Add("Id", typeof(string));
            images.Columns.Add("SourceFile", typeof(string));
            images.Rows.Add("", "");
            foreach (ImagesTableRow row in DataCacheFactory.GetDataCacheFactory().GetImagesTable().Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    images.Rows.Add(row.Id, System.IO.Path.GetFileName(row.SourceFile));
                }
            }
            imageIdDataGridViewComboBoxColumn.DataSource = images;
            imageIdDataGridViewComboBoxColumn.ValueMember = "Id";
            imageIdDataGridViewComboBoxColumn.DisplayMember = "SourceFile";
        }

        /// <summary>
        /// New groups can be added only while the phone has room for them.
        /// </summary>
        private void SetAllowUserToAddRowsInDataGridViewGroups(bool allow)
        {
            dataGridViewGroups.AllowUserToAddRows = allow &&
                groupTableBindingSourceForGroupTable.Count < StartupSL._PhonebookConsistencyChecker.getGroupMaxNumberOfEntries();
        }

        private static string dataRowToString(ref DataRow row)
        {
            return String.Format("{0}, {1} [B1:{2} B2:{3} M:{4} P:{5}] Id:{6} ExternalID:{7}",
                row["LastName"], row["FirstName"], row["Business1"], row["Business2"], row["Mobile"],
                row["Private"], row["Id"], row["ExternalID"]);
        }

        /// <summary>
        /// Item 6 to 8 of the save argument are the messages of the modified, added and deleted
        /// entries (PhonebookConsistencyChecker.SendPhonebook); item 0 to 5 are not read.
        /// </summary>
        private ArrayList BuildSaveArgument()
        {
            DataCacheFactory fac = DataCacheFactory.GetDataCacheFactory();
            ArrayList argument = new ArrayList();
            for (int i = 0; i < 6; i++)
            {
                argument.Add(null);
            }
            argument.Add(fac.MakeXmlModifiedEnbEntriesForSLXmlDoc());
            argument.Add(fac.MakeXmlAddedEnbEntriesForSLXmlDoc());
            argument.Add(fac.MakeXmlDeletedEnbEntriesForSLXmlDoc());
            return argument;
        }

        #endregion

        #region grid handlers

        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Logging.LoggingHandler.Log("PhoneBookUserControl data error: " + e.Exception.Message, LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            e.ThrowException = false;
        }

        /// <summary>
        /// A new entry starts without default dial and in the not-assigned group (the one with
        /// unique id "0", as entries read from a file), so that it refers to rows that exist.
        /// </summary>
        private void phoneBookMaintenanceTableBindingSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            DataRowView row = StartedRow(phoneBookMaintenanceTableBindingSource, e);
            if (row == null)
            {
                return;
            }
            GroupTableRow group = DataCacheFactory.GetDataCacheFactory().GetRowFromGroupTableWithUniqueId("0");
            row["DefDialImageId"] = DefImageType.DF.ToString();
            row["GroupId"] = group == null ? (object)DBNull.Value : group.Id;
            row["ImageId"] = DBNull.Value;
        }

        /// <summary>
        /// A new group takes the lowest of the phone's 16 group slots that is free.
        /// </summary>
        private void groupTableBindingSourceForGroupTable_ListChanged(object sender, ListChangedEventArgs e)
        {
            DataRowView row = StartedRow(groupTableBindingSourceForGroupTable, e);
            if (row == null)
            {
                return;
            }
            for (int slot = 1; slot <= 16; slot++)
            {
                if (DataCacheFactory.GetDataCacheFactory().GetRowFromGroupTableWithUniqueId(slot.ToString()) == null)
                {
                    row["UniqueId"] = slot.ToString();
                    return;
                }
            }
        }

        /// <summary>
        /// The entry whose start (AddNew) the list change reports, or null.
        /// </summary>
        private static DataRowView StartedRow(BindingSource source, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemAdded || e.NewIndex < 0 || e.NewIndex >= source.Count)
            {
                return null;
            }
            DataRowView row = source[e.NewIndex] as DataRowView;
            return row != null && row.IsNew ? row : null;
        }

        private void dataGridViewDatas_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // After the edit has been committed, the default dial is adapted to the numbers given.
            this.BeginInvoke(new MethodInvoker(HandleCheckAdaptDefDialWithResetBindings));
        }

        private static DefImageType DefaultDialOf(string business1, string business2, string mobile, string privat)
        {
            if (!String.IsNullOrEmpty(business1)) return DefImageType.B1;
            if (!String.IsNullOrEmpty(business2)) return DefImageType.B2;
            if (!String.IsNullOrEmpty(mobile)) return DefImageType.M1;
            if (!String.IsNullOrEmpty(privat)) return DefImageType.P1;
            return DefImageType.DF;
        }

        /// <summary>
        /// The default dial of the current entry must name a number the entry has; otherwise the
        /// first number there is (business 1, business 2, mobile, private) becomes the default, or
        /// none. Returns true when the default was changed.
        /// </summary>
        private bool CheckAdaptDefDial()
        {
            DataRowView row = phoneBookMaintenanceTableBindingSource.Current as DataRowView;
            if (row == null || row.Row.RowState == DataRowState.Deleted)
            {
                return false;
            }
            string current = row["DefDialImageId"].ToString();
            string number = "";
            switch (current)
            {
                case "B1": number = row["Business1"].ToString(); break;
                case "B2": number = row["Business2"].ToString(); break;
                case "M1": number = row["Mobile"].ToString(); break;
                case "P1": number = row["Private"].ToString(); break;
            }
            if (number.Length > 0)
            {
                return false;
            }
            string adapted = DefaultDialOf(row["Business1"].ToString(), row["Business2"].ToString(),
                                           row["Mobile"].ToString(), row["Private"].ToString()).ToString();
            if (adapted == current)
            {
                return false;
            }
            row["DefDialImageId"] = adapted;
            return true;
        }

        private void dataGridViewImages_SelectionChanged(object sender, EventArgs e)
        {
            DataRowView row = imagesTableBindingSourceForImagesTable.Current as DataRowView;
            Image old = pictureBoxImagesTab.Image;
            pictureBoxImagesTab.Image = null;
            if (old != null)
            {
                old.Dispose();
            }
            if (row == null || row.Row.RowState == DataRowState.Deleted)
            {
                return;
            }
            string file = row["SourceFile"].ToString();
            if (System.IO.File.Exists(file))
            {
                try
                {
                    using (Image img = Image.FromFile(file))
                    {
                        pictureBoxImagesTab.Image = new Bitmap(img);
                    }
                }
                catch (Exception ex)
                {
                    Logging.LoggingHandler.ExceptionLog(ex);
                }
            }
        }

        /// <summary>
        /// Positions the grid on the first entry whose last name, or else first name, starts with
        /// the text typed.
        /// </summary>
        private void toolStripTextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            if (m_filterO == null || toolStripTextBoxSearch.Text.Length == 0)
            {
                return;
            }
            if (!m_filterO.DoPositioning("LastName", toolStripTextBoxSearch.Text))
            {
                m_filterO.DoPositioning("FirstName", toolStripTextBoxSearch.Text);
            }
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (NameOfActiveTab != "Synchronisation")
            {
                return;
            }
            // The mail client's side of the synchronisation as the last sync left it.
            dataGridView2.Rows.Clear();
            if (pOutlookSynch.CacheCount > 0)
            {
                pOutlookSynch.CacheReset();
                while (pOutlookSynch.CacheMoveNext())
                {
                    MailSynch.MailCacheEntry mce = (MailSynch.MailCacheEntry)pOutlookSynch.CacheCurrent;
                    dataGridView2.Rows.Add(mce.LastName, mce.FirstName, mce.UniqueId, mce.EntryId);
                }
            }
        }

        /// <summary>
        /// Dials the number of the current cell, or the entry's default number when the current
        /// cell holds none.
        /// </summary>
        private void toolStripButtonCall_Click(object sender, EventArgs e)
        {
            DataRowView row = phoneBookMaintenanceTableBindingSource.Current as DataRowView;
            if (row == null || dataGridViewDatas.CurrentCell == null)
            {
                return;
            }
            string number = "";
            string column = dataGridViewDatas.Columns[dataGridViewDatas.CurrentCell.ColumnIndex].DataPropertyName;
            if (column == "Business1" || column == "Business2" || column == "Mobile" || column == "Private")
            {
                number = row[column].ToString();
            }
            if (number.Length == 0)
            {
                switch (row["DefDialImageId"].ToString())
                {
                    case "B1": number = row["Business1"].ToString(); break;
                    case "B2": number = row["Business2"].ToString(); break;
                    case "M1": number = row["Mobile"].ToString(); break;
                    case "P1": number = row["Private"].ToString(); break;
                }
            }
            if (number.Length == 0)
            {
                return;
            }
            IStatusDisplayer displayer = (IStatusDisplayer)this.ParentForm;
            // false: the phone is busy with a call.
            if (StartupSL._PhonebookConsistencyChecker.SendCallNumber(number))
            {
                displayer.SetStatusBarStateText("GUIActMsgReady");
            }
            else
            {
                displayer.SetStatusBarStateText("GUIActMsgError");
            }
        }

        #endregion

        #region drag and drop, clipboard

        /// <summary>
        /// The grid takes contacts dropped from the mail client through OLE; where OLE is not
        /// there, it takes dropped files.
        /// </summary>
        private void dataGridViewDatas_HandleCreated(object sender, EventArgs e)
        {
            try
            {
                fileDropTarget.Register(dataGridViewDatas);
            }
            catch (Exception ex)
            {
                Logging.LoggingHandler.Log("PhoneBookUserControl: no OLE drop target (" + ex.Message + "), file drop used", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
                dataGridViewDatas.AllowDrop = true;
            }
        }

        private void dataGridViewDatas_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void dataGridViewDatas_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null)
            {
                AddContactFiles(files);
            }
        }

        /// <summary>
        /// Puts the selected entries on the clipboard as contact files of the mail client.
        /// </summary>
        private void ClipboardCopyFromPhonebookDataTable()
        {
            ArrayList rows = new ArrayList();
            foreach (DataGridViewCell cell in dataGridViewDatas.SelectedCells)
            {
                if (!cell.OwningRow.IsNewRow && !rows.Contains(cell.OwningRow.DataBoundItem))
                {
                    rows.Add(cell.OwningRow.DataBoundItem);
                }
            }
            StringCollection files = new StringCollection();
            pOutlookSynch.OpenAccess();
            try
            {
                foreach (DataRowView row in rows)
                {
                    MailSynch.PhoneBookEntry pbe = new MailSynch.PhoneBookEntry();
                    pbe.LastName = row["LastName"].ToString();
                    pbe.FirstName = row["FirstName"].ToString();
                    pbe.Business1 = row["Business1"].ToString();
                    pbe.Business2 = row["Business2"].ToString();
                    pbe.Mobile = row["Mobile"].ToString();
                    pbe.Private = row["Private"].ToString();
                    pbe.Address1 = row["Address1"].ToString();
                    pbe.Address2 = row["Address2"].ToString();
                    pbe.Company = row["Company"].ToString();
                    pbe.Position = row["Position"].ToString();
                    pbe.Email = row["Email"].ToString();
                    pbe.UniqueID = row["Id"].ToString();
                    pbe.ExternalID = row["ExternalID"].ToString();
                    string file = pOutlookSynch.SaveAsPBE(pbe);
                    if (file != null)
                    {
                        files.Add(file);
                    }
                }
            }
            finally
            {
                pOutlookSynch.CloseAccess();
            }
            if (files.Count > 0)
            {
                Clipboard.SetFileDropList(files);
            }
        }

        /// <summary>
        /// Adds the contacts on the clipboard: contact files, or contacts the mail client copied.
        /// </summary>
        private void ClipboardPasteToPhonebookDataTable()
        {
            if (Clipboard.ContainsFileDropList())
            {
                StringCollection files = Clipboard.GetFileDropList();
                string[] names = new string[files.Count];
                files.CopyTo(names, 0);
                AddContactFiles(names);
            }
            else
            {
                AddContactsFromClipboard();
            }
        }

        #endregion

        #region synchronisation with the mail client

        private void toolStripSplitButtonSynchronize_ButtonClick(object sender, EventArgs e)
        {
            StartSynchronization(getToolStripSplitButtonSynchronizeMenuItemChecked());
        }

        /// <summary>
        /// Makes the chosen direction the one of the split button and of the automatic
        /// synchronisation, and synchronises.
        /// </summary>
        private void toolStripMenuItemSynch_Click(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in toolStripSplitButtonSynchronize.DropDownItems)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                if (menuItem != null)
                {
                    menuItem.Checked = false;
                }
            }
            ((ToolStripMenuItem)sender).Checked = true;
            DROPDOWNMENU_SYNCHRONIZE choice = getToolStripSplitButtonSynchronizeMenuItemChecked();
            setSynchronizeStatusInReg(choice);
            StartupSL._ConnectionControllerInstance.SendAutoSyncSetup();
            StartSynchronization(choice);
        }

        private void StartSynchronization(DROPDOWNMENU_SYNCHRONIZE direction)
        {
            if (backgroundWorkerOutlookSynchronisationOutlookToPhone.IsBusy || backgroundWorkerOutlookSynchronisationPhoneToOutlook.IsBusy ||
                backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0.IsBusy || backgroundWorkerSave.IsBusy)
            {
                return;
            }
            EndGridEditing();
            if (direction == DROPDOWNMENU_SYNCHRONIZE.UNDEFINED)
            {
                bAutoSynchronization = false;
                return;
            }
            DisableForAction();
            switch (direction)
            {
                case DROPDOWNMENU_SYNCHRONIZE.SYNCH_PHONE:
                    backgroundWorkerOutlookSynchronisationOutlookToPhone.RunWorkerAsync();
                    break;
                case DROPDOWNMENU_SYNCHRONIZE.SYNCH_OUTLOOK:
                    backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0.RunWorkerAsync(BuildSaveArgument());
                    break;
                case DROPDOWNMENU_SYNCHRONIZE.SYNCH_BOTH:
                    SynchronizeBoth();
                    break;
            }
        }

        /// <summary>
        /// Loads the mail cache; runs on an STA thread of its own (see the phone-to-Outlook worker).
        /// </summary>
        private void callLoadMailCache()
        {
            try
            {
                pOutlookSynch.OpenAccess();
                loadMapiCacheFailed = pOutlookSynch.LoadMailCache(null) < 0;
                pOutlookSynch.CloseAccess();
            }
            catch (Exception ex)
            {
                Logging.LoggingHandler.ExceptionLog(ex);
                loadMapiCacheFailed = true;
            }
        }

        /// <summary>
        /// Outlook to phone: loads the mail cache and brings its contacts into the data cache.
        /// </summary>
        private void backgroundWorkerOutlookSynchronisationOutlookToPhone_DoWork(object sender, DoWorkEventArgs e)
        {
            Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerOutlookSynchronisationOutlookToPhone_DoWork", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            drsToDelete.Clear();
            Thread newThread = new Thread(new ThreadStart(callLoadMailCache));
            newThread.SetApartmentState(ApartmentState.STA);
            newThread.Start();
            newThread.Join();
            if (loadMapiCacheFailed)
            {
                ((BackgroundWorker)sender).ReportProgress(100, "GUIActMsgOutlookSyncError");
                return;
            }
            if (!SynchronizeOutlookToPhoneEx((BackgroundWorker)sender, e))
            {
                ((BackgroundWorker)sender).ReportProgress(100, "GUIActMsgOutlookSyncError");
            }
        }

        private void backgroundWorkerOutlookSynchronisationOutlookToPhone_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            backgroundWorkerFillData_ProgressChanged(sender, e);
        }

        /// <summary>
        /// Adds the new entries, deletes the ones Outlook has no more, and sends the result to the
        /// phone.
        /// </summary>
        private void backgroundWorkerOutlookSynchronisationOutlookToPhone_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IStatusDisplayer displayer = (IStatusDisplayer)this.ParentForm;
            if (e.Error != null || loadMapiCacheFailed)
            {
                if (e.Error != null)
                {
                    Logging.LoggingHandler.ExceptionLog(e.Error, EXCEPTIONPOLICY.LogHumanReadable);
                }
                displayer.SetStatusBarProgress(0);
                displayer.SetStatusBarStateText("GUIActMsgOutlookSyncError");
                EndOfChain(false);
                return;
            }
            if (e.Result != null)
            {
                foreach (EntryDataStore oEDS in (ArrayList)e.Result)
                {
                    oEDS.AddEntryToDataStore();
                }
            }
            foreach (DataRow row in drsToDelete)
            {
                if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                {
                    row.Delete();
                }
            }
            drsToDelete.Clear();
            RaiseEvent(OSM_EVENTREASON.SYNC_COMPLETED);
            if (isPhoneBookLimitExceeded())
            {
                localizer.ShowMsgBoxNotOnActiveDeskTop("PBPhonebookFull");
                EndOfChain(false);
                return;
            }
            backgroundWorkerSave.RunWorkerAsync(BuildSaveArgument());
        }

        /// <summary>
        /// After a save: the contacts that came from Outlook get the IDs the phone gave their
        /// entries as unique IDs. The argument (the save's status text) is handed on.
        /// </summary>
        private void backgroundWorkerOutlookSynchronizeUniqueIDS_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = e.Argument;
            DataCacheFactory fac = DataCacheFactory.GetDataCacheFactory();
            ArrayList pairs = new ArrayList();
            // The phone keeps the hash of the contact's EntryID as ExternalID: the mail cache
            // gives the EntryID back.
            Hashtable entryIds = new Hashtable();
            for (pOutlookSynch.CacheReset(); pOutlookSynch.CacheMoveNext(); )
            {
                MailSynch.MailCacheEntry mce = (MailSynch.MailCacheEntry)pOutlookSynch.CacheCurrent;
                if (!String.IsNullOrEmpty(mce.keyEntryIdHash))
                    entryIds[mce.keyEntryIdHash] = mce.EntryId;
            }
            foreach (PhoneBookMaintenanceTableRow row in fac.GetPhoneBookMaintenanceTable().Rows)
            {
                if (row.RowState != DataRowState.Deleted && !String.IsNullOrEmpty(row.ExternalID) && !String.IsNullOrEmpty(row.Id))
                {
                    pairs.Add(new string[] { (string)entryIds[row.ExternalID] ?? row.ExternalID, row.Id });
                }
            }
            if (pairs.Count == 0)
            {
                return;
            }
            BackgroundWorker worker = (BackgroundWorker)sender;
            pOutlookSynch.OpenAccess();
            try
            {
                for (int i = 0; i < pairs.Count; i++)
                {
                    string[] pair = (string[])pairs[i];
                    pOutlookSynch.SetPBEUniqueIdByEntryId(pair[0], pair[1]);
                    worker.ReportProgress((i + 1) * 100 / pairs.Count, "GUIActMsgOutlookSyncProgress");
                }
            }
            finally
            {
                pOutlookSynch.CloseAccess();
            }
        }

        private void backgroundWorkerOutlookSynchronizeUniqueIDS_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            backgroundWorkerFillData_ProgressChanged(sender, e);
        }

        private void backgroundWorkerOutlookSynchronizeUniqueIDS_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IStatusDisplayer displayer = (IStatusDisplayer)this.ParentForm;
            string status = "";
            if (e.Error != null)
            {
                Logging.LoggingHandler.ExceptionLog(e.Error, EXCEPTIONPOLICY.LogHumanReadable);
            }
            else if (e.Result is string)
            {
                status = (string)e.Result;
            }
            displayer.SetStatusBarProgress(0);
            if (!status.Contains("Error:Phonebook full"))
            {
                displayer.SetStatusBarStateText("GUIActMsgReady");
            }
            SetDataSourceForSourceFileComboBox();
            SetAllowUserToAddRowsInDataGridViewGroups(true);
            phonebookSavedBackgroundworkerFinished.Set();
            RaiseEvent(useUpdateEventExit ? OSM_EVENTREASON.UPDATE_COMPLETED_EXIT : OSM_EVENTREASON.UPDATE_COMPLETED);
            if (bSynchronizeBoth && e.Error == null)
            {
                // Both ways: Outlook to phone is done, phone to Outlook follows.
                bSynchronizeBoth = false;
                backgroundWorkerOutlookSynchronisationPhoneToOutlook.RunWorkerAsync(status);
                return;
            }
            EndOfChain(e.Error == null);
        }

        /// <summary>
        /// True from the start of a both-ways synchronisation until its phone-to-Outlook step starts.
        /// </summary>
        private bool bSynchronizeBoth;

        /// <summary>
        /// Locks the controls while a save, synchronisation or CSV action runs; EndOfChain gives
        /// them back.
        /// </summary>
        private void DisableForAction()
        {
            toolStripSendButton.Enabled = false;
            toolStripSplitButtonSynchronize.Enabled = false;
            tabControl.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// Gives the controls back at the end of a save or synchronisation and ends an automatic
        /// synchronisation.
        /// </summary>
        private void EndOfChain(bool succeeded)
        {
            bSynchronizeBoth = false;
            if (bButtonEnableAllowed)
            {
                toolStripSendButton.Enabled = true;
                toolStripSplitButtonSynchronize.Enabled = true;
                tabControl.Enabled = true;
            }
            this.Cursor = Cursors.Default;
            if (bAutoSynchronization)
            {
                bAutoSynchronization = false;
                RaiseEvent(succeeded ? OSM_EVENTREASON.AUTO_SYNC_COMPLETED : OSM_EVENTREASON.AUTO_SYNC_FAILED);
            }
        }

        /// <summary>
        /// The phone-to-Outlook chain ends in its own completion handler; an automatic
        /// synchronisation is ended after it.
        /// </summary>
        private void backgroundWorkerOutlookSynchronisationPhoneToOutlook_EndOfChain(object sender, RunWorkerCompletedEventArgs e)
        {
            EndOfChain(e.Error == null && !loadMapiCacheFailed);
        }

        #endregion

        #region CSV

        private void backgroundWorkerImportCsv_DoWork(object sender, DoWorkEventArgs e)
        {
            pbmActionCSV.Load((BackgroundWorker)sender, e, (string)e.Argument);
        }

        private void backgroundWorkerImportCsv_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IStatusDisplayer displayer = (IStatusDisplayer)this.ParentForm;
            displayer.SetStatusBarProgress(0);
            if (e.Error != null)
            {
                Logging.LoggingHandler.ExceptionLog(e.Error);
                displayer.SetStatusBarStateText("GUIActMsgError");
            }
            else if (!e.Cancelled && e.Result != null)
            {
                // The entries are added as new ones; Send takes them to the phone.
                foreach (EntryDataStore oEDS in (ArrayList)e.Result)
                {
                    oEDS.AddEntryToDataStore();
                }
                displayer.SetStatusBarStateText("GUIActMsgReady");
            }
            EndOfChain(e.Error == null && !e.Cancelled);
            RaiseEvent(OSM_EVENTREASON.CSVIMPORT_COMPLETED);
        }

        private void backgroundWorkerExportCsv_DoWork(object sender, DoWorkEventArgs e)
        {
            pbmActionCSV.Save((BackgroundWorker)sender, e, (string)e.Argument);
        }

        private void backgroundWorkerExportCsv_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IStatusDisplayer displayer = (IStatusDisplayer)this.ParentForm;
            displayer.SetStatusBarProgress(0);
            if (e.Error != null)
            {
                Logging.LoggingHandler.ExceptionLog(e.Error);
                displayer.SetStatusBarStateText("GUIActMsgError");
            }
            else
            {
                displayer.SetStatusBarStateText("GUIActMsgReady");
            }
            EndOfChain(e.Error == null);
            RaiseEvent(OSM_EVENTREASON.CSVEXPORT_COMPLETED);
        }

        #endregion
    }
}
