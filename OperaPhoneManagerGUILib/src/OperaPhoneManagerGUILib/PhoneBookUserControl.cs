/*
 * Handles the phone book control's keyboard shortcuts and the background workers that load the
 * phone book into the data cache, save cache changes to the phone, and map entries from the
 * pOutlookSynch cache into the phone book table. Each worker's DoWork runs off the UI thread and
 * marshals UI changes through Invoke. Its ProgressChanged forwards a percent and a text key to the
 * parent form's IStatusDisplayer, and its RunWorkerCompleted applies the returned EntryDataStore
 * list to the DataCacheFactory singleton. The save-completion handlers can chain into
 * backgroundWorkerOutlookSynchronizeUniqueIDS, depending on the one-shot flag
 * phbUpdateAfterUidSync. The flag bButtonEnableAllowed is shared by the load, enable and toggle
 * paths and records whether the send button, synchronize button and tab control may be switched
 * back on.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Security.Cryptography;
using Logging;
using SolbeTix;
using MailSynch;
using System.Runtime.InteropServices;
using System.Threading;
using PhoneCommunicationManager;
using static PhoneCommunicationManager.PhoneDataCache;
using System.Diagnostics;
using System.Drawing;
using OperaPhoneManager;
using System.Xml;
using System.Runtime.Versioning;
using Microsoft.Win32;
using System.ComponentModel.Design;
namespace OperaPhoneManagerGUILib
{
    public partial class PhoneBookUserControl : UserControl, IDropTargetControl
    {
        #region control events

        private void dataGridViewDatas_KeyDown(object sender, KeyEventArgs e)
        {
            // lResult is the constant true, against which the boolean checks below are compared.
            Boolean lResult = true;
            Trace.WriteLine("dataGridViewDatas_KeyDown");
            try
            {
                // Only plain Ctrl combinations are handled. With Alt or Shift also held, the key
                // passes through to the grid unchanged.
                if (e.Control && !e.Alt && !e.Shift)
                {
                    // Ctrl+R opens the current cell for editing, and the true argument selects all
                    // of its text.
                    if (e.KeyCode == Keys.R)
                    {
                        dataGridViewDatas.BeginEdit(true);
                        e.Handled = true;
                    }

                    // Ctrl+N jumps to the last-name column of the current row and opens it for
                    // editing. If a cell is already being edited, nothing moves, but the key is
                    // still marked handled.
                    if (e.KeyCode == Keys.N)
                    {
                        if (!(dataGridViewDatas.IsCurrentCellInEditMode))
                        {
                            // First Cell in Current Row
                            dataGridViewDatas.CurrentCell = dataGridViewDatas.CurrentRow.Cells[lastNameDataGridViewTextBoxColumn.Index];
                            // The placeholder new row is already blank, so AddNew is only called
                            // when the current row holds an existing record. This keeps a second
                            // empty record from being added.
                            if (!(dataGridViewDatas.CurrentRow.IsNewRow))
                            {
                                phoneBookMaintenanceTableBindingSource.AddNew();
                            }

                            dataGridViewDatas.BeginEdit(true);
                        }
                        e.Handled = true;
                    }

                    // Ctrl+C copies only when the row is committed, no cell is being edited and
                    // pOutlookSynch.IsInstalled is true. In every other case the key stays
                    // unhandled and reaches the grid.
                    if ((!(dataGridViewDatas.CurrentRow.IsNewRow)) & (e.KeyCode == Keys.C) && (!(dataGridViewDatas.IsCurrentCellInEditMode)) && (pOutlookSynch.IsInstalled))
                    {
                        ClipboardCopyFromPhonebookDataTable();
                        e.Handled = true;
                    }

                    // Ctrl+V pastes into the data table. Afterwards, if the current row is the
                    // placeholder new row, its pending addition is cancelled so no empty record is
                    // left behind.
                    if ((e.KeyCode == Keys.V) && (!(dataGridViewDatas.IsCurrentCellInEditMode)))
                    {
                        ClipboardPasteToPhonebookDataTable();
                        // CurrentRow can be null after the paste, for example when the grid has no
                        // rows, so it is checked before IsNewRow is read.
                        if ((!(dataGridViewDatas.CurrentRow == null)) && dataGridViewDatas.CurrentRow.IsNewRow == lResult)
                        {
                            phoneBookMaintenanceTableBindingSource.CancelEdit();
                        }
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced and swallowed. e.Handled keeps whatever value it had when
                // the exception was thrown, so an earlier shortcut may still count as handled.
                Trace.WriteLine("Error in DragDrop function: " + ex.Message);
            }
            finally
            {
                // This runs for every key, handled, unhandled or failing, so the grid always ends
                // with user row adding switched on.
                dataGridViewDatas.AllowUserToAddRows = true;
            }
        }
        #endregion

        #region private functions
        /// <summary>
        /// Moves keyboard focus to the data grid when the mouse enters it, so the Ctrl shortcuts
        /// reach its KeyDown handler without a click first.
        /// </summary>
        private void dataGridViewDatas_MouseEnter(object sender, EventArgs e)
        {
            if (dataGridViewDatas.CanFocus)
            {
                dataGridViewDatas.Focus();
            }
        }

        /// <summary>
        /// Load records from a csv file (e.g. Phone Book) using a background thread.
        /// The worker passed in is the background thread used to perform the task.
        /// </summary>
        /// <param name="worker">the worker.</param>
        /// <param name="e">the DoWork event parameter containing the </param>
        private void LoadAsCSV(
            BackgroundWorker worker,
            DoWorkEventArgs e)
        {
            // Initialize data
            pbmActionCSV.Load(worker, e, "C:\\PhoneBookTestData.csv", "C:\\ImagesTestData.csv", "C:\\GroupsTestData.csv");
        }
        /// <summary>
        /// Load records from the PhoneBook using a background thread.
        /// The worker passed in is the background thread used to perform the task.
        /// </summary>
        /// <param name="worker">the worker.</param>
        /// <param name="e">the DoWork event parameter containing the </param>
        private void LoadAsRealSL(
            BackgroundWorker worker,
            DoWorkEventArgs e)
        {
            // Load Phonebook
            pbmActionSL.Load(worker, e);
        }
        /// <summary>
        /// Gets called when the background thread is started. 
        /// This is where the phonebook is loaded using a background thread.
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">The event argument</param>
        private void backgroundWorkerFillData_DoWork(
            object sender,
            DoWorkEventArgs e)
        {
            Logging.LoggingHandler.Log("backgroundWorkerFillData_DoWork enter", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            // Blocks the worker thread, not the UI, in 300 ms steps for as long as
            // LoadDataSynchronization disallows a load.
            if (!LoadDataSynchronization.IsLoadPhonebookDataAllowed())
            {
                do
                {
                    Thread.Sleep(300);
                }
                while (!LoadDataSynchronization.IsLoadPhonebookDataAllowed());
            }

            // The start event is raised on the worker thread, before the UI is locked.
            DordeRixManagerEventArg oPhonebookLoadStartedEventArg =
                            new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
                                                         OSM_EVENTREASON.PHONEBOOKFILLDATA_STARTED);
            raise_DordeRixEvent(this, ref oPhonebookLoadStartedEventArg);
            Logging.LoggingHandler.Log("PhoneBookUserControl::~PhoneBookUserControl_Load Begin", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);


            // Invoke waits until the UI thread has disabled the send button and the tabs, so
            // neither can be used while the load runs.
            this.Invoke((MethodInvoker)delegate
            {
                toolStripSendButton.Enabled = false;
                tabControl.Enabled = false;
            });

            // The control's own worker is passed rather than sender. The completion handler
            // expects e.Result to hold an ArrayList of EntryDataStore objects.
            LoadAsRealSL(backgroundWorkerFillData, e);

            Logging.LoggingHandler.Log("backgroundWorkerFillData_DoWork end", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
        }
        /// <summary>
        /// Gets called when a the background thread reports progress. 
        /// This is where the data on the ui gets updated.
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">The event argument</param>
        private void backgroundWorkerFillData_ProgressChanged(
            object sender,
            ProgressChangedEventArgs e)
        {
            Boolean lResult = true;
            // Requires the parent form to implement IStatusDisplayer, otherwise the cast throws.
            IStatusDisplayer myInterfaceInstance = (IStatusDisplayer)(this.ParentForm);
             myInterfaceInstance.SetStatusBarProgress((Int32)e.ProgressPercentage);
            // UserState is either one string or a string array, and the overload is picked by the
            // runtime type. ReportProgress callers must pass a non-null state, or GetType throws
            // here.
            if (e.UserState.GetType().IsArray == lResult)
            {
                myInterfaceInstance.SetStatusBarStateText((String[])e.UserState);
            }
            else 
            {
                myInterfaceInstance.SetStatusBarStateText((String)e.UserState);
            }
            // The action text is cleared on every progress step.
            myInterfaceInstance.SetStatusBarActionText("");
        }
        /// <summary>
        /// Gets called when a the background thread has completed. Whether successfully or with an error.
        /// This is where the data on the ui gets updated.
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">The event argument</param>
        private void backgroundWorkerFillData_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
            Boolean lResult = true;

            // LoadDataSynchronization is signalled on every outcome, error and cancel included,
            // before anything else is done.
            LoadDataSynchronization.SetLoadPhonebookDataReady(true);
            
            // The controls disabled at the start of DoWork come back here only if
            // bButtonEnableAllowed is set. After EnableToolStripButtons(false) they stay disabled
            // on error or cancel.
            if (bButtonEnableAllowed == lResult){
                toolStripSendButton.Enabled = true;
                tabControl.Enabled = true;
            }
            // First, handle the case where an exception was thrown.
            if (e.Error != null)
            {
                Logging.LoggingHandler.ExceptionLog(e.Error);
            }
            else if (e.Cancelled)
            {
                // Next, handle the case where the user cancelled 
                // the operation.
            }
            else
            {
                // Finally, handle the case where the operation 
                // succeeded.
                // Delete all added phonebook entries in DataCache
                PhoneCommunicationManager.DataCacheFactory.GetDataCacheFactory().DeleteAddedPBEs();
                // Now clear data cach and fill with retrieved data
                foreach (EntryDataStore oEDS in (ArrayList)e.Result)
                {
                    // Entries the cache does not need to modify are added, and all others are
                    // modified. Unlike FinalizeDCFUpdate, this loop has no removal branch.
                    if (!(oEDS.DataStoreNeedsModification()))
                    {
                        oEDS.AddEntryToDataStore();
                    }
                    else
                    {
                        oEDS.ModifyEntryToDataStore();
                    }
                }

                // Set filters
                Filter fi = new Filter();
                // A fresh Filter is built after each successful load and bound to the binding
                // source and the grid. It replaces any previous m_filterO.
                m_filterO = fi;
                m_filterO.SetFilterTargetBindingSource(phoneBookMaintenanceTableBindingSource);
                m_filterO.SetFilterTargetDataGridView(dataGridViewDatas);

                // Phonebook data is loaded, don't change any thing....
                DataCacheFactory.GetDataCacheFactory().SetDataSetLoaded();

                // After the reload, the current cell moves to the first visible cell.
                dataGridViewDatas.CurrentCell = dataGridViewDatas.FirstDisplayedCell;
                dataGridViewDatas.AllowUserToAddRows = true;

                // The same IStatusDisplayer cast as the progress handler, so the parent form must
                // implement it here too.
                IStatusDisplayer myInterfaceInstance = (IStatusDisplayer)(this.ParentForm);
                SetDataSourceForSourceFileComboBox();
                SetAllowUserToAddRowsInDataGridViewGroups(true);
            
                myInterfaceInstance.SetStatusBarProgress(0);
                // On success the flag is set to true regardless of its earlier value, and the
                // send, synchronize and tab controls are enabled unconditionally.
                bButtonEnableAllowed = true;
                toolStripSendButton.Enabled = true;
                toolStripSplitButtonSynchronize.Enabled = true;
                tabControl.Enabled = true;
                this.Cursor = Cursors.Default;
                dataGridViewDatas.Cursor = Cursors.Default;

                DordeRixManagerEventArg oPhonebookLoadCompletedEventArg =
		                new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
								                 OSM_EVENTREASON.PHONEBOOKFILLDATA_COMPLETED);
                // The completed event is raised only on this success path. Error and cancel
                // outcomes raise no completion event here.
                raise_DordeRixEvent(this, ref oPhonebookLoadCompletedEventArg);
            }
        }

        /// <summary>
        /// Signature used to marshal EnableDisableToolStripSendAndSynchButton onto the UI thread,
        /// with the flag boxed as object.
        /// </summary>
        public delegate void delegateOfTogglingToolStripButtons(object obj); 
        
        /// <summary>
        /// Callable from any thread. Off the UI thread, both true and false are forwarded
        /// synchronously through Invoke to EnableDisableToolStripSendAndSynchButton, which sets the
        /// same flag and the same three controls. The MarshalAs attributes only affect interop
        /// callers.
        /// </summary>
        public void EnableToolStripButtons([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            // The one-element argument array is used only by the disable branch.
            Object[] myDelObject = new Object[1];

            try
            {
                Logging.LoggingHandler.Log("phonebook EnableToolStripButtons " + Convert.ToString(enable), LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
                if (enable)
                {
                    if (this.InvokeRequired)
                    {
                        Object[] args = new Object[1] { enable };
                        this.Invoke(new delegateOfTogglingToolStripButtons(this.EnableDisableToolStripSendAndSynchButton), args);
                    }
                    else
                    {
                        bButtonEnableAllowed = true;
                        toolStripSendButton.Enabled = true;
                        toolStripSplitButtonSynchronize.Enabled = true;
                        tabControl.Enabled = true;
                    }
                }
                else
                {
                    // The flag is boxed as object because the delegate takes object and the target
                    // casts it back to Boolean.
                    myDelObject[0] = (Object)false;
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new delegateOfTogglingToolStripButtons(this.EnableDisableToolStripSendAndSynchButton), myDelObject);
                    }
                    else
                    {
                        // The direct path on the UI thread clears the flag together with the
                        // controls. This makes a later load completion leave the controls disabled
                        // at its first check.
                        bButtonEnableAllowed = false;
                        toolStripSendButton.Enabled = false;
                        toolStripSplitButtonSynchronize.Enabled = false;
                        tabControl.Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including any thrown by Invoke, are logged and swallowed, so the
                // caller never sees a failure.
                Logging.LoggingHandler.ExceptionLog(ex);
            }
        }

        /// <summary>
        /// Signature used to marshal EnableBindingSources onto the UI thread with a boxed bool.
        /// </summary>
        public delegate void delegateOfBindingSources(object obj);
        
        /// <summary>
        /// Off the UI thread, both true and false go through Invoke to EnableBindingSources. On the
        /// UI thread only true repaints anything, and false is just logged.
        /// </summary>
        public void EnableBindingSourcesInvoker([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    Object[] args = new Object[1] { enable };
                    this.Invoke(new delegateOfBindingSources(this.EnableBindingSources), args);
                }
                else if (enable)
                {
                    // Every grid is repainted and then updated, and the image tab's picture is
                    // cleared before it is redrawn.
                    dataGridViewGroups.Refresh();
                    dataGridViewImages.Refresh();
                    dataGridViewDatas.Refresh();
                    dataGridView1.Refresh();
                    dataGridView2.Refresh();
                    dataGridViewGroups.Update();
                    dataGridViewImages.Update();
                    dataGridView1.Update();
                    dataGridView2.Update();
                    dataGridViewDatas.Update();
                    pictureBoxImagesTab.Image = null;
                    pictureBoxImagesTab.Refresh();

                }
                else
                {
                    // The logged text ends with "False", because the constant false is appended.
                    Logging.LoggingHandler.Log("EnableBindingSourcesInvoker: false without invoke" + Convert.ToString(false), LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
                }
            }
            catch (Exception ex)
            {
                Logging.LoggingHandler.ExceptionLog(ex);
            }
        }

        /// <summary>
        /// UI-thread target of both Invoke calls in EnableToolStripButtons. obj must be a boxed
        /// Boolean, or the cast throws.
        /// </summary>
        private void EnableDisableToolStripSendAndSynchButton(object obj)
        {
            bButtonEnableAllowed = (Boolean)(obj);
            toolStripSendButton.Enabled = (Boolean)(obj);
            toolStripSplitButtonSynchronize.Enabled = (Boolean)(obj);
            tabControl.Enabled = (Boolean)(obj); 
        }

        /// <summary>
        /// UI-thread target for EnableBindingSourcesInvoker, doing the same repaint as that
        /// method's direct branch. obj must be a boxed Boolean.
        /// </summary>
        private void EnableBindingSources(object obj)
        {
            try
            {
                if ((Boolean)(obj))
                {
                    dataGridViewGroups.Refresh();
                    dataGridViewImages.Refresh();
                    dataGridViewDatas.Refresh();
                    dataGridView1.Refresh();
                    dataGridView2.Refresh();
                    dataGridViewGroups.Update();
                    dataGridViewImages.Update();
                    dataGridView1.Update();
                    dataGridView2.Update();
                    dataGridViewDatas.Update();
                    pictureBoxImagesTab.Image = null;
                    pictureBoxImagesTab.Refresh();

                }
                else
                {
                    Logging.LoggingHandler.Log("EnableBindingSources false", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
                }
            }
            catch (Exception ex)
            {
                Logging.LoggingHandler.ExceptionLog(ex);
            }
        }
        #endregion

        #region OutlookSync
        /// <summary>
        /// Runs on the UI thread when EndGridEditing invokes it. For the data grid it copies the
        /// editing control's Text straight into the cell and then commits the binding source. The
        /// images and groups grids only end the binding-source edit.
        /// </summary>
        private void GetEditingControlValueThreadSafe()
        {
            if (dataGridViewDatas.IsCurrentCellInEditMode)
            {
                dataGridViewDatas.CurrentCell.Value = dataGridViewDatas.EditingControl.Text;
                phoneBookMaintenanceTableBindingSource.EndEdit();
            }

            if (dataGridViewImages.IsCurrentCellInEditMode)
            {
                imagesTableBindingSourceForImagesTable.EndEdit();
            }

            if (dataGridViewGroups.IsCurrentCellInEditMode)
            {
                groupTableBindingSourceForGroupTable.EndEdit();
            }
        }
        /// <summary>
        /// Commits pending edits in all three grids. From another thread the UI thread version
        /// handles all grids in one call. On the UI thread the data grid commits the editing
        /// control's value to its cell before the edit on the binding source is ended.
        /// </summary>
        private void EndGridEditing()
        {
            // Each grid is checked on its own. InvokeRequired is asked of the editing control,
            // which exists only while a cell is in edit mode.
            if (dataGridViewDatas.IsCurrentCellInEditMode)
            {
                if (dataGridViewDatas.EditingControl.InvokeRequired)
                    dataGridViewDatas.EditingControl.Invoke(new MethodInvoker(GetEditingControlValueThreadSafe));
                else
                {
                    dataGridViewDatas.EndEdit();
                    phoneBookMaintenanceTableBindingSource.EndEdit();
                }
            }

            if (dataGridViewImages.IsCurrentCellInEditMode)
            {
                if (dataGridViewImages.EditingControl.InvokeRequired)
                    dataGridViewImages.EditingControl.Invoke(new MethodInvoker(GetEditingControlValueThreadSafe));
                else
                    imagesTableBindingSourceForImagesTable.EndEdit();
            }

            if (dataGridViewGroups.IsCurrentCellInEditMode)
            {
                if (dataGridViewGroups.EditingControl.InvokeRequired)
                    dataGridViewGroups.EditingControl.Invoke(new MethodInvoker(GetEditingControlValueThreadSafe));
                else
                    groupTableBindingSourceForGroupTable.EndEdit();
            }
        }

        /// <summary>
        /// synchronize data cache content to cellphone. 
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">used do cancel operation if necessary</param>
        private void backgroundWorkerSave_DoWork(
            object sender,
            DoWorkEventArgs e)
        {
            // Everything up to the tab check runs on the worker thread.
            Logging.LoggingHandler.Log("backgroundWorkerSave_DoWork enter", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            // mthrowEventUpdate suppresses UPDATE_STARTED for one run. When it is set, the event
            // is skipped and the flag is cleared, so the next save raises the event again.
            if (mthrowEventUpdate == false)
            {
                DordeRixManagerEventArg oPhonebookUpdateStartedEventArg =
                                new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
                                                             OSM_EVENTREASON.UPDATE_STARTED);
                raise_DordeRixEvent(this, ref oPhonebookUpdateStartedEventArg);
            }
            else
            {
                mthrowEventUpdate = false;
            }

            Logging.LoggingHandler.Log("backgroundWorkerSave_DoWork enter ok", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            // Nothing is saved while the Synchronisation tab is active. e.Result then stays null,
            // and FinalizeDCFUpdate returns false without touching the cache.
            if (NameOfActiveTab != "Synchronisation")
            {
                // The named worker is passed rather than sender, and Save reports progress through
                // it.
                pbmActionSL.Save(backgroundWorkerSave, e);
            }
            Logging.LoggingHandler.Log("backgroundWorkerSave_DoWork save ok", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
        }
        private void backgroundWorkerSave_ProgressChanged(
            object sender,
            ProgressChangedEventArgs e)
        {
            Boolean lResult = true;

            // Status-bar forwarding identical to the fill-data progress handler, with the same
            // IStatusDisplayer and non-null UserState requirements.
            IStatusDisplayer myInterfaceInstance = (IStatusDisplayer)(this.ParentForm);
            myInterfaceInstance.SetStatusBarProgress((Int32)e.ProgressPercentage);
            if (e.UserState.GetType().IsArray == lResult)
            {
                myInterfaceInstance.SetStatusBarStateText((String[])e.UserState);
            }
            else
            {

                myInterfaceInstance.SetStatusBarStateText((String)e.UserState);
            }
            myInterfaceInstance.SetStatusBarActionText("");
        }
        private void backgroundWorkerSave_RunWorkerCompleted(
                object sender,
                RunWorkerCompletedEventArgs e)
        {
            Boolean lResult = true;
            string sBackgroundWorkerResultOk1;
            ArrayList arrWorkerResultOk;
            IStatusDisplayer myInterfaceInstance = (IStatusDisplayer)(this.ParentForm);
            // Starts empty, so the Contains checks below work when an error occurred, the result
            // is missing, or its first element is not a string.
            sBackgroundWorkerResultOk1 = "";
            Logging.LoggingHandler.Log("backgroundWorkerSave_RunWorkerCompleted", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            if (e.Error != null)
            {
                // On error a message box is shown and the cache is left alone, but the flag
                // handling after the if/else still runs.
                localizer.ShowMsgBoxNotOnActiveDeskTop(new String[] { "PBErrorHappened"});
                Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerSave_RunWorkerCompleted exception happened while saving to phone", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.ERROR);
                Logging.LoggingHandler.ExceptionLog(e.Error);
            }
            else
            {
                if (e.Result != null)
                {
                    // Only element 0 is inspected for a status string. A cast failure here, when
                    // e.Result is not an ArrayList, escapes this handler.
                    arrWorkerResultOk = ((ArrayList)e.Result);
                    if (arrWorkerResultOk.Count >= 1)
                    {
                        if (arrWorkerResultOk[0].GetType() == typeof(String))
                        {
                            sBackgroundWorkerResultOk1 = (String)(arrWorkerResultOk[0]);
                        }
                    }
                }

                // A full phone book is shown in the status bar, yet the cache is still updated.
                // FinalizeDCFUpdate then applies the list at index 1, because the status contains
                // "Error:".
                if (sBackgroundWorkerResultOk1.Contains("Error:Phonebook full") == lResult)
                {
                    myInterfaceInstance.SetStatusBarStateText("GUIActMsgErrorPhonebookFull");
                    Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerSave_RunWorkerCompleted Phonebook full exception happened", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
                }
                
                // Commit true makes FinalizeDCFUpdate mark the data set loaded once the list is
                // applied.
                FinalizeDCFUpdate(e, true);

            }

            // When phbUpdateAfterUidSync is set, it is cleared and this handler ends the update
            // itself with a Ready status and UPDATE_COMPLETED. Otherwise
            // backgroundWorkerOutlookSynchronizeUniqueIDS starts, with the status string as its
            // argument.
            if (phbUpdateAfterUidSync)
            {
                phbUpdateAfterUidSync = false;
                myInterfaceInstance.SetStatusBarProgress(0);
                // Ready is not shown when the phone book is full, so the full message set above
                // stays visible.
                if (!sBackgroundWorkerResultOk1.Contains("Error:Phonebook full"))
                {
                    myInterfaceInstance.SetStatusBarStateText("GUIActMsgReady");
                }
                DordeRixManagerEventArg oPhonebookUpdateCompletedEventArg =
                                new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
                                                             OSM_EVENTREASON.UPDATE_COMPLETED);
                raise_DordeRixEvent(this, ref oPhonebookUpdateCompletedEventArg);
            }
            else
            {
                // RunWorkerAsync throws InvalidOperationException if that worker is still busy.
                backgroundWorkerOutlookSynchronizeUniqueIDS.RunWorkerAsync(sBackgroundWorkerResultOk1);
            }
        }

        /// <summary>
        /// synchronize data cache content to cellphone. 
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">used do cancel operation if necessary</param>

        private void backgroundWorkerSaveAll_DoWork(
            object sender,
            DoWorkEventArgs e)
        {
            Logging.LoggingHandler.Log("backgroundWorkerSaveAll_DoWork", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            // Unlike the single save, this always calls Save, regardless of the active tab and of
            // mthrowEventUpdate.
            pbmActionSL.Save(backgroundWorkerSaveAll, e);
            // UPDATE_STARTED is raised only after Save has returned.
            DordeRixManagerEventArg oPhonebookUpdateStartedEventArg =
                                new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONEBOOK_UC,
                                                             OSM_EVENTREASON.UPDATE_STARTED);
            raise_DordeRixEvent(this, ref oPhonebookUpdateStartedEventArg);
        }
        private void backgroundWorkerSaveAll_ProgressChanged(
            object sender,
            ProgressChangedEventArgs e)
        {
            Boolean lResult = true;
            // Same status-bar forwarding as the other progress handlers.
            IStatusDisplayer myInterfaceInstance = (IStatusDisplayer)(this.ParentForm);
            myInterfaceInstance.SetStatusBarProgress((Int32)e.ProgressPercentage);
            if (e.UserState.GetType().IsArray == lResult)
            {
                myInterfaceInstance.SetStatusBarStateText((String[])e.UserState);
            }
            else
            {

                myInterfaceInstance.SetStatusBarStateText((String)e.UserState);
            }
            myInterfaceInstance.SetStatusBarActionText("");
        }
        private void backgroundWorkerSaveAll_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
            Boolean lResult = true;
            IStatusDisplayer myInterfaceInstance= (IStatusDisplayer)(this.ParentForm);
            String sBackgroundWorkerResultOk1;
            ArrayList arrWorkerResultOk;
            // Starts empty, so the phonebook-full check and the worker argument below are safe
            // when no status string came back.
            sBackgroundWorkerResultOk1 = "";

            Logging.LoggingHandler.Log("backgroundWorkerSaveAll_RunWorkerCompleted", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
            if (e.Error != null)
            {
                localizer.ShowMsgBoxNotOnActiveDeskTop(new String[] { "PBErrorHappened" });
                Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerSaveAll_RunWorkerCompleted exception happened while saving to phone", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.ERROR);
                Logging.LoggingHandler.ExceptionLog(e.Error);
            }
            else
            {
                if (e.Result != null)
                {
                    arrWorkerResultOk = ((ArrayList)e.Result);
                    if (arrWorkerResultOk.Count >= 1)
                    {
                        if (arrWorkerResultOk[0].GetType() == typeof(String))
                        {
                            sBackgroundWorkerResultOk1 = (String)(arrWorkerResultOk[0]);
                        }
                    }
                }
                // As with the single save, a full phone book is reported and the cache is still
                // updated from the result.
                if (sBackgroundWorkerResultOk1.Contains("Error:Phonebook full") == lResult)
                {
                    myInterfaceInstance.SetStatusBarStateText("GUIActMsgErrorPhonebookFull");
                    Logging.LoggingHandler.Log("PhoneBookUserControl::backgroundWorkerSaveAll_RunWorkerCompleted Phonebook full exception happened", LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
                }
                FinalizeDCFUpdate(e, true);
            }
            
            // The unique-ID worker is started on every outcome, an error included. Unlike the
            // single save, there is no phbUpdateAfterUidSync check.
            backgroundWorkerOutlookSynchronizeUniqueIDS.RunWorkerAsync(sBackgroundWorkerResultOk1);
        }

        /// <summary>
        /// Applies a finished save result to the data cache. Returns false without touching the
        /// cache on error, cancellation or a missing result, or when an exception is thrown.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FinalizeDCFUpdate(RunWorkerCompletedEventArgs e,
									    [MarshalAs(UnmanagedType.U1)] bool Commit)
        {
            // Constant true, used for the "Error:" comparison below.
            Boolean lResult = true;

            try
            {
                ArrayList arrWorkerResult;
                EntryDataStore obj;
                ArrayList arrWorkerResultToBeAdded = null;
                String sBackgroundWorkerResultStatus = "";
                DataCacheFactory fac;

                if (e.Error != null)
                {
                    return false;
                }
                if (e.Cancelled)
                {
                    return false;
                }
                if (e.Result == null)
                {
                    return false;
                }
                fac = DataCacheFactory.GetDataCacheFactory();
                // TestTableContent is called around each cache change, and its results are not
                // used here.
                fac.TestTableContent();
                // DeleteAddedPBEs runs before the returned list is applied, the same order the
                // load completion handler uses.
                fac.DeleteAddedPBEs();
                fac.TestTableContent();
                // e.Result may be an ArrayList or a bare String. A bare string becomes a
                // one-element list, and any other type makes the String cast throw, so the method
                // returns false through the catch.
                if (e.Result.GetType().FullName == "System.Collections.ArrayList")
                {
                    arrWorkerResult = (ArrayList)e.Result;
                    // Update Data Cache
                }
                else
                {
                    String sMyResult = (String)e.Result;
                    arrWorkerResult = new ArrayList();
                    arrWorkerResult.Add(sMyResult);
                }

                // Example results: ["Error:Phonebook full", list] applies the list at index 1, and
                // ["Error:x"] alone applies nothing. A list whose element 0 is an EntryDataStore
                // is applied whole, since the status then stays empty.
                if (arrWorkerResult.Count >= 1)
                {
                    if (arrWorkerResult[0].GetType() == typeof(String))
                    {
                        sBackgroundWorkerResultStatus = (String)(arrWorkerResult[0]);
                    }
                    if (sBackgroundWorkerResultStatus.Contains("Error:") == lResult)
                    {
                        if (arrWorkerResult.Count >= 2)
                        {
                            // Index 1 must be an ArrayList, otherwise the cast throws and the
                            // method returns false.
                            arrWorkerResultToBeAdded = (ArrayList)arrWorkerResult[1];
                        }
                    }
                    else
                    {
                        arrWorkerResultToBeAdded = arrWorkerResult;
                    }
                }
                if (arrWorkerResultToBeAdded != null)
                {

                    foreach (Object objI in arrWorkerResultToBeAdded)
                    {
                        // Every applied element must be an EntryDataStore. The first that is not
                        // makes the cast throw, and entries before it stay applied.
                        obj = (EntryDataStore)objI;
                        // Removal is checked first, so a removed entry is never added or modified.
                        if (obj.Removed)
                        {
                            obj.RemoveEntryFromDataStore();
                        }
                        else if (!obj.DataStoreNeedsModification())
                        {
                            obj.AddEntryToDataStore();
                        }
                        else
                        {
                            obj.ModifyEntryToDataStore();
                        }
                    }
                }
                fac.TestTableContent();
                // Only a committing call marks the data set loaded, and both callers in this file
                // pass true.
                if (Commit)
                    DataCacheFactory.GetDataCacheFactory().SetDataSetLoaded();
                fac.TestTableContent();

                // True is returned even when nothing was applied, for example when the status had
                // "Error:" but no second element.
                return true;
            }
            catch (Exception ex)
            {
                // A partial application is not rolled back, and the caller only sees false.
                Logging.LoggingHandler.ExceptionLog(ex);
                return false;
            }                        
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean isPhoneBookLimitExceeded()
        {
            // Compares the rows the binding source currently exposes with the phone's maximum. The
            // test is strictly greater, so with a maximum of 500, 500 rows gives false and 501
            // gives true.
            return (phoneBookMaintenanceTableBindingSource.Count > StartupSL._PhonebookConsistencyChecker.getPhoneBookMaxNumberOfEntries());
        }

        private void AddContactsFromClipboard()
        {
            // The clipboard object is filled by reference through Module1.OleGetClipboard.
            IOleDataObject clipboard = null;

            try
            {
                FILEDESCRIPTOR[] fileNameArray;
                // The drop handler is created with this control as its target.
                FileDropTarget handlerDataSource = new FileDropTarget(this);
               
                clipboard = null;
                // Get the clipboard object.
                Module1.OleGetClipboard(ref clipboard);

                fileNameArray = handlerDataSource.GetFileDescriptorArray(clipboard);

                // With file descriptors on the clipboard, their contents are copied. Otherwise
                // only a file name is read from it.
                if ((fileNameArray != null) && fileNameArray.Length > 0)
                {
                    int iReturn = handlerDataSource.CopyFileContents(clipboard, fileNameArray);
                }
                else
                {
                    string fileName = handlerDataSource.GetFilename(clipboard);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the clipboard is logged and swallowed.
                Logging.LoggingHandler.ExceptionLog(ex);
            }
        }
        /// <summary>
        /// Starts Outlook to phone and returns true at once; phone to Outlook follows when the phone
        /// holds the result and the contacts have the phone's IDs (the two share the one mail
        /// cache). The result does not say whether either direction succeeded.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private Boolean SynchronizeBoth()
        {
            // The flag is set before the worker starts, because SynchronizeOutlookToPhoneEx hands
            // it to DeleteOldOCEs. RunWorkerAsync throws if that worker is already busy.
            bSynchronizeBoth = true;
            backgroundWorkerOutlookSynchronisationOutlookToPhone.RunWorkerAsync();
            return true;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private Boolean SynchronizeOutlookToPhoneEx(
             BackgroundWorker worker,
             DoWorkEventArgs e)
        {
            // targetRow is declared outside the loop and only assigned when a row index is found.
            PhoneBookEntry peResult = null;
            DataRow targetRow = null;
            string sTrace = null;
            COMPARISON_RESULT cmpRes;
            int iPBM_Row = -1;
            MailCacheEntry oce;
            Exception exception = null;
            int iMax = 0;
            //----------------------------------
            float fProgByteOld = 0f;
            ArrayList arrProtokoll;
            float fProgByteNew;
            int iEntryCntOutlook;
            PhoneCommunicationManager.DataCacheFactory phoneBookFactory;
            DataRowCollection drc;
            PhoneBookMaintenanceTableDataTable pbmt;
            // cx counts rows updated in place, cs rows queued as new, and cc entries whose
            // comparison fell outside both ranges. They only appear in the final log line.
            uint cc, cs, cx;
            // Collects each unique ID seen during the walk, and is later passed to DeleteOldOCEs.
            ArrayList arrUpdateUIDs = new ArrayList();

            Logging.LoggingHandler.Log(
                                    "Synchronisation to Opera phone started.",
                                    LOGCATEGORY.GUI,
                                    LoggingHandler.NOORT,
                                    LOGSEVERITY.DEBUG);
            try
            {
                cx = 0;
                cs = 0;
                cc = 0;

                arrProtokoll = null;
                // An existing e.Result list is reused. The same list goes back into e.Result and
                // to PBERowsToBeAddedToDataCache, so its additions end up in the worker result.
                if (e.Result != null)
                {
                    arrProtokoll = (ArrayList)(e.Result);
                }
                else
                {
                    arrProtokoll = new ArrayList();
                }

                e.Result = arrProtokoll;
                phoneBookFactory = PhoneCommunicationManager.DataCacheFactory.GetDataCacheFactory();
                // Each missing piece ends the run with false before blnValidOutlookCache is set.
                if (phoneBookFactory == null)
                {
                    return false;
                }
                pbmt = phoneBookFactory.GetPhoneBookMaintenanceTable();
                if (pbmt == null)
                {
                    return false;
                }
                drc = pbmt.Rows;
                if (drc == null)
                {
                    return false;
                }
                // Set once the phone book table is reachable, even if the count check below then
                // returns false.
                blnValidOutlookCache = true;

                iEntryCntOutlook = pOutlookSynch.CacheCount;
                // A CacheCount of -1 returns false before the cache is walked.
                if (iEntryCntOutlook == -1)
                {
                    return false;
                }

                // CacheReset must come before the loop so that CacheMoveNext starts from the first
                // entry.
                pOutlookSynch.CacheReset();
                while (pOutlookSynch.CacheMoveNext())
                {
                    iMax++;

                    // Progress is reported only when the fraction grows. With 400 entries, entry
                    // 399 gives 0.9975, which reaches 0.995, is raised to 1 and is reported as
                    // 100, and entry 400 then reports nothing.
                    fProgByteNew = (float)iMax / (float)iEntryCntOutlook;

                    if (fProgByteNew > fProgByteOld)
                    {
                        fProgByteOld = fProgByteNew;
                        if (fProgByteOld >= 0.995)
                        {
                            fProgByteOld = 1;
                        }
                        worker.ReportProgress((Int32)(fProgByteOld * 100), "GUIActMsgOutlookSyncProgress");
                    }

                    // The cache's current item must be a MailCacheEntry, or the cast throws and
                    // the run returns false.
                    oce = (MailCacheEntry)(pOutlookSynch.CacheCurrent);

                    iPBM_Row = -1;
                    sTrace = "Outlook entry:"+oce.ToString()+"\r\n";

                    // NEW_IN_OUTLOOK is the default result for entries whose unique ID is empty or
                    // already seen. Only the first occurrence of a unique ID is looked up in the
                    // data cache.
                    cmpRes = COMPARISON_RESULT.NEW_IN_OUTLOOK;
                    if(String.IsNullOrEmpty(oce.UniqueId))
                    {
                        sTrace += "          UniqueID empty!\r\n";
                    }
                    else if(arrUpdateUIDs.Contains(oce.UniqueId))
                    {
                        sTrace += "          UniqueID duplicated!\r\n";
                    }
                    else
                    {
                        // The ID is recorded before the lookup, so any later entry with the same
                        // ID is treated as new. ArrayList.Contains is a linear search, so this
                        // check grows with the number of entries.
                        arrUpdateUIDs.Add(oce.UniqueId);
                        //Find OCE in data cache
                        cmpRes = FindOCEInDataCache(ref iPBM_Row);
                        // FindOCEInDataCache returns the row index through iPBM_Row. -1 leaves
                        // targetRow at its earlier value.
                        if (iPBM_Row >= 0)
                        {
                            targetRow = drc[iPBM_Row];
                            sTrace += "          PBMT:" + dataRowToString(ref targetRow)+"\r\n";
                        }
                    }
                    sTrace += String.Format("          ---> {0}\r\n",cmpRes);
                    // One debug line is logged for every cache entry, showing the entry, any
                    // matched row and the comparison result.
                    Logging.LoggingHandler.Log(sTrace , LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.DEBUG);
                    //Transform OCE to PBE
                    peResult = pOutlookSynch.MappingOCEToPBE(oce);

                    // Entries that cannot be mapped are skipped without being counted, and their
                    // IDs stay in arrUpdateUIDs.
                    if (peResult == null)
                        continue;

                    // EQUID_EQKEY updates the matched row in place through targetRow.
                    if (cmpRes == COMPARISON_RESULT.EQUID_EQKEY)
                    {
                        // UpdateDataRow
                        UpdatePhoneBookMaintenanceDataRow(ref targetRow, peResult);
                        cx++;
                    }
                    else if ((cmpRes >= COMPARISON_RESULT.NOT_FOUND) && (cmpRes <= COMPARISON_RESULT.NEW_IN_OUTLOOK))
                    {
                        // Insert Into Data Row
                        peResult.ContactImagePath = "";
                        // Every result from NOT_FOUND to NEW_IN_OUTLOOK in enum order is queued as
                        // a new row. It gets an empty image path, image type Empty, and the fixed
                        // values "0" and false.
                        phoneBookFactory.PBERowsToBeAddedToDataCache(arrProtokoll,
                                                     String.Empty,
                                                     DefImageType.Empty,
                                                     peResult.LastName,
                                                     peResult.FirstName,
                                                     peResult.Business1,
                                                     peResult.Business2,
                                                     peResult.Mobile,
                                                     peResult.Private,
                                                     peResult.Address1,
                                                     peResult.Address2,
                                                     peResult.Company,
                                                     peResult.Position,
                                                     peResult.Email,
                                                     "0",
                                                     false,
                                                     peResult.ContactImagePath,
                                                     peResult.ExternalID);
                        cs++;
                    }
                    else
                    {
                        // Internal error
                        cc++;
                    }
                }
                // Delete phonebook entries which had no OCE in OutlookMapping and had no OCE ID 
                DeleteOldOCEs(arrUpdateUIDs, bSynchronizeBoth);
                // DeleteOldOCEs only runs after the whole cache has been walked. An exception
                // inside the loop skips it and returns false.
                Logging.LoggingHandler.Log(String.Format("Synchronisation to Opera phone finished: EQ {0}, NF {1}, ?? {2}",cx,cs,cc),
                                    LOGCATEGORY.GUI,
                                    LoggingHandler.NOORT,
                                    LOGSEVERITY.DEBUG);

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the worker finishes with false and
                // keeps whatever rows were queued so far.
                exception = ex;
                Logging.LoggingHandler.ExceptionLog(exception);
                return false;
            }
            // True means the walk finished. It does not say whether any row was updated or added.
            return true;            
        }
        #endregion
    }
}
