using System;
using System.Drawing;
using System.Windows.Forms;

using CustomGuiElements;
using SolbeTix;
using PhoneCommunicationManager;
using Logging;

namespace OperaPhoneManager
{
    /// <summary>
    /// The window's reaction to the events of its panels, and the phone memory gauge.
    /// </summary>
    public partial class OperaForm
    {
        /// <summary>
        /// True while BeforeExitForm waits for the key settings save asked for on exit.
        /// </summary>
        private bool bWaitingForKeySave;

        /// <summary>
        /// Creates the colourful bar for the status strip from the blank image under imageKey that
        /// InitializeImageList put into the strip's image list.
        /// </summary>
        private ColorfulProgressBar CreateColorfulProgressBar(ToolStrip ts, string imageKey, int borderWidth, int margin,
                                                              Color background, Color ok, Color warning, Color danger,
                                                              GradientMode mode, int warningPercent, int dangerPercent)
        {
            ColorfulProgressBar bar = new ColorfulProgressBar(ts.ImageList.Images[imageKey], borderWidth, background, ok,
                                                              warning, danger, mode, warningPercent, dangerPercent);
            bar.Name = "toolStripColorfulProgressBarPhoneSpace";
            bar.Margin = new Padding(margin);
            return bar;
        }

        /// <summary>
        /// Every panel's DordeRixEvent comes here. While a panel works on the phone the other views
        /// are locked; backup and restore show the restore-in-progress panel; the phone memory gauge
        /// is read again after the phone's data changed.
        /// </summary>
        private void OnDordeRixEvent(object sender, ref DordeRixManagerEventArg e)
        {
            LoggingHandler.Log("OperaForm::OnDordeRixEvent " + e.EventSource + " " + e.EventReason, LOGCATEGORY.GUI, 0, LOGSEVERITY.NORMAL);
            try
            {
                switch (e.EventReason)
                {
                    case OSM_EVENTREASON.BACKUP_TO_FILE_STARTED:
                        // The panel has read the phone's connection; the window saves pending
                        // changes first and then lets the panel write the backup.
                        OperaFormStatus = OSM_OPERA_FORM_STATUS.BACKUP_IS_IN_PROGRESS;
                        SetRestorePanelVisible(true);
                        if (!backgroundWorkerSaveAndBackup.IsBusy)
                        {
                            backgroundWorkerSaveAndBackup.RunWorkerAsync();
                        }
                        break;

                    case OSM_EVENTREASON.BACKUP_TO_FILE_COMPLETED:
                        OperaFormStatus = OSM_OPERA_FORM_STATUS.NOTHING;
                        SetRestorePanelVisible(false);
                        UnlockPanels();
                        break;

                    case OSM_EVENTREASON.RESTORE_FROM_FILE_STARTED:
                        OperaFormStatus = OSM_OPERA_FORM_STATUS.RESTORE_IS_IN_PROGRESS;
                        EnableToolStripButtons(false);
                        SetRestoreStatusBarProgress(0);
                        SetRestoreBigLabel("RestoringAllData");
                        SetRestoreLabel("GUIActMsgRestoring");
                        SetRestorePanelVisible(true);
                        break;

                    case OSM_EVENTREASON.RESTORE_FROM_FILE_COMPLETED:
                    case OSM_EVENTREASON.RESTORE_FROM_FILE_COMPLETED_WITHOUT_FPKS:
                        // The panel has put the file's data into the window: it goes to the phone.
                        OperaFormStatus = OSM_OPERA_FORM_STATUS.NOTHING;
                        SetRestorePanelVisible(false);
                        bool errorHappened = false;
                        // A backup with key settings replaces the phone's keys: they are cleared first.
                        if (e.EventReason == OSM_EVENTREASON.RESTORE_FROM_FILE_COMPLETED &&
                            StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled)
                        {
                            SetRestoreLabel("DeletingKeySettingsAtPhone");
                            errorHappened = !StartupSL._FPKSConsistencyChecker.DeleteAllFPKSFromPhone(null, null);
                        }
                        // The phone's phone book, groups and images are replaced by the backup's.
                        SetRestoreLabel("DeletingPhonebookAtPhone");
                        errorHappened |= !StartupSL._PhonebookConsistencyChecker.SendDeleteAllPhonebookEntries(null, null);
                        SetRestoreLabel("DeletingGroupsAtPhone");
                        errorHappened |= !StartupSL._PhonebookConsistencyChecker.SendDeleteAllGroups(null, null);
                        SetRestoreLabel("DeletingImagesAtPhone");
                        errorHappened |= !StartupSL._PhonebookConsistencyChecker.SendDeleteAllImages(null, null);
                        SaveAllDataAfterRestore(ref errorHappened);
                        SetStatusBarStateText(errorHappened ? "RestoreError" : "RestoreDone");
                        break;

                    case OSM_EVENTREASON.RESTORE_FROM_FILE_ERROR:
                    case OSM_EVENTREASON.PI_DISCONNECT_PHONE:
                        OperaFormStatus = OSM_OPERA_FORM_STATUS.NOTHING;
                        SetRestorePanelVisible(false);
                        SetStatusBarStateText("RestoreError");
                        UnlockPanels();
                        break;

                    case OSM_EVENTREASON.PHONEBOOKFILLDATA_STARTED:
                    case OSM_EVENTREASON.FPKFILLDATA_STARTED:
                    case OSM_EVENTREASON.UPDATE_STARTED:
                    case OSM_EVENTREASON.SYNC_STARTED:
                    case OSM_EVENTREASON.CSVIMPORT_STARTED:
                    case OSM_EVENTREASON.CSVEXPORT_STARTED:
                    case OSM_EVENTREASON.FILE_UPLOAD_STARTED_SCR:
                    case OSM_EVENTREASON.FILE_UPLOAD_STARTED_MUSIC:
                    case OSM_EVENTREASON.FILE_UPLOAD_STARTED_RINGTONES:
                    case OSM_EVENTREASON.FILE_DELETE_STARTED_SCR:
                    case OSM_EVENTREASON.FILE_DELETE_STARTED_MUSIC:
                    case OSM_EVENTREASON.FILE_DELETE_STARTED_RINGTONES:
                        if (OperaFormStatus == OSM_OPERA_FORM_STATUS.NOTHING)
                        {
                            EnableToolStripButtons(false);
                        }
                        break;

                    case OSM_EVENTREASON.UPDATE_COMPLETED_EXIT:
                        // The save asked for on exit is done: close now.
                        CloseAfterSave();
                        break;

                    case OSM_EVENTREASON.UPDATE_COMPLETED:
                        if (OperaFormStatus == OSM_OPERA_FORM_STATUS.NOTHING)
                        {
                            UnlockPanels();
                        }
                        // A save of the phone book, the keys or the settings asked for on exit.
                        if (ans == DialogResult.Yes)
                        {
                            CloseAfterSave();
                        }
                        break;

                    case OSM_EVENTREASON.PHONEBOOKFILLDATA_COMPLETED:
                    case OSM_EVENTREASON.FPKFILLDATA_COMPLETED:
                    case OSM_EVENTREASON.SYNC_COMPLETED:
                    case OSM_EVENTREASON.CSVIMPORT_COMPLETED:
                    case OSM_EVENTREASON.CSVEXPORT_COMPLETED:
                    case OSM_EVENTREASON.FILE_UPLOAD_COMPLETED_SCR:
                    case OSM_EVENTREASON.FILE_UPLOAD_COMPLETED_MUSIC:
                    case OSM_EVENTREASON.FILE_UPLOAD_COMPLETED_RINGTONES:
                    case OSM_EVENTREASON.FILE_DELETE_COMPLETED_SCR:
                    case OSM_EVENTREASON.FILE_DELETE_COMPLETED_MUSIC:
                    case OSM_EVENTREASON.FILE_DELETE_COMPLETED_RINGTONES:
                    case OSM_EVENTREASON.USERSPACE_UPDATE_DATA:
                        if (OperaFormStatus == OSM_OPERA_FORM_STATUS.NOTHING)
                        {
                            UnlockPanels();
                        }
                        break;

                    case OSM_EVENTREASON.AUTO_SYNC_COMPLETED:
                        autoSynchronizationFailed = false;
                        break;

                    case OSM_EVENTREASON.AUTO_SYNC_FAILED:
                        autoSynchronizationFailed = true;
                        break;

                    case OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES:
                        // The connection to the phone is gone: the program ends without saving.
                        OperaFormStatus = OSM_OPERA_FORM_STATUS.NOTHING;
                        BeginInvoke(new MethodInvoker(Close));
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// Gives the tool bar and the panels' buttons back and reads the phone's memory use again.
        /// </summary>
        private void UnlockPanels()
        {
            EnableToolStripButtons(true);
            phoneBookUserControlObj.EnableToolStripButtons(true);
            phoneBookUserControlObj.EnableBindingSourcesInvoker(true);
            fpksUserControlObj.EnableToolStripButtons(true);
            screensaverTransferUserControlObj.EnableToolStripButton(true);
            holdMusicTransferUserControlObj.EnableToolStripButton(true);
            ringtoneTransferUserControlObj.EnableToolStripButton(true);
            UpdateDisplayPhoneSpaceData();
        }

        /// <summary>
        /// The user chose to save on exit: once no panel is saving and none holds changes any more,
        /// the window closes; its closing asks BeforeExitForm again, which then finds nothing changed.
        /// </summary>
        private void CloseAfterSave()
        {
            if (bWaitingForKeySave)
            {
                // BeforeExitForm waits for the key settings and goes on from there.
                return;
            }
            OSM_BACKGROUNDWORKER_ISBUSY busy = new OSM_BACKGROUNDWORKER_ISBUSY();
            bool changed = phoneBookUserControlObj.CheckChangesBeforeExit(ref busy);
            changed |= fpksUserControlObj.CheckChangesBeforeExit(ref busy);
            changed |= phoneSettingsUserControlObj.CheckChangesBeforeExit(ref busy);
            if (changed || busy.FILLDATA || busy.SAVE || busy.SAVEALL || busy.SYNCHUNIQUEIDS || busy.SAVECANON)
            {
                return;
            }
            ans = DialogResult.None;
            BeginInvoke(new MethodInvoker(Close));
        }
    }
}
