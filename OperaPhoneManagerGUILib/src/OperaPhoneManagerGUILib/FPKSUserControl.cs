/*
 * Presents a phone's free programmable key configuration as a tabbed grid editor and moves that
 * configuration to and from the phone on two background workers. Every grid binds to one shared
 * FPKDataCache, filtered to a single FPK_ID, and sits in one of three split containers whose
 * Panel1 holds the unshifted keys and whose Panel2 holds the shift keys. Loading and
 * LoadForAutoSynchronization start the fill worker; its completion copies the returned rows into
 * the cache and refreshes grid visibility and shift state. The Save button, Ctrl-S and UpdateFPKS
 * commit open cell edits and start the save worker. Both completions accept the cache changes only
 * when no error occurred, re-enable the controls through SwitchToBusy(false) and report through
 * DordeRixEvent, while CheckIfShiftIsActivated recomputes the shift marks and shift controls after
 * each data or permission change.
 */
namespace OperaPhoneManagerGUILib
{
    // using the managed port of the win32 registry functions again:
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using System.Collections;
    using Logging;
    using OsmRegistry;
    using SolbeTix;
    using global::PhoneCommunicationManager;

    /// <summary>
    /// FPKSUserControl.
    /// </summary>
    public class FPKSUserControl : UserControl
    {
        // special type of event as reaction for send data to Phone
        public bool useUpdateEventExit;

        /// <summary>
        /// Holds the second extender tab's grids: Panel1 has the twelve unshifted keys filtered on
        /// FPK_ID '500' to '511', and Panel2 has the twelve shift keys filtered on '600' to '611'.
        /// Panel2 starts collapsed. The shift button, the labels and the key handler always switch
        /// this container together with the other two, so all three tabs show the same view.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainerExt2;
        /// <summary>
        /// Unshifted grids of the first extender tab, placed in Panel1 of splitContainerExt1Root.
        /// InitializeComponent filters FPK1 to FPK18 on FPK_ID '300' to '317'. Like every grid in
        /// this control they bind to fpkDataCacheTables. These Panel1 grids, like the other
        /// unshifted grids, are the ones that get the FunctionShiftValueChanged handler.
        /// </summary>
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK1;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK2;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK3;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK4;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK5;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK6;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK7;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK8;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK9;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK10;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK11;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK12;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK13;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK14;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK15;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK16;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK17;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK18;
        /// <summary>
        /// Shift grids of the first extender tab, placed in Panel2 of splitContainerExt1Root and
        /// filtered on FPK_ID '400' to '417' with Shifted set. CheckIfShiftIsActivated sets their
        /// ShiftedShift when some unshifted grid's reported id plus 100 equals the id they report.
        /// </summary>
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift1;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift2;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift3;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift4;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift5;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift6;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift7;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift8;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift9;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift10;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift11;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift12;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift13;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift14;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift15;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift16;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift17;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext1_FPK_Shift18;
        /// <summary>
        /// Unshifted grids of the second extender tab, filtered on FPK_ID '500' to '511' and placed
        /// in Panel1 of splitContainerExt2.
        /// </summary>
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK1;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK2;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK3;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK4;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK5;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK6;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK7;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK8;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK9;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK10;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK11;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK12;
        /// <summary>
        /// Shift grids of the second extender tab, filtered on FPK_ID '600' to '611' with Shifted
        /// set and placed in Panel2 of splitContainerExt2.
        /// </summary>
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift1;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift2;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift3;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift4;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift5;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift6;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift7;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift8;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift9;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift10;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift11;
        private FPKDataGridViewControl fpkDataGridViewControl_Ext2_FPK_Shift12;
        /// <summary>
        /// Toggles normal and shift view in all three containers at once. It is enabled only while
        /// CheckIfShiftIsActivated finds a shift key and bButtonEnableAllowed is set. Its text
        /// comes from the label_sh_fpks resource while the normal view shows and from the
        /// label_fpks resource while the shift view shows.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButtonShiftFPK;
        /// <summary>
        /// Hosts toolStripFPKButton inside the fixed Panel2 of splitContainerFPKRoot.
        /// </summary>
        private System.Windows.Forms.Panel panelFPKButton;

        //event Delegate name
        private SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler dordeRixEventDelegate;

        /// <summary>
        /// Auto-reset handle that the save completion handler sets only when throwEventUpdate is
        /// true. UpdateFPKS resets it before it starts a save, so a signal left over from an
        /// earlier save is dropped, and each finished save releases at most one waiting thread.
        /// </summary>
        public System.Threading.EventWaitHandle fpkSavedBackgroundworkerFinished;

        /// <summary>
        /// Tab control for the main, first-extender and second-extender pages. BasisPanel_DrawItem
        /// owner-draws it. The extender pages are removed at construction when the phone lacks
        /// support, so page indexes are not fixed and code must not assume index 1 or 2 names a
        /// particular extender.
        /// </summary>
        private System.Windows.Forms.TabControl BasisPanel;
        private System.Windows.Forms.TabPage FPKs;
        private System.Windows.Forms.TabPage tabExt1;
        private System.Windows.Forms.TabPage tabExt2;
        /// <summary>
        /// Main page container: Panel1 holds the nine unshifted grids filtered on FPK_ID '100' to
        /// '108', and Panel2 holds the nine shift grids filtered on '200' to '208'. Panel2 starts
        /// collapsed, so the unshifted keys show first.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainerFPK;
        /// <summary>
        /// Clickable label that flips between normal and shift view and swaps its own text between
        /// the label_fpks and label_sh_fpks resource strings.
        /// </summary>
        private System.Windows.Forms.Label label_fpks;
        /// <summary>
        /// Clickable label that shows only the shift panels. It stays disabled until
        /// CheckIfShiftIsActivated finds a shift key.
        /// </summary>
        private System.Windows.Forms.Label label_sh_fpks;
        /// <summary>
        /// Clickable label that opens whichever panel is collapsed, so normal and shift grids show
        /// side by side. It stays disabled until a shift key exists.
        /// </summary>
        private System.Windows.Forms.Label label_split_window;
        /// <summary>
        /// Container disposed by ReleaseManagedResources. InitializeComponent never assigns it, so
        /// it can be null when Dispose runs, and the null check there covers that case.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shared DataSet that every grid reads through FPKDataSource. It is also handed to
        /// DataCacheFactoryFPKS.Init and filled by the fill worker's completion. Calling
        /// AcceptChanges on it marks the grid edits as committed after a load, save or restore that
        /// threw no error.
        /// </summary>
        private FPKDataCache fpkDataCacheTables;
        /// <summary>
        /// Loads the key data from the phone. It reports progress, supports cancellation, and is
        /// never started while either worker is busy.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker_FillFPKData;
        /// <summary>
        /// Writes the key data to the phone. The Save button, Ctrl-S, UpdateFPKS and
        /// UpdateFPKS_NoClick start it, each only when neither worker is busy.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker_SaveFPKData;
        private System.Windows.Forms.ToolStrip toolStripFPKButton;
        private System.Windows.Forms.ToolStripButton toolStripButtonSaveFPK;
        /// <summary>
        /// Root container: Panel1 holds the tab control, and Panel2 holds the button strip and the
        /// three labels. Panel2 is the fixed panel, so when the control is resized the extra space
        /// goes to the tabs.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainerFPKRoot;
        /// <summary>
        /// Unshifted grids of the main page, filtered on FPK_ID '100' to '108'.
        /// </summary>
        private FPKDataGridViewControl fpkDataGridViewControl_FPK1;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK2;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK3;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK4;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK5;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK6;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK7;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK8;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK9;
        /// <summary>
        /// Shift grids of the main page, filtered on FPK_ID '200' to '208' with Shifted set.
        /// </summary>
        private FPKDataGridViewControl fpkDataGridViewControl_FPK_Shift1;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK_Shift2;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK_Shift3;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK_Shift4;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK_Shift5;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK_Shift6;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK_Shift7;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK_Shift8;
        private FPKDataGridViewControl fpkDataGridViewControl_FPK_Shift9;
        /// <summary>
        /// Bordered outer panel that carries splitContainerFPKRoot. It is the only control added
        /// directly to this user control.
        /// </summary>
        private Panel panelBasisBackGrd;
        /// <summary>
        /// Extra panel between tabExt2 and splitContainerExt2. The other two pages host their split
        /// container directly.
        /// </summary>
        private Panel tabExt2_panel;
        /// <summary>
        /// First extender page container: Panel1 holds the 18 unshifted grids and Panel2 holds the
        /// 18 shift grids. Panel2 starts collapsed.
        /// </summary>
        private SplitContainer splitContainerExt1Root;

        private static bool temp_ComboBox_SelectedIndexChanged_Activated = false;

        /// <summary>
        /// Local variable for sDialogClture
        /// </summary>
        private string sDialogCulture;

        /// <summary>
        /// Local instance of the FPK action class
        /// </summary>
        private FreeProgKeyActionSL fpkActionSL;

        /// <summary>
        /// Parameterless callback type used to marshal UpdateFPKS onto the UI thread through
        /// Invoke.
        /// </summary>
        public delegate void delegateOfFpkUc();

        /// <summary>
        /// Callback type with one boxed argument, used to marshal EnableToolStripButtons to
        /// EnableDisableToolStripSaveFPKButton.
        /// </summary>
        public delegate void delegateOfTogglingToolStripButtons(object obj);

        /// <summary>
        /// Boolean for indicating a non local message box
        /// true wait for the FPK save event readyness
        /// </summary>
        private bool throwEventUpdate;

        /// <summary>
        /// toggel function for the FPK shiftbutton
        /// </summary>
        private bool fpksShifted;

        /// <summary>
        /// Set by EnableToolStripButtons. While it is false, SwitchToBusy(false) does not re-enable
        /// either button and CheckIfShiftIsActivated does not enable the shift button. The grids
        /// are still re-enabled, because their state follows only the busy flag.
        /// </summary>
        private bool bButtonEnableAllowed;

        /// <summary>
        /// Exposes throwEventUpdate. Set it before a save starts, because the save DoWork reads it
        /// to decide whether to raise UPDATE_STARTED. The save completion reads it again to decide
        /// whether to signal fpkSavedBackgroundworkerFinished and, together with
        /// useUpdateEventExit, which completion events to raise.
        /// </summary>
        public virtual bool throwUpdateEvent
        {
            get
            {
                return throwEventUpdate;
            }
            set
            {
                throwEventUpdate = value;
            }
        } // throwUpdateEvent

        /// <summary>
        /// Event raised to inform the application about FPK data actions
        /// </summary>
        public event SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixEvent
        {
            // MethodImplOptions.Synchronized takes a lock on the instance around add and remove.
            // Without it, two threads subscribing at once could each read the old delegate,
            // combine it with theirs, and one handler would be lost in the write.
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

        /// <summary>
        /// Raises the DordeRixEvent
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="eventArg">The event arguments</param>
        protected void raise_DordeRixEvent(object sender, ref DordeRixManagerEventArg eventArg)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot turn the call into a null invocation.
            // Handlers run on the thread that raises the event, which for the DoWork methods is
            // the worker thread. The ref argument lets a handler replace the argument object the
            // caller holds.
            SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = dordeRixEventDelegate;
            if (handler != null)
            {
                handler(sender, ref eventArg);
            }
        }

        /// <summary>
        /// Bundles a grid name, a row index, a column index and a cell value for one selection.
        /// </summary>
        private class SelIndexChangeData
        {
            public string sGridName; // Name of the grid
            public int iRowIndex;    // Index of the selected row
            public int iColumnIndex; // Index of the selected column/cell
            public string sValue;    // Value of the selected row
        } // SelIndexChangeData

        /// <summary>
        /// Constructor of the FPKSUserControl with initialize the main Gui components and 
        /// the extra implementation 
        /// </summary>
        public FPKSUserControl()
        {
            // Stays false until every initialization step has returned. Any exception leaves it
            // false, so the finally block disposes the partly built control and the exception
            // still propagates to the caller of the constructor.
            bool bInitSuccess = false; // Flag for initialization indicator

            try
            {
                // Culture is set before InitializeComponent, because ApplyResources there loads
                // localized texts and layout for the thread's current UI culture.
                InitializeCulture();

                // Constructor from the Visual developer
                InitializeComponent();

                // user defined extensions done here 
                InitializeExtraComponent();

                // waiting handler in case of the next notification event is ready
                fpkSavedBackgroundworkerFinished = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);

                // Init done
                bInitSuccess = true;
            }
            finally
            {
                if (bInitSuccess == false)
                {
                    // Calls the base implementation directly and skips this class's override. The
                    // override would call ReleaseUnmanagedResources, which reads the worker
                    // fields, and those are still null when InitializeCulture or
                    // InitializeComponent threw before creating them.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Override method to free the resources on dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // With disposing true, the workers get cancellation requests and the component
            // container is disposed; with false, only the cancellation requests are made. On both
            // paths the base Dispose runs in a finally block, so it still runs if releasing
            // throws.
            if (disposing)
            {
                try
                {
                    ReleaseManagedResources();
                }
                finally
                {
                    // Call base class implementation.
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    // Finalizer path: only the worker cancellation runs before the base class
                    // releases its handle.
                    ReleaseUnmanagedResources();
                }
                finally
                {
                    // Call base class implementation.
                    base.Dispose(false);
                }
            }
        }

        /// <summary>
        /// Release managed resources.
        /// </summary>
        private void ReleaseManagedResources()
        {
            // Cancellation is requested before the container is disposed. CancelAsync only sets
            // CancellationPending, so a worker stops early only if the code in its DoWork checks
            // that flag.
            ReleaseUnmanagedResources();
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Cancels the running background workers.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            // Each worker gets a request only while it runs. CancelAsync throws when
            // WorkerSupportsCancellation is false, and InitializeComponent sets that to true for
            // both workers.
            if (backgroundWorker_FillFPKData.IsBusy)
            {
                backgroundWorker_FillFPKData.CancelAsync();
            }
            if (backgroundWorker_SaveFPKData.IsBusy)
            {
                backgroundWorker_SaveFPKData.CancelAsync();
            }
        }

        /// <summary>
        /// Implementation from the Visual developer
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FPKSUserControl));
            this.splitContainerFPK = new System.Windows.Forms.SplitContainer();
            this.fpkDataGridViewControl_FPK9 = new FPKDataGridViewControl();
            this.fpkDataCacheTables = new global::PhoneCommunicationManager.FPKDataCache();
            this.fpkDataGridViewControl_FPK8 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK7 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK6 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK5 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK4 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK3 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK2 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK1 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK_Shift9 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK_Shift8 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK_Shift7 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK_Shift6 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK_Shift5 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK_Shift4 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK_Shift3 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK_Shift2 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_FPK_Shift1 = new FPKDataGridViewControl();
            this.splitContainerExt2 = new System.Windows.Forms.SplitContainer();
            this.fpkDataGridViewControl_Ext2_FPK1 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK2 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK3 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK4 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK5 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK6 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK7 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK8 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK9 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK10 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK11 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK12 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift1 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift2 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift3 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift4 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift5 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift6 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift7 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift8 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift9 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift10 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift11 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext2_FPK_Shift12 = new FPKDataGridViewControl();
            this.splitContainerExt1Root = new System.Windows.Forms.SplitContainer();
            this.fpkDataGridViewControl_Ext1_FPK1 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK2 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK3 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK4 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK5 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK6 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK7 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK8 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK9 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK10 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK11 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK12 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK13 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK14 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK15 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK16 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK17 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK18 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift1 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift2 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift3 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift4 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift5 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift6 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift7 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift8 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift9 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift10 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift11 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift12 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift13 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift14 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift15 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift16 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift17 = new FPKDataGridViewControl();
            this.fpkDataGridViewControl_Ext1_FPK_Shift18 = new FPKDataGridViewControl();
            this.splitContainerFPKRoot = new System.Windows.Forms.SplitContainer();
            this.BasisPanel = new System.Windows.Forms.TabControl();
            this.FPKs = new System.Windows.Forms.TabPage();
            this.tabExt1 = new System.Windows.Forms.TabPage();
            this.tabExt2 = new System.Windows.Forms.TabPage();
            this.tabExt2_panel = new System.Windows.Forms.Panel();
            this.panelFPKButton = new System.Windows.Forms.Panel();
            this.toolStripFPKButton = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonSaveFPK = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonShiftFPK = new System.Windows.Forms.ToolStripButton();
            this.label_fpks = new System.Windows.Forms.Label();
            this.label_sh_fpks = new System.Windows.Forms.Label();
            this.label_split_window = new System.Windows.Forms.Label();
            this.backgroundWorker_FillFPKData = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_SaveFPKData = new System.ComponentModel.BackgroundWorker();
            this.panelBasisBackGrd = new System.Windows.Forms.Panel();
            this.splitContainerFPK.Panel1.SuspendLayout();
            this.splitContainerFPK.Panel2.SuspendLayout();
            this.splitContainerFPK.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fpkDataCacheTables)).BeginInit();
            this.splitContainerExt2.Panel1.SuspendLayout();
            this.splitContainerExt2.Panel2.SuspendLayout();
            this.splitContainerExt2.SuspendLayout();
            this.splitContainerExt1Root.Panel1.SuspendLayout();
            this.splitContainerExt1Root.Panel2.SuspendLayout();
            this.splitContainerExt1Root.SuspendLayout();
            this.splitContainerFPKRoot.Panel1.SuspendLayout();
            this.splitContainerFPKRoot.Panel2.SuspendLayout();
            this.splitContainerFPKRoot.SuspendLayout();
            this.BasisPanel.SuspendLayout();
            this.FPKs.SuspendLayout();
            this.tabExt1.SuspendLayout();
            this.tabExt2.SuspendLayout();
            this.tabExt2_panel.SuspendLayout();
            this.panelFPKButton.SuspendLayout();
            this.toolStripFPKButton.SuspendLayout();
            this.panelBasisBackGrd.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerFPK
            // 
            resources.ApplyResources(this.splitContainerFPK, "splitContainerFPK");
            this.splitContainerFPK.Name = "splitContainerFPK";
            // 
            // splitContainerFPK.Panel1
            // 
            resources.ApplyResources(this.splitContainerFPK.Panel1, "splitContainerFPK.Panel1");
            this.splitContainerFPK.Panel1.Controls.Add(this.fpkDataGridViewControl_FPK9);
            this.splitContainerFPK.Panel1.Controls.Add(this.fpkDataGridViewControl_FPK8);
            this.splitContainerFPK.Panel1.Controls.Add(this.fpkDataGridViewControl_FPK7);
            this.splitContainerFPK.Panel1.Controls.Add(this.fpkDataGridViewControl_FPK6);
            this.splitContainerFPK.Panel1.Controls.Add(this.fpkDataGridViewControl_FPK5);
            this.splitContainerFPK.Panel1.Controls.Add(this.fpkDataGridViewControl_FPK4);
            this.splitContainerFPK.Panel1.Controls.Add(this.fpkDataGridViewControl_FPK3);
            this.splitContainerFPK.Panel1.Controls.Add(this.fpkDataGridViewControl_FPK2);
            this.splitContainerFPK.Panel1.Controls.Add(this.fpkDataGridViewControl_FPK1);
            // 
            // splitContainerFPK.Panel2
            // 
            resources.ApplyResources(this.splitContainerFPK.Panel2, "splitContainerFPK.Panel2");
            this.splitContainerFPK.Panel2.Controls.Add(this.fpkDataGridViewControl_FPK_Shift9);
            this.splitContainerFPK.Panel2.Controls.Add(this.fpkDataGridViewControl_FPK_Shift8);
            this.splitContainerFPK.Panel2.Controls.Add(this.fpkDataGridViewControl_FPK_Shift7);
            this.splitContainerFPK.Panel2.Controls.Add(this.fpkDataGridViewControl_FPK_Shift6);
            this.splitContainerFPK.Panel2.Controls.Add(this.fpkDataGridViewControl_FPK_Shift5);
            this.splitContainerFPK.Panel2.Controls.Add(this.fpkDataGridViewControl_FPK_Shift4);
            this.splitContainerFPK.Panel2.Controls.Add(this.fpkDataGridViewControl_FPK_Shift3);
            this.splitContainerFPK.Panel2.Controls.Add(this.fpkDataGridViewControl_FPK_Shift2);
            this.splitContainerFPK.Panel2.Controls.Add(this.fpkDataGridViewControl_FPK_Shift1);
            // 
            // fpkDataGridViewControl_FPK9
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK9, "fpkDataGridViewControl_FPK9");
            this.fpkDataGridViewControl_FPK9.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK9.Filter = "FPK_ID = \'108\'";
            this.fpkDataGridViewControl_FPK9.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK9.Name = "fpkDataGridViewControl_FPK9";
            this.fpkDataGridViewControl_FPK9.Shifted = false;
            this.fpkDataGridViewControl_FPK9.ShiftedShift = false;
            // 
            // fpkDataCacheTables
            // 
            this.fpkDataCacheTables.DataSetName = "FPKDataCache";
            this.fpkDataCacheTables.Locale = new System.Globalization.CultureInfo("");
            this.fpkDataCacheTables.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // fpkDataGridViewControl_FPK8
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK8, "fpkDataGridViewControl_FPK8");
            this.fpkDataGridViewControl_FPK8.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK8.Filter = "FPK_ID = \'107\'";
            this.fpkDataGridViewControl_FPK8.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK8.Name = "fpkDataGridViewControl_FPK8";
            this.fpkDataGridViewControl_FPK8.Shifted = false;
            this.fpkDataGridViewControl_FPK8.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK7
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK7, "fpkDataGridViewControl_FPK7");
            this.fpkDataGridViewControl_FPK7.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK7.Filter = "FPK_ID = \'106\'";
            this.fpkDataGridViewControl_FPK7.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK7.Name = "fpkDataGridViewControl_FPK7";
            this.fpkDataGridViewControl_FPK7.Shifted = false;
            this.fpkDataGridViewControl_FPK7.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK6
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK6, "fpkDataGridViewControl_FPK6");
            this.fpkDataGridViewControl_FPK6.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK6.Filter = "FPK_ID = \'105\'";
            this.fpkDataGridViewControl_FPK6.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK6.Name = "fpkDataGridViewControl_FPK6";
            this.fpkDataGridViewControl_FPK6.Shifted = false;
            this.fpkDataGridViewControl_FPK6.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK5
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK5, "fpkDataGridViewControl_FPK5");
            this.fpkDataGridViewControl_FPK5.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK5.Filter = "FPK_ID = \'104\'";
            this.fpkDataGridViewControl_FPK5.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK5.Name = "fpkDataGridViewControl_FPK5";
            this.fpkDataGridViewControl_FPK5.Shifted = false;
            this.fpkDataGridViewControl_FPK5.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK4
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK4, "fpkDataGridViewControl_FPK4");
            this.fpkDataGridViewControl_FPK4.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK4.Filter = "FPK_ID = \'103\'";
            this.fpkDataGridViewControl_FPK4.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK4.Name = "fpkDataGridViewControl_FPK4";
            this.fpkDataGridViewControl_FPK4.Shifted = false;
            this.fpkDataGridViewControl_FPK4.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK3
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK3, "fpkDataGridViewControl_FPK3");
            this.fpkDataGridViewControl_FPK3.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK3.Filter = "FPK_ID = \'102\'";
            this.fpkDataGridViewControl_FPK3.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK3.Name = "fpkDataGridViewControl_FPK3";
            this.fpkDataGridViewControl_FPK3.Shifted = false;
            this.fpkDataGridViewControl_FPK3.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK2
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK2, "fpkDataGridViewControl_FPK2");
            this.fpkDataGridViewControl_FPK2.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK2.Filter = "FPK_ID = \'101\'";
            this.fpkDataGridViewControl_FPK2.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK2.Name = "fpkDataGridViewControl_FPK2";
            this.fpkDataGridViewControl_FPK2.Shifted = false;
            this.fpkDataGridViewControl_FPK2.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK1
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK1, "fpkDataGridViewControl_FPK1");
            this.fpkDataGridViewControl_FPK1.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK1.Filter = "FPK_ID = \'100\'";
            this.fpkDataGridViewControl_FPK1.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK1.Name = "fpkDataGridViewControl_FPK1";
            this.fpkDataGridViewControl_FPK1.Shifted = false;
            this.fpkDataGridViewControl_FPK1.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK_Shift9
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK_Shift9, "fpkDataGridViewControl_FPK_Shift9");
            this.fpkDataGridViewControl_FPK_Shift9.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK_Shift9.Filter = "FPK_ID = \'208\'";
            this.fpkDataGridViewControl_FPK_Shift9.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK_Shift9.Name = "fpkDataGridViewControl_FPK_Shift9";
            this.fpkDataGridViewControl_FPK_Shift9.Shifted = true;
            this.fpkDataGridViewControl_FPK_Shift9.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK_Shift8
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK_Shift8, "fpkDataGridViewControl_FPK_Shift8");
            this.fpkDataGridViewControl_FPK_Shift8.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK_Shift8.Filter = "FPK_ID = \'207\'";
            this.fpkDataGridViewControl_FPK_Shift8.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK_Shift8.Name = "fpkDataGridViewControl_FPK_Shift8";
            this.fpkDataGridViewControl_FPK_Shift8.Shifted = true;
            this.fpkDataGridViewControl_FPK_Shift8.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK_Shift7
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK_Shift7, "fpkDataGridViewControl_FPK_Shift7");
            this.fpkDataGridViewControl_FPK_Shift7.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK_Shift7.Filter = "FPK_ID = \'206\'";
            this.fpkDataGridViewControl_FPK_Shift7.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK_Shift7.Name = "fpkDataGridViewControl_FPK_Shift7";
            this.fpkDataGridViewControl_FPK_Shift7.Shifted = true;
            this.fpkDataGridViewControl_FPK_Shift7.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK_Shift6
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK_Shift6, "fpkDataGridViewControl_FPK_Shift6");
            this.fpkDataGridViewControl_FPK_Shift6.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK_Shift6.Filter = "FPK_ID = \'205\'";
            this.fpkDataGridViewControl_FPK_Shift6.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK_Shift6.Name = "fpkDataGridViewControl_FPK_Shift6";
            this.fpkDataGridViewControl_FPK_Shift6.Shifted = true;
            this.fpkDataGridViewControl_FPK_Shift6.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK_Shift5
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK_Shift5, "fpkDataGridViewControl_FPK_Shift5");
            this.fpkDataGridViewControl_FPK_Shift5.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK_Shift5.Filter = "FPK_ID = \'204\'";
            this.fpkDataGridViewControl_FPK_Shift5.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK_Shift5.Name = "fpkDataGridViewControl_FPK_Shift5";
            this.fpkDataGridViewControl_FPK_Shift5.Shifted = true;
            this.fpkDataGridViewControl_FPK_Shift5.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK_Shift4
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK_Shift4, "fpkDataGridViewControl_FPK_Shift4");
            this.fpkDataGridViewControl_FPK_Shift4.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK_Shift4.Filter = "FPK_ID = \'203\'";
            this.fpkDataGridViewControl_FPK_Shift4.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK_Shift4.Name = "fpkDataGridViewControl_FPK_Shift4";
            this.fpkDataGridViewControl_FPK_Shift4.Shifted = true;
            this.fpkDataGridViewControl_FPK_Shift4.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK_Shift3
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK_Shift3, "fpkDataGridViewControl_FPK_Shift3");
            this.fpkDataGridViewControl_FPK_Shift3.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK_Shift3.Filter = "FPK_ID = \'202\'";
            this.fpkDataGridViewControl_FPK_Shift3.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK_Shift3.Name = "fpkDataGridViewControl_FPK_Shift3";
            this.fpkDataGridViewControl_FPK_Shift3.Shifted = true;
            this.fpkDataGridViewControl_FPK_Shift3.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK_Shift2
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK_Shift2, "fpkDataGridViewControl_FPK_Shift2");
            this.fpkDataGridViewControl_FPK_Shift2.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK_Shift2.Filter = "FPK_ID = \'201\'";
            this.fpkDataGridViewControl_FPK_Shift2.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK_Shift2.Name = "fpkDataGridViewControl_FPK_Shift2";
            this.fpkDataGridViewControl_FPK_Shift2.Shifted = true;
            this.fpkDataGridViewControl_FPK_Shift2.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_FPK_Shift1
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_FPK_Shift1, "fpkDataGridViewControl_FPK_Shift1");
            this.fpkDataGridViewControl_FPK_Shift1.EnableWithStyle = false;
            this.fpkDataGridViewControl_FPK_Shift1.Filter = "FPK_ID = \'200\'";
            this.fpkDataGridViewControl_FPK_Shift1.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_FPK_Shift1.Name = "fpkDataGridViewControl_FPK_Shift1";
            this.fpkDataGridViewControl_FPK_Shift1.Shifted = true;
            this.fpkDataGridViewControl_FPK_Shift1.ShiftedShift = false;
            // 
            // splitContainerExt2
            // 
            resources.ApplyResources(this.splitContainerExt2, "splitContainerExt2");
            this.splitContainerExt2.Name = "splitContainerExt2";
            // 
            // splitContainerExt2.Panel1
            // 
            resources.ApplyResources(this.splitContainerExt2.Panel1, "splitContainerExt2.Panel1");
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK1);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK2);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK3);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK4);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK5);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK6);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK7);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK8);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK9);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK10);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK11);
            this.splitContainerExt2.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK12);
            // 
            // splitContainerExt2.Panel2
            // 
            resources.ApplyResources(this.splitContainerExt2.Panel2, "splitContainerExt2.Panel2");
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift1);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift2);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift3);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift4);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift5);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift6);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift7);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift8);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift9);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift10);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift11);
            this.splitContainerExt2.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext2_FPK_Shift12);
            // 
            // fpkDataGridViewControl_Ext2_FPK1
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK1, "fpkDataGridViewControl_Ext2_FPK1");
            this.fpkDataGridViewControl_Ext2_FPK1.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK1.Filter = "FPK_ID = \'500\'";
            this.fpkDataGridViewControl_Ext2_FPK1.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK1.Name = "fpkDataGridViewControl_Ext2_FPK1";
            this.fpkDataGridViewControl_Ext2_FPK1.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK1.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK2
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK2, "fpkDataGridViewControl_Ext2_FPK2");
            this.fpkDataGridViewControl_Ext2_FPK2.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK2.Filter = "FPK_ID = \'501\'";
            this.fpkDataGridViewControl_Ext2_FPK2.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK2.Name = "fpkDataGridViewControl_Ext2_FPK2";
            this.fpkDataGridViewControl_Ext2_FPK2.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK2.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK3
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK3, "fpkDataGridViewControl_Ext2_FPK3");
            this.fpkDataGridViewControl_Ext2_FPK3.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK3.Filter = "FPK_ID = \'502\'";
            this.fpkDataGridViewControl_Ext2_FPK3.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK3.Name = "fpkDataGridViewControl_Ext2_FPK3";
            this.fpkDataGridViewControl_Ext2_FPK3.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK3.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK4
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK4, "fpkDataGridViewControl_Ext2_FPK4");
            this.fpkDataGridViewControl_Ext2_FPK4.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK4.Filter = "FPK_ID = \'503\'";
            this.fpkDataGridViewControl_Ext2_FPK4.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK4.Name = "fpkDataGridViewControl_Ext2_FPK4";
            this.fpkDataGridViewControl_Ext2_FPK4.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK4.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK5
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK5, "fpkDataGridViewControl_Ext2_FPK5");
            this.fpkDataGridViewControl_Ext2_FPK5.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK5.Filter = "FPK_ID = \'504\'";
            this.fpkDataGridViewControl_Ext2_FPK5.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK5.Name = "fpkDataGridViewControl_Ext2_FPK5";
            this.fpkDataGridViewControl_Ext2_FPK5.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK5.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK6
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK6, "fpkDataGridViewControl_Ext2_FPK6");
            this.fpkDataGridViewControl_Ext2_FPK6.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK6.Filter = "FPK_ID = \'505\'";
            this.fpkDataGridViewControl_Ext2_FPK6.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK6.Name = "fpkDataGridViewControl_Ext2_FPK6";
            this.fpkDataGridViewControl_Ext2_FPK6.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK6.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK7
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK7, "fpkDataGridViewControl_Ext2_FPK7");
            this.fpkDataGridViewControl_Ext2_FPK7.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK7.Filter = "FPK_ID = \'506\'";
            this.fpkDataGridViewControl_Ext2_FPK7.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK7.Name = "fpkDataGridViewControl_Ext2_FPK7";
            this.fpkDataGridViewControl_Ext2_FPK7.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK7.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK8
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK8, "fpkDataGridViewControl_Ext2_FPK8");
            this.fpkDataGridViewControl_Ext2_FPK8.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK8.Filter = "FPK_ID = \'507\'";
            this.fpkDataGridViewControl_Ext2_FPK8.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK8.Name = "fpkDataGridViewControl_Ext2_FPK8";
            this.fpkDataGridViewControl_Ext2_FPK8.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK8.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK9
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK9, "fpkDataGridViewControl_Ext2_FPK9");
            this.fpkDataGridViewControl_Ext2_FPK9.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK9.Filter = "FPK_ID = \'508\'";
            this.fpkDataGridViewControl_Ext2_FPK9.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK9.Name = "fpkDataGridViewControl_Ext2_FPK9";
            this.fpkDataGridViewControl_Ext2_FPK9.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK9.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK10
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK10, "fpkDataGridViewControl_Ext2_FPK10");
            this.fpkDataGridViewControl_Ext2_FPK10.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK10.Filter = "FPK_ID = \'509\'";
            this.fpkDataGridViewControl_Ext2_FPK10.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK10.Name = "fpkDataGridViewControl_Ext2_FPK10";
            this.fpkDataGridViewControl_Ext2_FPK10.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK10.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK11
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK11, "fpkDataGridViewControl_Ext2_FPK11");
            this.fpkDataGridViewControl_Ext2_FPK11.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK11.Filter = "FPK_ID = \'510\'";
            this.fpkDataGridViewControl_Ext2_FPK11.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK11.Name = "fpkDataGridViewControl_Ext2_FPK11";
            this.fpkDataGridViewControl_Ext2_FPK11.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK11.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK12
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK12, "fpkDataGridViewControl_Ext2_FPK12");
            this.fpkDataGridViewControl_Ext2_FPK12.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK12.Filter = "FPK_ID = \'511\'";
            this.fpkDataGridViewControl_Ext2_FPK12.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK12.Name = "fpkDataGridViewControl_Ext2_FPK12";
            this.fpkDataGridViewControl_Ext2_FPK12.Shifted = false;
            this.fpkDataGridViewControl_Ext2_FPK12.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift1
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift1, "fpkDataGridViewControl_Ext2_FPK_Shift1");
            this.fpkDataGridViewControl_Ext2_FPK_Shift1.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift1.Filter = "FPK_ID = \'600\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift1.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift1.Name = "fpkDataGridViewControl_Ext2_FPK_Shift1";
            this.fpkDataGridViewControl_Ext2_FPK_Shift1.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift1.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift2
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift2, "fpkDataGridViewControl_Ext2_FPK_Shift2");
            this.fpkDataGridViewControl_Ext2_FPK_Shift2.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift2.Filter = "FPK_ID = \'601\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift2.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift2.Name = "fpkDataGridViewControl_Ext2_FPK_Shift2";
            this.fpkDataGridViewControl_Ext2_FPK_Shift2.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift2.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift3
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift3, "fpkDataGridViewControl_Ext2_FPK_Shift3");
            this.fpkDataGridViewControl_Ext2_FPK_Shift3.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift3.Filter = "FPK_ID = \'602\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift3.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift3.Name = "fpkDataGridViewControl_Ext2_FPK_Shift3";
            this.fpkDataGridViewControl_Ext2_FPK_Shift3.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift3.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift4
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift4, "fpkDataGridViewControl_Ext2_FPK_Shift4");
            this.fpkDataGridViewControl_Ext2_FPK_Shift4.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift4.Filter = "FPK_ID = \'603\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift4.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift4.Name = "fpkDataGridViewControl_Ext2_FPK_Shift4";
            this.fpkDataGridViewControl_Ext2_FPK_Shift4.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift4.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift5
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift5, "fpkDataGridViewControl_Ext2_FPK_Shift5");
            this.fpkDataGridViewControl_Ext2_FPK_Shift5.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift5.Filter = "FPK_ID = \'604\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift5.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift5.Name = "fpkDataGridViewControl_Ext2_FPK_Shift5";
            this.fpkDataGridViewControl_Ext2_FPK_Shift5.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift5.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift6
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift6, "fpkDataGridViewControl_Ext2_FPK_Shift6");
            this.fpkDataGridViewControl_Ext2_FPK_Shift6.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift6.Filter = "FPK_ID = \'605\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift6.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift6.Name = "fpkDataGridViewControl_Ext2_FPK_Shift6";
            this.fpkDataGridViewControl_Ext2_FPK_Shift6.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift6.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift7
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift7, "fpkDataGridViewControl_Ext2_FPK_Shift7");
            this.fpkDataGridViewControl_Ext2_FPK_Shift7.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift7.Filter = "FPK_ID = \'606\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift7.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift7.Name = "fpkDataGridViewControl_Ext2_FPK_Shift7";
            this.fpkDataGridViewControl_Ext2_FPK_Shift7.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift7.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift8
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift8, "fpkDataGridViewControl_Ext2_FPK_Shift8");
            this.fpkDataGridViewControl_Ext2_FPK_Shift8.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift8.Filter = "FPK_ID = \'607\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift8.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift8.Name = "fpkDataGridViewControl_Ext2_FPK_Shift8";
            this.fpkDataGridViewControl_Ext2_FPK_Shift8.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift8.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift9
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift9, "fpkDataGridViewControl_Ext2_FPK_Shift9");
            this.fpkDataGridViewControl_Ext2_FPK_Shift9.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift9.Filter = "FPK_ID = \'608\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift9.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift9.Name = "fpkDataGridViewControl_Ext2_FPK_Shift9";
            this.fpkDataGridViewControl_Ext2_FPK_Shift9.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift9.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift10
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift10, "fpkDataGridViewControl_Ext2_FPK_Shift10");
            this.fpkDataGridViewControl_Ext2_FPK_Shift10.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift10.Filter = "FPK_ID = \'609\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift10.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift10.Name = "fpkDataGridViewControl_Ext2_FPK_Shift10";
            this.fpkDataGridViewControl_Ext2_FPK_Shift10.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift10.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift11
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift11, "fpkDataGridViewControl_Ext2_FPK_Shift11");
            this.fpkDataGridViewControl_Ext2_FPK_Shift11.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift11.Filter = "FPK_ID = \'610\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift11.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift11.Name = "fpkDataGridViewControl_Ext2_FPK_Shift11";
            this.fpkDataGridViewControl_Ext2_FPK_Shift11.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift11.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext2_FPK_Shift12
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext2_FPK_Shift12, "fpkDataGridViewControl_Ext2_FPK_Shift12");
            this.fpkDataGridViewControl_Ext2_FPK_Shift12.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext2_FPK_Shift12.Filter = "FPK_ID = \'611\'";
            this.fpkDataGridViewControl_Ext2_FPK_Shift12.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext2_FPK_Shift12.Name = "fpkDataGridViewControl_Ext2_FPK_Shift12";
            this.fpkDataGridViewControl_Ext2_FPK_Shift12.Shifted = true;
            this.fpkDataGridViewControl_Ext2_FPK_Shift12.ShiftedShift = false;
            // 
            // splitContainerExt1Root
            // 
            resources.ApplyResources(this.splitContainerExt1Root, "splitContainerExt1Root");
            this.splitContainerExt1Root.Name = "splitContainerExt1Root";
            // 
            // splitContainerExt1Root.Panel1
            // 
            resources.ApplyResources(this.splitContainerExt1Root.Panel1, "splitContainerExt1Root.Panel1");
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK1);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK2);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK3);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK4);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK5);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK6);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK7);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK8);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK9);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK10);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK11);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK12);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK13);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK14);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK15);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK16);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK17);
            this.splitContainerExt1Root.Panel1.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK18);
            // 
            // splitContainerExt1Root.Panel2
            // 
            resources.ApplyResources(this.splitContainerExt1Root.Panel2, "splitContainerExt1Root.Panel2");
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift1);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift2);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift3);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift4);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift5);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift6);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift7);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift8);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift9);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift10);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift11);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift12);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift13);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift14);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift15);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift16);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift17);
            this.splitContainerExt1Root.Panel2.Controls.Add(this.fpkDataGridViewControl_Ext1_FPK_Shift18);
            // 
            // fpkDataGridViewControl_Ext1_FPK1
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK1, "fpkDataGridViewControl_Ext1_FPK1");
            this.fpkDataGridViewControl_Ext1_FPK1.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK1.Filter = "FPK_ID = \'300\'";
            this.fpkDataGridViewControl_Ext1_FPK1.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK1.Name = "fpkDataGridViewControl_Ext1_FPK1";
            this.fpkDataGridViewControl_Ext1_FPK1.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK1.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK2
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK2, "fpkDataGridViewControl_Ext1_FPK2");
            this.fpkDataGridViewControl_Ext1_FPK2.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK2.Filter = "FPK_ID = \'301\'";
            this.fpkDataGridViewControl_Ext1_FPK2.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK2.Name = "fpkDataGridViewControl_Ext1_FPK2";
            this.fpkDataGridViewControl_Ext1_FPK2.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK2.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK3
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK3, "fpkDataGridViewControl_Ext1_FPK3");
            this.fpkDataGridViewControl_Ext1_FPK3.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK3.Filter = "FPK_ID = \'302\'";
            this.fpkDataGridViewControl_Ext1_FPK3.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK3.Name = "fpkDataGridViewControl_Ext1_FPK3";
            this.fpkDataGridViewControl_Ext1_FPK3.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK3.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK4
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK4, "fpkDataGridViewControl_Ext1_FPK4");
            this.fpkDataGridViewControl_Ext1_FPK4.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK4.Filter = "FPK_ID = \'303\'";
            this.fpkDataGridViewControl_Ext1_FPK4.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK4.Name = "fpkDataGridViewControl_Ext1_FPK4";
            this.fpkDataGridViewControl_Ext1_FPK4.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK4.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK5
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK5, "fpkDataGridViewControl_Ext1_FPK5");
            this.fpkDataGridViewControl_Ext1_FPK5.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK5.Filter = "FPK_ID = \'304\'";
            this.fpkDataGridViewControl_Ext1_FPK5.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK5.Name = "fpkDataGridViewControl_Ext1_FPK5";
            this.fpkDataGridViewControl_Ext1_FPK5.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK5.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK6
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK6, "fpkDataGridViewControl_Ext1_FPK6");
            this.fpkDataGridViewControl_Ext1_FPK6.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK6.Filter = "FPK_ID = \'305\'";
            this.fpkDataGridViewControl_Ext1_FPK6.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK6.Name = "fpkDataGridViewControl_Ext1_FPK6";
            this.fpkDataGridViewControl_Ext1_FPK6.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK6.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK7
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK7, "fpkDataGridViewControl_Ext1_FPK7");
            this.fpkDataGridViewControl_Ext1_FPK7.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK7.Filter = "FPK_ID = \'306\'";
            this.fpkDataGridViewControl_Ext1_FPK7.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK7.Name = "fpkDataGridViewControl_Ext1_FPK7";
            this.fpkDataGridViewControl_Ext1_FPK7.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK7.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK8
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK8, "fpkDataGridViewControl_Ext1_FPK8");
            this.fpkDataGridViewControl_Ext1_FPK8.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK8.Filter = "FPK_ID = \'307\'";
            this.fpkDataGridViewControl_Ext1_FPK8.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK8.Name = "fpkDataGridViewControl_Ext1_FPK8";
            this.fpkDataGridViewControl_Ext1_FPK8.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK8.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK9
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK9, "fpkDataGridViewControl_Ext1_FPK9");
            this.fpkDataGridViewControl_Ext1_FPK9.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK9.Filter = "FPK_ID = \'308\'";
            this.fpkDataGridViewControl_Ext1_FPK9.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK9.Name = "fpkDataGridViewControl_Ext1_FPK9";
            this.fpkDataGridViewControl_Ext1_FPK9.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK9.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK10
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK10, "fpkDataGridViewControl_Ext1_FPK10");
            this.fpkDataGridViewControl_Ext1_FPK10.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK10.Filter = "FPK_ID = \'309\'";
            this.fpkDataGridViewControl_Ext1_FPK10.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK10.Name = "fpkDataGridViewControl_Ext1_FPK10";
            this.fpkDataGridViewControl_Ext1_FPK10.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK10.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK11
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK11, "fpkDataGridViewControl_Ext1_FPK11");
            this.fpkDataGridViewControl_Ext1_FPK11.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK11.Filter = "FPK_ID = \'310\'";
            this.fpkDataGridViewControl_Ext1_FPK11.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK11.Name = "fpkDataGridViewControl_Ext1_FPK11";
            this.fpkDataGridViewControl_Ext1_FPK11.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK11.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK12
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK12, "fpkDataGridViewControl_Ext1_FPK12");
            this.fpkDataGridViewControl_Ext1_FPK12.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK12.Filter = "FPK_ID = \'311\'";
            this.fpkDataGridViewControl_Ext1_FPK12.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK12.Name = "fpkDataGridViewControl_Ext1_FPK12";
            this.fpkDataGridViewControl_Ext1_FPK12.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK12.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK13
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK13, "fpkDataGridViewControl_Ext1_FPK13");
            this.fpkDataGridViewControl_Ext1_FPK13.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK13.Filter = "FPK_ID = \'312\'";
            this.fpkDataGridViewControl_Ext1_FPK13.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK13.Name = "fpkDataGridViewControl_Ext1_FPK13";
            this.fpkDataGridViewControl_Ext1_FPK13.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK13.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK14
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK14, "fpkDataGridViewControl_Ext1_FPK14");
            this.fpkDataGridViewControl_Ext1_FPK14.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK14.Filter = "FPK_ID = \'313\'";
            this.fpkDataGridViewControl_Ext1_FPK14.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK14.Name = "fpkDataGridViewControl_Ext1_FPK14";
            this.fpkDataGridViewControl_Ext1_FPK14.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK14.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK15
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK15, "fpkDataGridViewControl_Ext1_FPK15");
            this.fpkDataGridViewControl_Ext1_FPK15.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK15.Filter = "FPK_ID = \'314\'";
            this.fpkDataGridViewControl_Ext1_FPK15.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK15.Name = "fpkDataGridViewControl_Ext1_FPK15";
            this.fpkDataGridViewControl_Ext1_FPK15.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK15.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK16
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK16, "fpkDataGridViewControl_Ext1_FPK16");
            this.fpkDataGridViewControl_Ext1_FPK16.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK16.Filter = "FPK_ID = \'315\'";
            this.fpkDataGridViewControl_Ext1_FPK16.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK16.Name = "fpkDataGridViewControl_Ext1_FPK16";
            this.fpkDataGridViewControl_Ext1_FPK16.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK16.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK17
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK17, "fpkDataGridViewControl_Ext1_FPK17");
            this.fpkDataGridViewControl_Ext1_FPK17.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK17.Filter = "FPK_ID = \'316\'";
            this.fpkDataGridViewControl_Ext1_FPK17.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK17.Name = "fpkDataGridViewControl_Ext1_FPK17";
            this.fpkDataGridViewControl_Ext1_FPK17.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK17.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK18
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK18, "fpkDataGridViewControl_Ext1_FPK18");
            this.fpkDataGridViewControl_Ext1_FPK18.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK18.Filter = "FPK_ID = \'317\'";
            this.fpkDataGridViewControl_Ext1_FPK18.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK18.Name = "fpkDataGridViewControl_Ext1_FPK18";
            this.fpkDataGridViewControl_Ext1_FPK18.Shifted = false;
            this.fpkDataGridViewControl_Ext1_FPK18.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift1
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift1, "fpkDataGridViewControl_Ext1_FPK_Shift1");
            this.fpkDataGridViewControl_Ext1_FPK_Shift1.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift1.Filter = "FPK_ID = \'400\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift1.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift1.Name = "fpkDataGridViewControl_Ext1_FPK_Shift1";
            this.fpkDataGridViewControl_Ext1_FPK_Shift1.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift1.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift2
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift2, "fpkDataGridViewControl_Ext1_FPK_Shift2");
            this.fpkDataGridViewControl_Ext1_FPK_Shift2.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift2.Filter = "FPK_ID = \'401\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift2.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift2.Name = "fpkDataGridViewControl_Ext1_FPK_Shift2";
            this.fpkDataGridViewControl_Ext1_FPK_Shift2.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift2.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift3
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift3, "fpkDataGridViewControl_Ext1_FPK_Shift3");
            this.fpkDataGridViewControl_Ext1_FPK_Shift3.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift3.Filter = "FPK_ID = \'402\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift3.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift3.Name = "fpkDataGridViewControl_Ext1_FPK_Shift3";
            this.fpkDataGridViewControl_Ext1_FPK_Shift3.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift3.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift4
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift4, "fpkDataGridViewControl_Ext1_FPK_Shift4");
            this.fpkDataGridViewControl_Ext1_FPK_Shift4.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift4.Filter = "FPK_ID = \'403\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift4.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift4.Name = "fpkDataGridViewControl_Ext1_FPK_Shift4";
            this.fpkDataGridViewControl_Ext1_FPK_Shift4.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift4.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift5
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift5, "fpkDataGridViewControl_Ext1_FPK_Shift5");
            this.fpkDataGridViewControl_Ext1_FPK_Shift5.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift5.Filter = "FPK_ID = \'404\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift5.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift5.Name = "fpkDataGridViewControl_Ext1_FPK_Shift5";
            this.fpkDataGridViewControl_Ext1_FPK_Shift5.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift5.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift6
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift6, "fpkDataGridViewControl_Ext1_FPK_Shift6");
            this.fpkDataGridViewControl_Ext1_FPK_Shift6.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift6.Filter = "FPK_ID = \'405\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift6.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift6.Name = "fpkDataGridViewControl_Ext1_FPK_Shift6";
            this.fpkDataGridViewControl_Ext1_FPK_Shift6.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift6.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift7
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift7, "fpkDataGridViewControl_Ext1_FPK_Shift7");
            this.fpkDataGridViewControl_Ext1_FPK_Shift7.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift7.Filter = "FPK_ID = \'406\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift7.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift7.Name = "fpkDataGridViewControl_Ext1_FPK_Shift7";
            this.fpkDataGridViewControl_Ext1_FPK_Shift7.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift7.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift8
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift8, "fpkDataGridViewControl_Ext1_FPK_Shift8");
            this.fpkDataGridViewControl_Ext1_FPK_Shift8.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift8.Filter = "FPK_ID = \'407\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift8.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift8.Name = "fpkDataGridViewControl_Ext1_FPK_Shift8";
            this.fpkDataGridViewControl_Ext1_FPK_Shift8.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift8.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift9
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift9, "fpkDataGridViewControl_Ext1_FPK_Shift9");
            this.fpkDataGridViewControl_Ext1_FPK_Shift9.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift9.Filter = "FPK_ID = \'408\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift9.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift9.Name = "fpkDataGridViewControl_Ext1_FPK_Shift9";
            this.fpkDataGridViewControl_Ext1_FPK_Shift9.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift9.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift10
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift10, "fpkDataGridViewControl_Ext1_FPK_Shift10");
            this.fpkDataGridViewControl_Ext1_FPK_Shift10.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift10.Filter = "FPK_ID = \'409\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift10.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift10.Name = "fpkDataGridViewControl_Ext1_FPK_Shift10";
            this.fpkDataGridViewControl_Ext1_FPK_Shift10.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift10.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift11
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift11, "fpkDataGridViewControl_Ext1_FPK_Shift11");
            this.fpkDataGridViewControl_Ext1_FPK_Shift11.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift11.Filter = "FPK_ID = \'410\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift11.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift11.Name = "fpkDataGridViewControl_Ext1_FPK_Shift11";
            this.fpkDataGridViewControl_Ext1_FPK_Shift11.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift11.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift12
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift12, "fpkDataGridViewControl_Ext1_FPK_Shift12");
            this.fpkDataGridViewControl_Ext1_FPK_Shift12.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift12.Filter = "FPK_ID = \'411\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift12.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift12.Name = "fpkDataGridViewControl_Ext1_FPK_Shift12";
            this.fpkDataGridViewControl_Ext1_FPK_Shift12.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift12.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift13
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift13, "fpkDataGridViewControl_Ext1_FPK_Shift13");
            this.fpkDataGridViewControl_Ext1_FPK_Shift13.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift13.Filter = "FPK_ID = \'412\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift13.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift13.Name = "fpkDataGridViewControl_Ext1_FPK_Shift13";
            this.fpkDataGridViewControl_Ext1_FPK_Shift13.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift13.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift14
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift14, "fpkDataGridViewControl_Ext1_FPK_Shift14");
            this.fpkDataGridViewControl_Ext1_FPK_Shift14.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift14.Filter = "FPK_ID = \'413\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift14.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift14.Name = "fpkDataGridViewControl_Ext1_FPK_Shift14";
            this.fpkDataGridViewControl_Ext1_FPK_Shift14.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift14.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift15
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift15, "fpkDataGridViewControl_Ext1_FPK_Shift15");
            this.fpkDataGridViewControl_Ext1_FPK_Shift15.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift15.Filter = "FPK_ID = \'414\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift15.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift15.Name = "fpkDataGridViewControl_Ext1_FPK_Shift15";
            this.fpkDataGridViewControl_Ext1_FPK_Shift15.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift15.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift16
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift16, "fpkDataGridViewControl_Ext1_FPK_Shift16");
            this.fpkDataGridViewControl_Ext1_FPK_Shift16.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift16.Filter = "FPK_ID = \'415\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift16.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift16.Name = "fpkDataGridViewControl_Ext1_FPK_Shift16";
            this.fpkDataGridViewControl_Ext1_FPK_Shift16.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift16.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift17
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift17, "fpkDataGridViewControl_Ext1_FPK_Shift17");
            this.fpkDataGridViewControl_Ext1_FPK_Shift17.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift17.Filter = "FPK_ID = \'416\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift17.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift17.Name = "fpkDataGridViewControl_Ext1_FPK_Shift17";
            this.fpkDataGridViewControl_Ext1_FPK_Shift17.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift17.ShiftedShift = false;
            // 
            // fpkDataGridViewControl_Ext1_FPK_Shift18
            // 
            resources.ApplyResources(this.fpkDataGridViewControl_Ext1_FPK_Shift18, "fpkDataGridViewControl_Ext1_FPK_Shift18");
            this.fpkDataGridViewControl_Ext1_FPK_Shift18.EnableWithStyle = false;
            this.fpkDataGridViewControl_Ext1_FPK_Shift18.Filter = "FPK_ID = \'417\'";
            this.fpkDataGridViewControl_Ext1_FPK_Shift18.FPKDataSource = this.fpkDataCacheTables;
            this.fpkDataGridViewControl_Ext1_FPK_Shift18.Name = "fpkDataGridViewControl_Ext1_FPK_Shift18";
            this.fpkDataGridViewControl_Ext1_FPK_Shift18.Shifted = true;
            this.fpkDataGridViewControl_Ext1_FPK_Shift18.ShiftedShift = false;
            // 
            // splitContainerFPKRoot
            // 
            resources.ApplyResources(this.splitContainerFPKRoot, "splitContainerFPKRoot");
            this.splitContainerFPKRoot.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerFPKRoot.Name = "splitContainerFPKRoot";
            // 
            // splitContainerFPKRoot.Panel1
            // 
            this.splitContainerFPKRoot.Panel1.Controls.Add(this.BasisPanel);
            // 
            // splitContainerFPKRoot.Panel2
            // 
            this.splitContainerFPKRoot.Panel2.Controls.Add(this.panelFPKButton);
            this.splitContainerFPKRoot.Panel2.Controls.Add(this.label_fpks);
            this.splitContainerFPKRoot.Panel2.Controls.Add(this.label_sh_fpks);
            this.splitContainerFPKRoot.Panel2.Controls.Add(this.label_split_window);
            // 
            // BasisPanel
            // 
            this.BasisPanel.Controls.Add(this.FPKs);
            this.BasisPanel.Controls.Add(this.tabExt1);
            this.BasisPanel.Controls.Add(this.tabExt2);
            resources.ApplyResources(this.BasisPanel, "BasisPanel");
            this.BasisPanel.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.BasisPanel.Name = "BasisPanel";
            this.BasisPanel.SelectedIndex = 0;
            this.BasisPanel.DrawItem += this.BasisPanel_DrawItem;
            // 
            // FPKs
            // 
            this.FPKs.Controls.Add(this.splitContainerFPK);
            resources.ApplyResources(this.FPKs, "FPKs");
            this.FPKs.Name = "FPKs";
            this.FPKs.UseVisualStyleBackColor = true;
            // 
            // tabExt1
            // 
            this.tabExt1.Controls.Add(this.splitContainerExt1Root);
            resources.ApplyResources(this.tabExt1, "tabExt1");
            this.tabExt1.Name = "tabExt1";
            this.tabExt1.UseVisualStyleBackColor = true;
            // 
            // tabExt2
            // 
            this.tabExt2.Controls.Add(this.tabExt2_panel);
            resources.ApplyResources(this.tabExt2, "tabExt2");
            this.tabExt2.Name = "tabExt2";
            this.tabExt2.UseVisualStyleBackColor = true;
            // 
            // tabExt2_panel
            // 
            this.tabExt2_panel.Controls.Add(this.splitContainerExt2);
            resources.ApplyResources(this.tabExt2_panel, "tabExt2_panel");
            this.tabExt2_panel.Name = "tabExt2_panel";
            // 
            // panelFPKButton
            // 
            this.panelFPKButton.Controls.Add(this.toolStripFPKButton);
            resources.ApplyResources(this.panelFPKButton, "panelFPKButton");
            this.panelFPKButton.Name = "panelFPKButton";
            // 
            // toolStripFPKButton
            // 
            resources.ApplyResources(this.toolStripFPKButton, "toolStripFPKButton");
            this.toolStripFPKButton.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripFPKButton.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSaveFPK,
            this.toolStripButtonShiftFPK});
            this.toolStripFPKButton.Name = "toolStripFPKButton";
            // 
            // toolStripButtonSaveFPK
            // 
            resources.ApplyResources(this.toolStripButtonSaveFPK, "toolStripButtonSaveFPK");
            this.toolStripButtonSaveFPK.Name = "toolStripButtonSaveFPK";
            this.toolStripButtonSaveFPK.Click += this.toolStripButtonSaveFPK_Click;
            // 
            // toolStripButtonShiftFPK
            // 
            resources.ApplyResources(this.toolStripButtonShiftFPK, "toolStripButtonShiftFPK");
            this.toolStripButtonShiftFPK.Margin = new System.Windows.Forms.Padding(20, 1, 0, 2);
            this.toolStripButtonShiftFPK.Name = "toolStripButtonShiftFPK";
            this.toolStripButtonShiftFPK.Click += this.toolStripButtonShiftFPK_Click;
            // 
            // label_fpks
            // 
            resources.ApplyResources(this.label_fpks, "label_fpks");
            this.label_fpks.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_fpks.Name = "label_fpks";
            this.label_fpks.Click += this.label_fpks_Click;
            // 
            // label_sh_fpks
            // 
            resources.ApplyResources(this.label_sh_fpks, "label_sh_fpks");
            this.label_sh_fpks.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_sh_fpks.Name = "label_sh_fpks";
            this.label_sh_fpks.Click += this.label_sh_fpks_Click;
            // 
            // label_split_window
            // 
            resources.ApplyResources(this.label_split_window, "label_split_window");
            this.label_split_window.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_split_window.Name = "label_split_window";
            this.label_split_window.Click += this.label_split_window_Click;
            // 
            // backgroundWorker_FillFPKData
            // 
            this.backgroundWorker_FillFPKData.WorkerReportsProgress = true;
            this.backgroundWorker_FillFPKData.WorkerSupportsCancellation = true;
            this.backgroundWorker_FillFPKData.DoWork += this.backgroundWorker_FillFPKData_DoWork;
            this.backgroundWorker_FillFPKData.RunWorkerCompleted += this.backgroundWorker_FillFPKData_RunWorkerCompleted;
            this.backgroundWorker_FillFPKData.ProgressChanged += this.backgroundWorker_FillFPKData_ProgressChanged;
            // 
            // backgroundWorker_SaveFPKData
            // 
            this.backgroundWorker_SaveFPKData.WorkerReportsProgress = true;
            this.backgroundWorker_SaveFPKData.WorkerSupportsCancellation = true;
            this.backgroundWorker_SaveFPKData.DoWork += this.backgroundWorker_SaveFPKData_DoWork;
            this.backgroundWorker_SaveFPKData.RunWorkerCompleted += this.backgroundWorker_SaveFPKData_RunWorkerCompleted;
            this.backgroundWorker_SaveFPKData.ProgressChanged += this.backgroundWorker_SaveFPKData_ProgressChanged;
            // 
            // panelBasisBackGrd
            // 
            resources.ApplyResources(this.panelBasisBackGrd, "panelBasisBackGrd");
            this.panelBasisBackGrd.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelBasisBackGrd.Controls.Add(this.splitContainerFPKRoot);
            this.panelBasisBackGrd.Name = "panelBasisBackGrd";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelBasisBackGrd);
            this.Name = "FPKSUserControl";
            this.Load += this.FPKSUserControl_Load;
            this.KeyDown += this.FPKSUserControl_KeyDown;
            this.splitContainerFPK.Panel1.ResumeLayout(false);
            this.splitContainerFPK.Panel1.PerformLayout();
            this.splitContainerFPK.Panel2.ResumeLayout(false);
            this.splitContainerFPK.Panel2.PerformLayout();
            this.splitContainerFPK.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fpkDataCacheTables)).EndInit();
            this.splitContainerExt2.Panel1.ResumeLayout(false);
            this.splitContainerExt2.Panel1.PerformLayout();
            this.splitContainerExt2.Panel2.ResumeLayout(false);
            this.splitContainerExt2.Panel2.PerformLayout();
            this.splitContainerExt2.ResumeLayout(false);
            this.splitContainerExt1Root.Panel1.ResumeLayout(false);
            this.splitContainerExt1Root.Panel1.PerformLayout();
            this.splitContainerExt1Root.Panel2.ResumeLayout(false);
            this.splitContainerExt1Root.Panel2.PerformLayout();
            this.splitContainerExt1Root.ResumeLayout(false);
            this.splitContainerFPKRoot.Panel1.ResumeLayout(false);
            this.splitContainerFPKRoot.Panel2.ResumeLayout(false);
            this.splitContainerFPKRoot.Panel2.PerformLayout();
            this.splitContainerFPKRoot.ResumeLayout(false);
            this.BasisPanel.ResumeLayout(false);
            this.FPKs.ResumeLayout(false);
            this.tabExt1.ResumeLayout(false);
            this.tabExt2.ResumeLayout(false);
            this.tabExt2_panel.ResumeLayout(false);
            this.panelFPKButton.ResumeLayout(false);
            this.panelFPKButton.PerformLayout();
            this.toolStripFPKButton.ResumeLayout(false);
            this.toolStripFPKButton.PerformLayout();
            this.panelBasisBackGrd.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Additional implementation in the initialization for a change of the buttons.
        /// </summary>
        private void InitializeExtraComponent()
        {
            // Registers the shared cache with the factory before anything reads tables through
            // DataCacheFactoryFPKS.GetDataCacheFactory, as CheckChangesBeforeExit and the fill
            // completion do.
            DataCacheFactoryFPKS.Init(fpkDataCacheTables);

            // Performs the actual load and save. The workers call its Load and Save on their own
            // threads, and UpdateFPKSForRestore calls Save directly.
            fpkActionSL = new FreeProgKeyActionSL();

            // By default a save raises UPDATE_STARTED itself and does not signal
            // fpkSavedBackgroundworkerFinished. A caller changes both by setting throwUpdateEvent.
            throwEventUpdate = false;

            // dissbable the special behaviour
            useUpdateEventExit = false;

            // Buttons may be re-enabled after a busy phase until EnableToolStripButtons(false)
            // withdraws the permission.
            bButtonEnableAllowed = true;

            // Starts in normal view: only the unshifted panels show, and the shift and split
            // labels stay disabled until CheckIfShiftIsActivated finds a shift key.
            splitContainerFPK.Panel2Collapsed = true;
            splitContainerExt1Root.Panel2Collapsed = true;
            splitContainerExt2.Panel2Collapsed = true;
            label_fpks.Enabled = true;
            label_sh_fpks.Enabled = false;
            label_split_window.Enabled = false;

            // Set colors:
            Color formBackColor, shiftFPKBackColor, fpkTabBackColor, exp1BackColor, exp2BackColor;

            // All background colours use one value, the same one BasisPanel_DrawItem uses to fill
            // the selected tab header, so the selected header blends into its page.
            formBackColor = Color.FromArgb(229, 235, 235);
            this.BackColor = formBackColor;

            shiftFPKBackColor = Color.FromArgb(229, 235, 235);
            this.splitContainerFPKRoot.Panel2.BackColor = shiftFPKBackColor;

            shiftFPKBackColor = Color.FromArgb(229, 235, 235);
            this.toolStripFPKButton.BackColor = shiftFPKBackColor;

            fpkTabBackColor = Color.FromArgb(229, 235, 235);
            FPKs.BackColor = fpkTabBackColor;

            exp1BackColor = Color.FromArgb(229, 235, 235);
            tabExt1.BackColor = exp1BackColor;

            exp2BackColor = Color.FromArgb(229, 235, 235);
            tabExt2.BackColor = exp2BackColor;

            // set toggel for fpksshifted
            fpksShifted = false;

            // adding the event handling to the FPKDataGridViewControl class instances
            foreach (Control tempControl in splitContainerFPK.Panel1.Controls)
            {
                // The exact type check skips labels and other controls, and it would also skip any
                // subclass of FPKDataGridViewControl. Only unshifted grids get the handler,
                // because CheckIfShiftIsActivated reads IsFunctionDataShift only from Panel1
                // grids, and a change there is what can alter the shift state.
                if (tempControl.GetType() == typeof(FPKDataGridViewControl))
                {
                    ((FPKDataGridViewControl)tempControl).FunctionShiftValueChanged += new FPKDataGridViewControl.FctShiftValueChangedEventHandler(fpkDataGridViewControl_FPK_FunctionShiftValueChanged);
                }
            }

            // Same wiring for the first extender page. It runs even when that page is removed
            // below, because removing a tab page from the tab control keeps the page's own
            // controls.
            foreach (Control tempControl in splitContainerExt1Root.Panel1.Controls)
            {
                if (tempControl.GetType() == typeof(FPKDataGridViewControl))
                {
                    ((FPKDataGridViewControl)tempControl).FunctionShiftValueChanged += new FPKDataGridViewControl.FctShiftValueChangedEventHandler(fpkDataGridViewControl_FPK_FunctionShiftValueChanged);
                }
            }

            // Same wiring for the second extender page.
            foreach (Control tempControl in splitContainerExt2.Panel1.Controls)
            {
                if (tempControl.GetType() == typeof(FPKDataGridViewControl))
                {
                    ((FPKDataGridViewControl)tempControl).FunctionShiftValueChanged += new FPKDataGridViewControl.FctShiftValueChangedEventHandler(fpkDataGridViewControl_FPK_FunctionShiftValueChanged);
                }
            }

            // StartupSL._ConnectionControllerInstance must already be set when this control is
            // built. Any exception here makes the constructor dispose the control and rethrow. The
            // grids of a removed page stay in their split container, so the later loops over all
            // six panels still reach them.
            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isExtender1Supported() == false)
            {
                BasisPanel.TabPages.Remove(tabExt1);
            }

            // Removing by page object keeps the remaining pages in order. With only the second
            // extender present, it becomes index 1.
            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isExtender2Supported() == false)
            {
                BasisPanel.TabPages.Remove(tabExt2);
            }
        }

        /// <summary>
        /// Initialize the dlg culture
        /// </summary>
        private void InitializeCulture()
        {
            // Reading comes before setting, because SetCulture builds its CultureInfo from
            // sDialogCulture.
            ReadCulture();
            SetCulture();
        }

        /// <summary>
        /// Read the Culture settings made by the user and put it in the local sDialogCulture
        /// </summary>
        private void ReadCulture()
        {
            string sValue = null;
            try
            {
                // A missing value becomes an empty string. A stored value that is not a string
                // makes the cast throw, and that is handled like any other read failure below.
                sValue = (string)OsmRegistry.Registry.getValue("Culture", OsmRegistry.RegistrySection.HKEY_CURRENT_USER) ?? "";
            }
            catch (Exception)
            {
                // On any read failure the stored value is overwritten with an empty string, so
                // later starts read an empty value and fall back to the UI culture without failing
                // again.
                OsmRegistry.Registry.setValue("Culture", "", OsmRegistry.RegistrySection.HKEY_CURRENT_USER);
                sValue = "";
            }

            // A value shorter than five characters, for example "de" or an empty string, falls
            // back to the current UI culture. A value of five or more, for example "de-DE", keeps
            // the full value only if its first three characters match a supported language prefix.
            if (sValue.Length >= 5)
            {
                sDialogCulture = sValue;
                sValue = sValue.Substring(0, 3); // nur den Language Identifier da dieser bekannt ist, den Rest cutten wir ab
                // Example: "fr-CA" gives "fr-", which is listed, so sDialogCulture stays "fr-CA";
                // "ja-JP" gives "ja-", which is not listed, so the UI culture name replaces it.
                // Only the language part is checked, so any region after a listed prefix passes
                // through to SetCulture unchanged.
                if (sValue.Equals("zh-") == false && // Chinesisch
                    sValue.Equals("cs-") == false && // Tschechisch
                    sValue.Equals("nl-") == false && // Niederländisch
                    sValue.Equals("en-") == false && // Englisch
                    sValue.Equals("fi-") == false && // Finnisch
                    sValue.Equals("fr-") == false && // Franzoesisch
                    sValue.Equals("de-") == false && // Deutsch
                    sValue.Equals("it-") == false && // Italienisch
                    sValue.Equals("pl-") == false && // Polnisch
                    sValue.Equals("pt-") == false && // Portugiesich
                    sValue.Equals("ru-") == false && // Russisch
                    sValue.Equals("es-") == false) // Spanisch
                {
                    // sDialogCulture was already set to the full stored value above, so this
                    // overwrite is what rejects an unlisted language.
                    sDialogCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                }
            }
            else
            {
                // Short or empty values keep the culture the thread already runs with.
                sDialogCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            }
        }

        /// <summary>
        /// Inform the application about the readed value from the internal culture member
        /// </summary>
        private void SetCulture()
        {
            // useUserOverride is false, so the user's regional overrides in the operating system
            // are not applied to this culture. A name the runtime does not know makes the
            // constructor throw CultureNotFoundException, and during construction that disposes
            // the control.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(sDialogCulture, false);

            // The UI culture follows the formatting culture, so ComponentResourceManager.GetString
            // and ApplyResources pick the same language. Both settings apply only to the calling
            // thread, which is why click handlers call SetCulture again before they read
            // resources.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Check the FPK related changes during app closing to enable to ask the user about it
        /// </summary>
        /// <returns>Boolean value to identify if there is changed data to ask the user </returns>
        public bool CheckChangesBeforeExit(ref OSM_BACKGROUNDWORKER_ISBUSY backgroundWorkers)
        {
            // When the phone has FPK disabled, the method reports no changes and returns before
            // updating the busy flags.
            bool bIsEnabled = true;
            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled != bIsEnabled)
            {
                return false;
            }

            DataCacheFactoryFPKS tempDatCacheFacFPKS = DataCacheFactoryFPKS.GetDataCacheFactory();
            _ = tempDatCacheFacFPKS.GetFPK_UserConfig_StandardDataTable();
            _ = tempDatCacheFacFPKS.GetModifiedInUserConfig_StandardDataTable();

            // The flags are combined with OR, so a flag another caller already set in the same
            // structure stays set. Here they record whether this control's load or save was still
            // running when the check was made.
            backgroundWorkers.FILLDATA |= backgroundWorker_FillFPKData.IsBusy;
            backgroundWorkers.SAVE |= backgroundWorker_SaveFPKData.IsBusy;

            // Changes count only when the factory returns a non-null table with at least one row.
            // A null table is treated as no changes.
            FPKDataCache.FPK_UserConfig_StandardDataTable tempFPK_UserConfigTable = tempDatCacheFacFPKS.GetModifiedInUserConfig_StandardDataTable();

            if (tempFPK_UserConfigTable != null && tempFPK_UserConfigTable.Count != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the controls after a backup restore action
        /// </summary>
        public void UpdateFPKSForRestore()
        {
            // Everything runs on the calling thread without either worker, so the IsBusy guards
            // elsewhere do not see this save and no progress reaches the status bar.
            try
            {
                // Log start message
                LoggingHandler.Log("FPKSUserControl::UpdateFPKSForRestore()", LOGCATEGORY.GUI, 0, LOGSEVERITY.DEFAULT);

                DordeRixManagerEventArg arg;

                // Listeners hear about the restore before the save begins.
                arg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FPK_UC, OSM_EVENTREASON.UPDATE_STARTED);
                raise_DordeRixEvent(this, ref arg);

                // Save the data from the GUI and wait for the next event when it is setted
                System.ComponentModel.DoWorkEventArgs emptyArg = new System.ComponentModel.DoWorkEventArgs(null);
                // Save is called directly with a null worker and arguments that carry no Argument.
                fpkActionSL.Save(null, emptyArg);

                // Commit GUI changes
                fpkDataCacheTables.AcceptChanges();
                // The key grids show the restored keys.
                UpdateAllControlSettings();
            }
            catch (Exception exp)
            {
                // Exception log start
                LoggingHandler.ExceptionLog(exp, EXCEPTIONPOLICY.DEFAULT);
            }

            // Update the data
            DordeRixManagerEventArg myArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FPK_UC, OSM_EVENTREASON.UPDATE_COMPLETED);
            // Raised outside the try block, so listeners get UPDATE_COMPLETED both after success
            // and after a logged exception.
            raise_DordeRixEvent(this, ref myArg);
        }

        /// <summary>
        /// Updates the controls
        /// </summary>
        public void UpdateFPKS()
        {
            // Check if we are in the correct thread
            if (InvokeRequired)
            {
                // Invoke blocks until UpdateFPKS has run on the UI thread, so all control access
                // below happens on that thread and the caller resumes only afterwards.
                Invoke(new delegateOfFpkUc(UpdateFPKS));
                return;
            }
            // The handle is reset before the save starts, so a signal left over from an earlier
            // save cannot release a thread that waits for this one.
            try
            {
                // Reset the signal indicator
                fpkSavedBackgroundworkerFinished.Reset();

                // Log start message
                LoggingHandler.Log("FPKSUserControl::UpdateFPKS()", LOGCATEGORY.GUI, 0, LOGSEVERITY.DEFAULT);
                // Disabling Save first makes IsSwitchToBusy report busy, so keyboard shortcuts are
                // ignored from here on. If a worker is already running, the click handler starts
                // nothing and the button stays disabled until that worker's completion calls
                // SwitchToBusy(false).
                toolStripButtonSaveFPK.Enabled = false;
                // Save the data from the GUI and wait for the next event when it is setted
                EventArgs arg = new EventArgs();
                // Goes through the normal Save path: the busy guard, SwitchToBusy(true),
                // committing open edits and starting the save worker.
                toolStripButtonSaveFPK_Click(this, arg);
            }
            catch (Exception exp)
            {
                // Exception log start
                LoggingHandler.ExceptionLog(exp, EXCEPTIONPOLICY.DEFAULT);
            }
        }

        /// <summary>
        /// Updates Fpk when save Button is not clicked
        /// </summary>
        public void UpdateFPKS_NoClick()
        {
            try
            {
                // Unlike the Save button, this path does not call SwitchToBusy(true), so grids and
                // buttons stay enabled while the save runs; the completion still calls
                // SwitchToBusy(false). Nothing happens while either worker is busy, and the call
                // is not queued.
                if (backgroundWorker_FillFPKData.IsBusy == false && backgroundWorker_SaveFPKData.IsBusy == false)
                {
                    // Pending cell edits are committed before the worker starts reading the cache.
                    CheckCommitDataBeforeSave();
                    // Started without an argument, whereas the button path passes an empty
                    // ArrayList.
                    backgroundWorker_SaveFPKData.RunWorkerAsync();
                }
            }
            catch (Exception exp)
            {
                // Exception log start
                LoggingHandler.ExceptionLog(exp, EXCEPTIONPOLICY.DEFAULT);
            }
        }

        /// <summary>
        /// Public accessor for the selected tab
        /// </summary>
        /// <returns>Returns the index of the selected tab</returns>
        public int GetSelectedTabIndex()
        {
            // Indexes depend on which extender pages were removed, so index 1 can be either
            // extender page.
            return BasisPanel.SelectedIndex;
        }

        /// <summary>
        /// Checks if there is an ongoing action
        /// </summary>
        /// <returns>Returns true if there is an ongoing action, false otherwise</returns>
        private bool IsSwitchToBusy()
        {
            // Busy is read from the Save button. Anything that disables that button, including
            // EnableToolStripButtons(false) and UpdateFPKS, therefore also counts as busy for the
            // keyboard shortcuts.
            return !toolStripButtonSaveFPK.Enabled;
        }

        /// <summary>
        /// Sets the User Controls into the busy state
        /// </summary>
        /// <param name="bBusy">Inidicating busy or not busy state</param>
        private void SwitchToBusy(bool bBusy)
        {
            // There are three cases. Busy disables both buttons. Not busy with
            // bButtonEnableAllowed enables Save and lets CheckIfShiftIsActivated decide about
            // Shift. Not busy without permission leaves both buttons as they are. The grids in all
            // six panels follow bBusy in every case.
            bool bEnabled = true;

            if (bBusy == bEnabled)
            {
                toolStripButtonSaveFPK.Enabled = false;
                toolStripButtonShiftFPK.Enabled = false;
            }
            else if (bButtonEnableAllowed == bEnabled)
            {
                // CheckIfShiftIsActivated enables Shift only if a shift key exists; otherwise it
                // also forces the normal view.
                toolStripButtonSaveFPK.Enabled = true;
                CheckIfShiftIsActivated();
            }

            //----------------------------
            // EMS panel1:
            // ------------------------
            foreach (Control tempControlEMS1 in splitContainerFPK.Panel1.Controls)
            {
                // Each grid's EnableWithStyle is set to the opposite of bBusy. The same pattern
                // repeats for the five panels below.
                if (tempControlEMS1.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl dataGridViewEMS1 = (FPKDataGridViewControl)tempControlEMS1;

                    if (bBusy == false)
                    {
                        dataGridViewEMS1.EnableWithStyle = true;
                    }
                    else
                    {
                        dataGridViewEMS1.EnableWithStyle = false;
                    }
                }
            }

            //----------------------------
            // EMS panel2:
            // ------------------------
            foreach (Control tempControlEMS2 in splitContainerFPK.Panel2.Controls)
            {
                // Main page shift grids.
                if (tempControlEMS2.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl dataGridViewEMS2 = (FPKDataGridViewControl)tempControlEMS2;

                    if (bBusy == false)
                    {
                        dataGridViewEMS2.EnableWithStyle = true;
                    }
                    else
                    {
                        dataGridViewEMS2.EnableWithStyle = false;
                    }
                }
            }

            //----------------------------
            // Extender1 panel1:
            // ------------------------
            foreach (Control tempControlExt1P1 in splitContainerExt1Root.Panel1.Controls)
            {
                // First extender unshifted grids, which are reached even when their page was
                // removed.
                if (tempControlExt1P1.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl dataGridViewExt1P1 = (FPKDataGridViewControl)tempControlExt1P1;
                    if (bBusy == false)
                    {
                        dataGridViewExt1P1.EnableWithStyle = true;
                    }
                    else
                    {
                        dataGridViewExt1P1.EnableWithStyle = false;
                    }
                }
            }

            //-------------------------------
            // Extender1 panel2
            // ------------------------------
            foreach (Control tempControlExt1P2 in splitContainerExt1Root.Panel2.Controls)
            {
                // First extender shift grids.
                if (tempControlExt1P2.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl dataGridViewExt1P2 = (FPKDataGridViewControl)tempControlExt1P2;

                    if (bBusy == false)
                    {
                        dataGridViewExt1P2.EnableWithStyle = true;
                    }
                    else
                    {
                        dataGridViewExt1P2.EnableWithStyle = false;
                    }
                }
            }

            // ----------------------------
            // Extender2 panel1:
            // ------------------------
            foreach (Control tempControlExt2P1 in splitContainerExt2.Panel1.Controls)
            {
                // Second extender unshifted grids.
                if (tempControlExt2P1.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl dataGridViewExt2P1 = (FPKDataGridViewControl)tempControlExt2P1;

                    if (bBusy == false)
                    {
                        dataGridViewExt2P1.EnableWithStyle = true;
                    }
                    else
                    {
                        dataGridViewExt2P1.EnableWithStyle = false;
                    }
                }
            }

            // ----------------------------
            // Extender2 panel2:
            // ------------------------
            foreach (Control tempControlExt2P2 in splitContainerExt2.Panel2.Controls)
            {
                // Second extender shift grids.
                if (tempControlExt2P2.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl dataGridViewExt2P2 = (FPKDataGridViewControl)tempControlExt2P2;

                    if (bBusy == false)
                    {
                        dataGridViewExt2P2.EnableWithStyle = true;
                    }
                    else
                    {
                        dataGridViewExt2P2.EnableWithStyle = false;
                    }
                }
            }
        }

        /// <summary>
        /// Update method for update all GUI control settings
        /// </summary>
        /// <returns>Returns void</returns>
        public void UpdateAllControlSettings()
        {
            // Visibility is refreshed for all six panels first, and the shift state is recomputed
            // at the end so that it sees the refreshed grids. Any exception is logged and stops
            // the rest of the refresh, including the shift recomputation.
            try
            {
                //FPKsOld
                foreach (Control tempControlFct1 in splitContainerFPK.Panel1.Controls)
                {
                    if (tempControlFct1.GetType() == typeof(FPKDataGridViewControl))
                    {
                        FPKDataGridViewControl tempDataGridViewFct1 = (FPKDataGridViewControl)tempControlFct1;

                        // A grid without data is hidden. A grid with data is shown and rebuilds
                        // its binding through UpdateDataConnectionBuildUp. The same rule applies
                        // to every panel below.
                        if (tempDataGridViewFct1.AreDataAvailable() == false) // no start entry for idle
                        {
                            tempDataGridViewFct1.Visible = false;
                        }
                        else
                        {
                            tempDataGridViewFct1.Visible = true;
                            tempDataGridViewFct1.UpdateDataConnectionBuildUp();
                        }
                    }
                }

                // Main page shift grids.
                foreach (Control tempControlFct2 in splitContainerFPK.Panel2.Controls)
                {
                    if (tempControlFct2.GetType() == typeof(FPKDataGridViewControl))
                    {
                        FPKDataGridViewControl tempDataGridViewFct2 = (FPKDataGridViewControl)tempControlFct2;

                        if (tempDataGridViewFct2.AreDataAvailable() == false) // no start entry for idle
                        {
                            tempDataGridViewFct2.Visible = false;
                        }
                        else
                        {
                            tempDataGridViewFct2.Visible = true;
                            tempDataGridViewFct2.UpdateDataConnectionBuildUp();
                        }
                    }
                }

                //Extender1
                foreach (Control tempControlExt1P1 in splitContainerExt1Root.Panel1.Controls)
                {
                    // First extender unshifted grids.
                    if (tempControlExt1P1.GetType() == typeof(FPKDataGridViewControl))
                    {
                        FPKDataGridViewControl tempDataGridViewExt1P1 = (FPKDataGridViewControl)tempControlExt1P1;

                        if (tempDataGridViewExt1P1.AreDataAvailable() == false) // no start entry for idle
                        {
                            tempDataGridViewExt1P1.Visible = false;
                        }
                        else
                        {
                            tempDataGridViewExt1P1.Visible = true;
                            tempDataGridViewExt1P1.UpdateDataConnectionBuildUp();
                        }
                    }
                }

                // First extender shift grids.
                foreach (Control tempControlExt1P2 in splitContainerExt1Root.Panel2.Controls)
                {
                    if (tempControlExt1P2.GetType() == typeof(FPKDataGridViewControl))
                    {
                        FPKDataGridViewControl tempDataGridViewExt1P2 = (FPKDataGridViewControl)tempControlExt1P2;

                        if (tempDataGridViewExt1P2.AreDataAvailable() == false) // no start entry for idle
                        {
                            tempDataGridViewExt1P2.Visible = false;
                        }
                        else
                        {
                            tempDataGridViewExt1P2.Visible = true;
                            tempDataGridViewExt1P2.UpdateDataConnectionBuildUp();
                        }
                    }
                }
                //Extender1

                //Extender2
                foreach (Control tempControlExt2P1 in splitContainerExt2.Panel1.Controls)
                {
                    // Second extender unshifted grids.
                    if (tempControlExt2P1.GetType() == typeof(FPKDataGridViewControl))
                    {
                        FPKDataGridViewControl tempDataGridViewExt2P1 = (FPKDataGridViewControl)tempControlExt2P1;

                        if (tempDataGridViewExt2P1.AreDataAvailable() == false) // no start entry for idle
                        {
                            tempDataGridViewExt2P1.Visible = false;
                        }
                        else
                        {
                            tempDataGridViewExt2P1.Visible = true;
                            tempDataGridViewExt2P1.UpdateDataConnectionBuildUp();
                        }
                    }
                }

                // Second extender shift grids, the last panel before the shift state is
                // recomputed.
                foreach (Control tempControlExt2P2 in splitContainerExt2.Panel2.Controls)
                {
                    if (tempControlExt2P2.GetType() == typeof(FPKDataGridViewControl))
                    {
                        FPKDataGridViewControl tempDataGridViewExt2P2 = (FPKDataGridViewControl)tempControlExt2P2;

                        if (tempDataGridViewExt2P2.AreDataAvailable() == false) // no start entry for idle
                        {
                            tempDataGridViewExt2P2.Visible = false;
                        }
                        else
                        {
                            tempDataGridViewExt2P2.Visible = true;
                            tempDataGridViewExt2P2.UpdateDataConnectionBuildUp();
                        }
                    }
                }
                //Extender2

                CheckIfShiftIsActivated();
            }
            catch (Exception exp)
            {
                // Exception log start
                LoggingHandler.ExceptionLog(exp, EXCEPTIONPOLICY.DEFAULT);
            }
        }

        /// <summary>
        /// Ends cell editing in every grid of all six panels, so values still held in an editor
        /// reach the shared cache before a save worker reads it. It touches controls, so it must
        /// run on the UI thread, and it must run before RunWorkerAsync.
        /// </summary>
        private void CheckCommitDataBeforeSave()
        {
            // Entry and exit are logged, which brackets the commit of all grids in the log.
            LoggingHandler.Log("FPKSUserControl::CheckCommitDataBeforeSave() enter", LOGCATEGORY.GUI, 0, LOGSEVERITY.DEFAULT);

            // FPKsOld
            foreach (Control tempControlFct1p1 in splitContainerFPK.Panel1.Controls)
            {
                if (tempControlFct1p1.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewFct1p1 = (FPKDataGridViewControl)tempControlFct1p1;
                    tempDataGridViewFct1p1.CommitDataAndExitEditMode();
                }
            }

            foreach (Control tempControlFct1p2 in splitContainerFPK.Panel2.Controls)
            {
                if (tempControlFct1p2.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewFct1p2 = (FPKDataGridViewControl)tempControlFct1p2;
                    tempDataGridViewFct1p2.CommitDataAndExitEditMode();
                }
            }

            //Extender 1
            foreach (Control tempControlExt1p1 in splitContainerExt1Root.Panel1.Controls)
            {
                if (tempControlExt1p1.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewExt1p1 = (FPKDataGridViewControl)tempControlExt1p1;
                    tempDataGridViewExt1p1.CommitDataAndExitEditMode();
                }
            }

            foreach (Control tempControlExt1p2 in splitContainerExt1Root.Panel2.Controls)
            {
                if (tempControlExt1p2.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewExt1p2 = (FPKDataGridViewControl)tempControlExt1p2;
                    tempDataGridViewExt1p2.CommitDataAndExitEditMode();
                }
            }
            //Extender 1

            //Extender 2
            foreach (Control tempControlExt2p1 in splitContainerExt2.Panel1.Controls)
            {
                if (tempControlExt2p1.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewExt2p1 = (FPKDataGridViewControl)tempControlExt2p1;
                    tempDataGridViewExt2p1.CommitDataAndExitEditMode();
                }
            }

            foreach (Control tempControlExt2p2 in splitContainerExt2.Panel2.Controls)
            {
                if (tempControlExt2p2.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewExt2p2 = (FPKDataGridViewControl)tempControlExt2p2;
                    tempDataGridViewExt2p2.CommitDataAndExitEditMode();
                }
            }
            //Extender 2

            LoggingHandler.Log("FPKSUserControl::CheckCommitDataBeforeSave() exit", LOGCATEGORY.GUI, 0, LOGSEVERITY.DEFAULT);
        }

        /// <summary>
        /// Owner-draws one tab header per call: a fill behind the header, the page text centred in
        /// the tab rectangle, and a fill over the empty strip to the right of the last tab.
        /// </summary>
        private void BasisPanel_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Code for newer Tab implementation
            Graphics g;
            // The sender is the tab control being drawn, which is BasisPanel.
            TabControl tabControl = (TabControl)sender;
            g = e.Graphics;
            StringFormat sf = new StringFormat();

            // The three brushes are the darker fill for the strip beside the tabs, the light fill
            // for unselected headers, and the page colour for the selected header.
            Brush backgroundColor = new SolidBrush(Color.FromArgb(200, 208, 208));
            Brush brush;

            Brush brush2 = new SolidBrush(Color.FromArgb(250, 250, 250));

            Brush brush3 = new SolidBrush(Color.FromArgb(229, 235, 235));
            Pen _clearPen = new Pen(Color.FromArgb(229, 235, 235), 11);
            Pen pen2 = new Pen(SystemColors.ControlDark, 3);

            // e.Index selects the page and its header rectangle, and the last tab's rectangle
            // locates the empty strip.
            TabPage tabPage = tabControl.TabPages[e.Index];

            System.Drawing.Rectangle r = tabControl.GetTabRect(e.Index);

            System.Drawing.Rectangle lastTabRect = tabControl.GetTabRect(tabControl.TabPages.Count - 1);
            Rectangle tabControlRectangle = tabControl.ClientRectangle;
            // Example: client width 600 and a last tab at X 200 with width 80 give nWidth 400 and
            // a strip starting at X 280 with width 320. The strip starts 5 pixels above the tabs
            // and is 5 pixels taller.
            int nWidth = tabControlRectangle.Width - lastTabRect.X;
            Rectangle tabAreaRect = new Rectangle(lastTabRect.Left + lastTabRect.Width, lastTabRect.Y - 5, nWidth - lastTabRect.Width, lastTabRect.Height + 5);
            Rectangle fillRect = tabAreaRect;

            System.Drawing.Font Tabfont = tabPage.Font;

            // The state is compared for equality, so only a state of exactly Selected takes this
            // branch. A state that combines Selected with other flags is drawn as unselected.
            if (e.State == DrawItemState.Selected)
            {
                Rectangle bounds = e.Bounds;
                // For the first tab the selected fill starts 3 pixels further right and 1 pixel
                // higher, and is 3 pixels narrower and 1 pixel shorter than its bounds.
                if (e.Index == 0)
                {
                    Rectangle boundsSelected = e.Bounds;
                    Rectangle boundsSelectedY = e.Bounds;
                    Rectangle boundsSelectedWidth = e.Bounds;
                    Rectangle boundsSelectedX = e.Bounds;
                    bounds = new Rectangle(boundsSelectedX.X + 3, boundsSelectedY.Y - 1, boundsSelectedWidth.Width - 3, boundsSelected.Height - 1);
                }

                // Selected text uses the control text colour; unselected text uses the darker
                // control colour set below.
                brush = new SolidBrush(SystemColors.ControlText);
                g.FillRectangle(brush3, bounds);
            }
            else
            {
                // Non selected tab
                Rectangle boundsNoSelected = e.Bounds;
                Rectangle boundsNoSelectedY = e.Bounds;
                Rectangle boundsNoSelectedWidth = e.Bounds;
                Rectangle boundsNoSelectedX = e.Bounds;
                // Unselected headers are filled 3 pixels taller than their bounds.
                Rectangle bounds = new Rectangle(boundsNoSelectedX.X, boundsNoSelectedY.Y, boundsNoSelectedWidth.Width, boundsNoSelected.Height + 3);

                brush = new SolidBrush(SystemColors.ControlDark);
                g.FillRectangle(brush2, bounds);
            }

            //--------------------
            // Code for text
            //--------------------
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // Text is drawn into the rectangle from GetTabRect, not into the adjusted fill bounds,
            // so text sits in the same place whether or not the tab is selected.
            g.DrawString(tabPage.Text, Tabfont, brush, r, sf);
            // The strip is refilled on every header draw, so it is repainted whichever tab
            // triggered the call.
            g.FillRectangle(backgroundColor, fillRect);

            // Update makes the control paint any invalidated area now instead of waiting for the
            // next paint message.
            this.Update();

            ((IDisposable)backgroundColor).Dispose();
            ((IDisposable)_clearPen).Dispose();
            ((IDisposable)pen2).Dispose();
        }

        /// <summary>
        /// Eventhandler on the control load event
        /// Reads the functions and parameters from the database, 
        /// in case of a download error takes the Backup from the phone PC
        ///
        /// This Method calls the FillFPKSBackgroundWorker method
        /// </summary>
        /// <param name="sender">The object which initiated the event</param>
        /// <param name="e">Event Arguments coming with the event</param>
        private void FPKSUserControl_Load(object sender, EventArgs e)
        {
            // Dummy meaningless field until now, should be used if the outside world needs to know more about
            // on what are the reasons for fetching the fpks from the phone
            System.Collections.ArrayList al = new System.Collections.ArrayList();
            // The fill starts only when neither worker is busy. The grids are disabled first so
            // nothing can be edited while the cache fills. The empty ArrayList becomes the
            // worker's DoWorkEventArgs.Argument.
            if (backgroundWorker_FillFPKData.IsBusy == false && backgroundWorker_SaveFPKData.IsBusy == false)
            {
                SwitchToBusy(true);
                // The fill completion, on the UI thread, re-enables the grids and buttons.
                backgroundWorker_FillFPKData.RunWorkerAsync(al); // parameter
            }
        }

        /// <summary>
        /// Eventhandler called by the phone management upon finishing successful complete data retrieval
        /// Reads the functions and parameters from the database, 
        /// in case of a download error takes the Backup from the phone PC
        ///
        /// This Method calls the FillFPKSBackgroundWorker method
        /// </summary>
        public void LoadForAutoSynchronization()
        {
            // Dummy meaningless field until now, should be used if the outside world needs to know more about
            // on what are the reasons for fetching the fpks from the phone
            System.Collections.ArrayList al = new System.Collections.ArrayList();

            // Same guarded start as the Load handler. A call made while either worker runs is
            // dropped, not queued.
            if (backgroundWorker_FillFPKData.IsBusy == false && backgroundWorker_SaveFPKData.IsBusy == false)
            {
                SwitchToBusy(true);
                backgroundWorker_FillFPKData.RunWorkerAsync(al); // parameter
            }
        }

        /// <summary>
        /// Event handler for the Save Buttin
        /// It checks for empty fields and tries to save related data and save the fpks to the Phone
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Button Event Arguments</param>
        private void toolStripButtonSaveFPK_Click(object sender, EventArgs e)
        {
            // Dummy meaningless field until now, should be used if the outside world needs to know more about
            // on what are the reasons for saving the fpks to the phone
            System.Collections.ArrayList al = new System.Collections.ArrayList();

            try
            {
                // Order matters here: the grids are disabled, open edits are committed, and only
                // then does the worker start reading the cache. Ctrl-S and UpdateFPKS also call
                // this method with null or empty event arguments, which it never reads.
                if (backgroundWorker_FillFPKData.IsBusy == false && backgroundWorker_SaveFPKData.IsBusy == false)
                {
                    SwitchToBusy(true);
                    CheckCommitDataBeforeSave();
                    // The ArrayList becomes DoWorkEventArgs.Argument for the save.
                    backgroundWorker_SaveFPKData.RunWorkerAsync(al); // parameter
                }
            }
            catch (Exception exp)
            {
                // Exception log start
                LoggingHandler.ExceptionLog(exp, EXCEPTIONPOLICY.DEFAULT);
            }
        }

        private void toolStripButtonShiftFPK_Click(object sender, EventArgs e)
        {
            // The new state is computed first, the culture is applied again so GetString returns
            // the user's language, and then the flag is stored.
            bool nxt = !fpksShifted;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FPKSUserControl));

            // Resource lookups below use the thread's UI culture.
            SetCulture();

            fpksShifted = nxt;

            // Switching back to normal view opens Panel1 only in containers whose Panel2 is
            // visible. That covers both the pure shift view and the split view, and the button
            // then shows the label_sh_fpks text.
            if (nxt == false)
            {
                toolStripButtonShiftFPK.Text = resources.GetString("label_sh_fpks.Text");

                // A container already in normal view is left untouched.
                if (splitContainerFPK.Panel2Collapsed == false)
                {
                    splitContainerFPK.Panel2Collapsed = true;
                    // Mono, unlike .NET, lets both panels be collapsed, so the other one is opened here.
                    splitContainerFPK.Panel1Collapsed = false;
                }
                if (splitContainerExt1Root.Panel2Collapsed == false)
                {
                    splitContainerExt1Root.Panel2Collapsed = true;
                    splitContainerExt1Root.Panel1Collapsed = false;
                }
                if (splitContainerExt2.Panel2Collapsed == false)
                {
                    splitContainerExt2.Panel2Collapsed = true;
                    splitContainerExt2.Panel1Collapsed = false;
                }
            }
            else
            {
                // Switching to shift view collapses Panel1 wherever it is visible, whether alone
                // or in the split view, and the button shows the label_fpks text.
                toolStripButtonShiftFPK.Text = resources.GetString("label_fpks.Text");

                if (splitContainerFPK.Panel1Collapsed == false)
                {
                    splitContainerFPK.Panel1Collapsed = true;
                    splitContainerFPK.Panel2Collapsed = false;
                }
                if (splitContainerExt1Root.Panel1Collapsed == false)
                {
                    splitContainerExt1Root.Panel1Collapsed = true;
                    splitContainerExt1Root.Panel2Collapsed = false;
                }
                if (splitContainerExt2.Panel1Collapsed == false)
                {
                    splitContainerExt2.Panel1Collapsed = true;
                    splitContainerExt2.Panel2Collapsed = false;
                }
            }
        }

        /// <summary>
        /// Activate Save button with Ctrl-S, the shift button with Ctrl-K and tabs with Ctrl-1, Ctrl-2, Ctrl-3
        /// </summary>
        /// <param name="sender">The object which triggered the event handler</param>
        /// <param name="e">Event parameters</param>
        public void FPKSUserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts act only while the Save button is enabled, Ctrl is held and neither Alt
            // nor Shift is held.
            bool bEnabled = true;

            if (IsSwitchToBusy() != bEnabled &&      // no current action is running
                e.Control == bEnabled &&             // ensure ctrl key is hold
                !e.Alt && !e.Shift)                  // and that the correct control key combo is pressed
            {
                // The key counts as handled unless a case below resets the flag, so Ctrl
                // combinations that are not handled still reach other handlers.
                e.Handled = true;
                switch (e.KeyCode)
                {
                    // Ctrl-1 always selects the first page, which is never removed.
                    case Keys.D1:
                    case Keys.NumPad1:
                        BasisPanel.SelectTab(0);
                        break;
                    case Keys.D2:
                    case Keys.NumPad2:
                        // The page count check covers removed extender pages. With only one
                        // extender page present, Ctrl-2 selects it and Ctrl-3 does nothing.
                        if (BasisPanel.TabPages.Count > 1)
                        {
                            BasisPanel.SelectTab(1);
                        }
                        break;
                    case Keys.D3:
                    case Keys.NumPad3:
                        if (BasisPanel.TabPages.Count > 2)
                        {
                            BasisPanel.SelectTab(2);
                        }
                        break;
                    case Keys.K:
                        // Ctrl-K toggles the view only while the shift button is enabled;
                        // otherwise the key is passed on. The click handler never reads its event
                        // argument, so null is passed.
                        if (toolStripButtonShiftFPK.Enabled == bEnabled)
                        {
                            toolStripButtonShiftFPK_Click(sender, null);
                        }
                        else
                        {
                            e.Handled = false;
                        }
                        break;
                    case Keys.S:
                        // Ctrl-S goes through the guarded save path, which ignores the call while
                        // a worker runs.
                        toolStripButtonSaveFPK_Click(sender, null);
                        break;
                    default:
                        // Any other Ctrl key is left for other handlers.
                        e.Handled = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Hides and shows the complete Panel 1 of the splitContainerFPK
        /// </summary>
        /// <param name="sender">The sender initiated the event</param>
        /// <param name="e">Event Arguments from the sender</param>
        private void label_fpks_Click(object sender, EventArgs e)
        {
            // The culture is applied again so that both resource strings come out in the user's
            // language, which the text comparison below depends on.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FPKSUserControl));

            SetCulture();

            // If the label shows the label_fpks text, it switches to the label_sh_fpks text and
            // the normal panels are shown; otherwise it switches back and the shift panels are
            // shown. Each container changes only when the panel to hide is visible.
            if (label_fpks.Text == resources.GetString("label_fpks.Text"))
            {
                label_fpks.Text = resources.GetString("label_sh_fpks.Text");

                if (splitContainerFPK.Panel2Collapsed == false)
                {
                    splitContainerFPK.Panel2Collapsed = true;
                    splitContainerFPK.Panel1Collapsed = false;
                }
                if (splitContainerExt1Root.Panel2Collapsed == false)
                {
                    splitContainerExt1Root.Panel2Collapsed = true;
                    splitContainerExt1Root.Panel1Collapsed = false;
                }
                if (splitContainerExt2.Panel2Collapsed == false)
                {
                    splitContainerExt2.Panel2Collapsed = true;
                    splitContainerExt2.Panel1Collapsed = false;
                }
            }
            else
            {
                // Shift view branch. fpksShifted and the shift button text are not updated here,
                // so they can differ from what is shown until the next toggle or shift
                // recomputation.
                label_fpks.Text = resources.GetString("label_fpks.Text");

                if (splitContainerFPK.Panel1Collapsed == false)
                {
                    splitContainerFPK.Panel1Collapsed = true;
                    splitContainerFPK.Panel2Collapsed = false;
                }
                if (splitContainerExt1Root.Panel1Collapsed == false)
                {
                    splitContainerExt1Root.Panel1Collapsed = true;
                    splitContainerExt1Root.Panel2Collapsed = false;
                }
                if (splitContainerExt2.Panel1Collapsed == false)
                {
                    splitContainerExt2.Panel1Collapsed = true;
                    splitContainerExt2.Panel2Collapsed = false;
                }
            }
        }

        /// <summary>
        /// Hides the complete Panel 1 of the splitContainerFPK
        /// </summary>
        /// <param name="sender">The sender initiated the event</param>
        /// <param name="e">Event Arguments from the sender</param>
        private void label_sh_fpks_Click(object sender, EventArgs e)
        {
            // Shows only the shift panel in every container; containers already in shift view are
            // left as they are. It does not update fpksShifted or the shift button text.
            if (splitContainerFPK.Panel1Collapsed == false)
            {
                splitContainerFPK.Panel1Collapsed = true;
                splitContainerFPK.Panel2Collapsed = false;
            }
            if (splitContainerExt1Root.Panel1Collapsed == false)
            {
                splitContainerExt1Root.Panel1Collapsed = true;
                splitContainerExt1Root.Panel2Collapsed = false;
            }
            if (splitContainerExt2.Panel1Collapsed == false)
            {
                splitContainerExt2.Panel1Collapsed = true;
                splitContainerExt2.Panel2Collapsed = false;
            }
        }

        /// <summary>
        /// Switches between extended Panel 1 or Panel 2 of the splitContainerFPK
        /// </summary>
        /// <param name="sender">The sender initiated the event</param>
        /// <param name="e">Event Arguments from the sender</param>
        private void label_split_window_Click(object sender, EventArgs e)
        {
            // Opens the collapsed panel of each container, so normal and shift grids appear
            // together. A container already split has Panel1 open, so the else branch just keeps
            // Panel2 open.
            bool isTrue = true;

            if (splitContainerFPK.Panel1Collapsed == isTrue)
            {
                splitContainerFPK.Panel1Collapsed = false;
            }
            else
            {
                splitContainerFPK.Panel2Collapsed = false;
            }
            if (splitContainerExt1Root.Panel1Collapsed == isTrue)
            {
                splitContainerExt1Root.Panel1Collapsed = false;
            }
            else
            {
                splitContainerExt1Root.Panel2Collapsed = false;
            }
            if (splitContainerExt2.Panel1Collapsed == isTrue)
            {
                splitContainerExt2.Panel1Collapsed = false;
            }
            else
            {
                splitContainerExt2.Panel2Collapsed = false;
            }
        }

        /// <summary>
        /// Mini state computer which checks if at least one FPK is shifted and enables the functions accordingly
        /// </summary>
        private void CheckIfShiftIsActivated()
        {
            // bShiftFound is the constant true used in the comparisons below. Each page gets two
            // passes: unshifted grids whose function is shift add their reported id plus 100 to
            // alShiftedFPK, and then every shift grid is marked according to whether its own id is
            // in that list.
            bool bShiftFound = true;

            System.Collections.ArrayList alShiftedFPK = new System.Collections.ArrayList();

            // GetString at the end needs the user's culture, so it is applied again first.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FPKSUserControl));

            SetCulture();

            //FPKsOld
            foreach (Control tempControlFctP1 in splitContainerFPK.Panel1.Controls)
            {
                if (tempControlFctP1.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempFct1 = (FPKDataGridViewControl)tempControlFctP1;

                    if (tempFct1.IsFunctionDataShift() == bShiftFound)
                    {
                        // Example: an unshifted grid reporting 103 with a shift function adds 203,
                        // and the shift grid reporting 203 then gets ShiftedShift true.
                        int temfctID = tempFct1.GetIntValueForFPKId();
                        temfctID = temfctID + 100;
                        alShiftedFPK.Add(temfctID);
                    }
                }
            }

            foreach (Control tempControlFctP2 in splitContainerFPK.Panel2.Controls)
            {
                if (tempControlFctP2.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempFctShift = (FPKDataGridViewControl)tempControlFctP2;

                    int tempFctID = tempFctShift.GetIntValueForFPKId();
                    // Every shift grid is set either way, so a mark from an earlier run is cleared
                    // once no unshifted key pairs with it any more.
                    if (alShiftedFPK.Contains(tempFctID) == bShiftFound)
                    {
                        tempFctShift.ShiftedShift = true;
                    }
                    else
                    {
                        tempFctShift.ShiftedShift = false;
                    }
                }
            }

            //Extender1
            foreach (Control tempControlExt1P1 in splitContainerExt1Root.Panel1.Controls)
            {
                if (tempControlExt1P1.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewExt1P1 = (FPKDataGridViewControl)tempControlExt1P1;

                    // The list is not cleared between pages, so the extender passes compare
                    // against ids from all Panel1 grids visited so far.
                    if (tempDataGridViewExt1P1.IsFunctionDataShift() == bShiftFound)
                    {
                        int temfctID = tempDataGridViewExt1P1.GetIntValueForFPKId();
                        temfctID = temfctID + 100;
                        alShiftedFPK.Add(temfctID);
                    }
                }
            }

            foreach (Control tempControlExt1P2 in splitContainerExt1Root.Panel2.Controls)
            {
                if (tempControlExt1P2.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewExt1P2 = (FPKDataGridViewControl)tempControlExt1P2;

                    int tempFctID = tempDataGridViewExt1P2.GetIntValueForFPKId();
                    // Same marking rule as on the main page.
                    if (alShiftedFPK.Contains(tempFctID) == bShiftFound)
                    {
                        tempDataGridViewExt1P2.ShiftedShift = true;
                    }
                    else
                    {
                        tempDataGridViewExt1P2.ShiftedShift = false;
                    }
                }
            }
            //Extender1

            //Extender2
            foreach (Control tempControlExt2P1 in splitContainerExt2.Panel1.Controls)
            {
                if (tempControlExt2P1.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewExt2P1 = (FPKDataGridViewControl)tempControlExt2P1;

                    if (tempDataGridViewExt2P1.IsFunctionDataShift() == bShiftFound)
                    {
                        int temfctID = tempDataGridViewExt2P1.GetIntValueForFPKId();
                        temfctID = temfctID + 100;
                        alShiftedFPK.Add(temfctID);
                    }
                }
            }

            foreach (Control tempControlExt2P2 in splitContainerExt2.Panel2.Controls)
            {
                if (tempControlExt2P2.GetType() == typeof(FPKDataGridViewControl))
                {
                    FPKDataGridViewControl tempDataGridViewExt2P2 = (FPKDataGridViewControl)tempControlExt2P2;

                    int tempFctID = tempDataGridViewExt2P2.GetIntValueForFPKId();
                    if (alShiftedFPK.Contains(tempFctID) == bShiftFound)
                    {
                        tempDataGridViewExt2P2.ShiftedShift = true;
                    }
                    else
                    {
                        tempDataGridViewExt2P2.ShiftedShift = false;
                    }
                }
            }
            //Extender2

            if (alShiftedFPK.Count > 0)
            {
                // Any shift key enables the shift and split labels. The shift button additionally
                // needs bButtonEnableAllowed; without it the button keeps whatever state it had.
                if (bButtonEnableAllowed == bShiftFound)
                {
                    toolStripButtonShiftFPK.Enabled = true;
                }
                label_sh_fpks.Enabled = true;
                label_split_window.Enabled = true;
            }
            else
            {
                // With no shift key at all, all three shift controls are disabled.
                toolStripButtonShiftFPK.Enabled = false;
                label_sh_fpks.Enabled = false;
                label_split_window.Enabled = false;
            }

            // A disabled shift button, whatever the reason, forces the normal view: the button
            // text is reset, the flag is cleared, and in all three containers Panel1 is shown and
            // Panel2 collapsed, so no shift grid stays visible without a way back.
            if (toolStripButtonShiftFPK.Enabled == false)
            {
                toolStripButtonShiftFPK.Text = resources.GetString("label_sh_fpks.Text");
                fpksShifted = false;
                splitContainerFPK.Panel2Collapsed = true;
                splitContainerFPK.Panel1Collapsed = false;
                splitContainerExt1Root.Panel2Collapsed = true;
                splitContainerExt1Root.Panel1Collapsed = false;
                splitContainerExt2.Panel2Collapsed = true;
                splitContainerExt2.Panel1Collapsed = false;
            }
        }

        /// <summary>
        /// Eventhandler routine for the Shift event of BasisPanel FPK
        /// </summary>
        /// <param name="sender">Sender class</param>
        /// <param name="e">Event Arguments t from sender</param>
        private void fpkDataGridViewControl_FPK_FunctionShiftValueChanged(object sender, System.EventArgs e)
        {
            // Any change to the shift function of an unshifted grid reruns the full recomputation
            // for all three pages.
            CheckIfShiftIsActivated();
        }

        /// <summary>
        /// Gets a Function Row from the ID
        /// </summary>
        /// <param name="UseFPKDataCache">The origin dataCache</param>
        /// <param name="sFctID">Function ID</param>
        /// <returns>The specified Row</returns>
        private FPKDataCache.FPKFunctionsRow GetFPKFunctionRowFromID(FPKDataCache UseFPKDataCache, string sFctID)
        {
            // Looks up the row by primary key. FindBy returns null when no function has that id,
            // and callers such as HackInit use the result without checking.
            return UseFPKDataCache.FPKFunctions.FindByFPKFunctionId(sFctID);
        }

        /// <summary>
        /// Gets a SubFunction Row from the DataCache by passing a ParaID and a SubFctID
        /// </summary>
        /// <param name="UseFPKDataCache">The original DataCache</param>
        /// <param name="iParaID">The ParaID</param>
        /// <param name="sSubFctID">The SubFctID</param>
        /// <returns>Returns the specified FPKSubFunctionsRow</returns>
        private FPKDataCache.FPKSubFunctionsRow GetFPKSubFunctionRowFromParaIDSub(FPKDataCache UseFPKDataCache, int iParaID, string sSubFctID)
        {
            // Scans all sub-functions with the given parameter id without stopping at a hit, so
            // the last match wins. The result is null when nothing matches or the id has no
            // sub-functions.
            bool isTrue = true;
            int iTemp;
            FPKDataCache.FPKSubFunctionsRow[] tempFPKSubFctRow;
            FPKDataCache.FPKSubFunctionsRow tempFPKSubFctRowFound, tempFPKSubFctRowSingel;

            tempFPKSubFctRowFound = null;

            // Get SubFctRow from ParaRow
            tempFPKSubFctRow = this.GetFPKSubFunctionRowParaID(UseFPKDataCache, iParaID);
            iTemp = 0;
            // The if around the do-while makes it behave like a while loop, so an empty array runs
            // no iteration.
            if (iTemp < tempFPKSubFctRow.Length)
            {
                do
                {
                    tempFPKSubFctRowSingel = tempFPKSubFctRow[iTemp];
                    // string.Equals compares ordinally and is case-sensitive, so "1" does not
                    // match " 1".
                    if (tempFPKSubFctRowSingel.FPKSubFunctionId.Equals(sSubFctID) == isTrue)
                    {
                        tempFPKSubFctRowFound = tempFPKSubFctRowSingel;
                    }
                    iTemp++;
                } while (iTemp < tempFPKSubFctRow.Length);
            }
            return tempFPKSubFctRowFound;
        }

        /// <summary>
        /// Gets the SubFunction Rows from the DataCache by passing a ParaID
        /// </summary>
        /// <param name="UseFPKDataCache">The original DataCache</param>
        /// <param name="iParaID">The ParaID</param>
        /// <returns>Returns the matching FPKSubFunctionsRows</returns>
        private FPKDataCache.FPKSubFunctionsRow[] GetFPKSubFunctionRowParaID(FPKDataCache UseFPKDataCache, int iParaID)
        {
            // Linear scan of FPKSubFunctions that keeps table order. It returns an empty array,
            // never null, when no row has ParameterIDs equal to iParaID.
            int i;
            ArrayList alTempFctRowList = new ArrayList();
            int iTemp = 0;
            FPKDataCache.FPKSubFunctionsRow[] tempFctRows;
            if (iTemp < UseFPKDataCache.FPKSubFunctions.Rows.Count)
            {
                do
                {
                    FPKDataCache.FPKSubFunctionsRow tempFPKSubFctRow = (FPKDataCache.FPKSubFunctionsRow)UseFPKDataCache.FPKSubFunctions.Rows[iTemp];
                    // ParameterIDs is compared as an int, so each call walks every sub-function
                    // row once.
                    if (tempFPKSubFctRow.ParameterIDs == iParaID)
                    {
                        alTempFctRowList.Add(tempFPKSubFctRow);
                    }
                    iTemp++;
                } while (iTemp < UseFPKDataCache.FPKSubFunctions.Rows.Count);
            }
            // The ArrayList is copied into a typed array sized to exactly the number of matches.
            tempFctRows = new FPKDataCache.FPKSubFunctionsRow[alTempFctRowList.Count];
            i = 0;
            if (i < alTempFctRowList.Count)
            {
                do
                {
                    tempFctRows[i] = (FPKDataCache.FPKSubFunctionsRow)alTempFctRowList[i];
                    i++;
                } while (i < alTempFctRowList.Count);
            }
            return tempFctRows;
        }

        /// <summary>
        /// Gets a Parameter Row from the DataCache by passing a ParaID and a Position
        /// </summary>
        /// <param name="UseFPKDataCache">The original DataCache</param>
        /// <param name="iParaID">The ParaID</param>
        /// <param name="sPosition">The Position</param>
        /// <returns>Returns the specified FPKParametersRow</returns>
        private FPKDataCache.FPKParametersRow GetFPKParameterRowFromParaIDPos(FPKDataCache UseFPKDataCache, int iParaID, string sPosition)
        {
            // Same last-match scan as the sub-function lookup, keyed on ParameterIDs and on the
            // Position string.
            bool isTrue = true;
            int iTemp;
            FPKDataCache.FPKParametersRow[] tempFPKParaRow;
            FPKDataCache.FPKParametersRow tempFPKParaRowFound, tempFPKParaRowSingel;

            tempFPKParaRowFound = null;

            // Get ParaRows from ParaID
            tempFPKParaRow = this.GetFPKParameterRowFromParaID(UseFPKDataCache, iParaID);
            iTemp = 0;
            if (iTemp < tempFPKParaRow.Length)
            {
                do
                {
                    tempFPKParaRowSingel = tempFPKParaRow[iTemp];
                    // Position is compared ordinally and case-sensitively, so "9" matches only "9"
                    // and not "09".
                    if (tempFPKParaRowSingel.Position.Equals(sPosition) == isTrue)
                    {
                        tempFPKParaRowFound = tempFPKParaRowSingel;
                    }
                    iTemp++;
                } while (iTemp < tempFPKParaRow.Length);
            }
            return tempFPKParaRowFound;
        }

        /// <summary>
        /// Gets the Parameter Rows from the DataCache by passing a ParaID
        /// </summary>
        /// <param name="UseFPKDataCache">The original DataCache</param>
        /// <param name="iParaID">The ParaID</param>
        /// <returns>Returns the matching FPKParametersRows</returns>
        private FPKDataCache.FPKParametersRow[] GetFPKParameterRowFromParaID(FPKDataCache UseFPKDataCache, int iParaID)
        {
            // Linear scan of FPKParameters by ParameterIDs. The loop bound uses the typed table's
            // Count, which equals Rows.Count. An empty array is returned when nothing matches.
            int i;
            ArrayList alTempFctRowList = new ArrayList();
            int iTemp = 0;
            FPKDataCache.FPKParametersRow[] tempFctRows;
            // The if around the do-while keeps an empty table from running the body.
            if (iTemp < UseFPKDataCache.FPKParameters.Count)
            {
                do
                {
                    FPKDataCache.FPKParametersRow tempFPKParaRow = (FPKDataCache.FPKParametersRow)UseFPKDataCache.FPKParameters.Rows[iTemp];
                    if (tempFPKParaRow.ParameterIDs == iParaID)
                    {
                        alTempFctRowList.Add(tempFPKParaRow);
                    }
                    iTemp++;
                } while (iTemp < UseFPKDataCache.FPKParameters.Count);
            }

            tempFctRows = new FPKDataCache.FPKParametersRow[alTempFctRowList.Count];

            i = 0;
            if (i < alTempFctRowList.Count)
            {
                do
                {
                    tempFctRows[i] = (FPKDataCache.FPKParametersRow)alTempFctRowList[i];
                    i++;
                } while (i < alTempFctRowList.Count);
            }
            return tempFctRows;
        }

        /// <summary>
        /// The ordinary DoWork method for reading functions and parameters from the database
        /// </summary>
        /// <param name="sender">The calling instance</param>
        /// <param name="e">The calling Event Arguments</param>
        private void backgroundWorker_FillFPKData_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and waits in 300 millisecond steps until
            // LoadDataSynchronization allows the load. The wait has no timeout and does not look
            // at CancellationPending.
            if (LoadDataSynchronization.IsLoadFPKDataAllowed() == false)
            {
                do
                {
                    System.Threading.Thread.Sleep(300);
                }
                while (LoadDataSynchronization.IsLoadFPKDataAllowed() == false);
            }

            // FPKFILLDATA_STARTED is raised on the worker thread, so its handlers must not touch
            // controls directly.
            DordeRixManagerEventArg arg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FPK_UC, OSM_EVENTREASON.FPKFILLDATA_STARTED);
            raise_DordeRixEvent(this, ref arg);
            // With FPK disabled nothing is loaded and e.Result stays null. The completion handler
            // then logs a fatal entry but otherwise finishes normally.
            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled)
            {
                // Load receives the worker for progress and cancellation, and e for the result.
                // The completion handler expects e.Result to be an ArrayList of
                // FPK_UserConfig_StandardRow.
                fpkActionSL.Load(backgroundWorker_FillFPKData, e);
            }
        }

        /// <summary>
        /// The ordinary ProgressChanged method for reading functions and parameters from the database
        /// </summary>
        /// <param name="sender">The calling instance</param>
        /// <param name="e">The calling Event Arguments</param>
        private void backgroundWorker_FillFPKData_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread. The hosting form must implement IStatusDisplayer, or the cast
            // throws.
            bool isTrue = true;

            IStatusDisplayer StatusText = (IStatusDisplayer)this.ParentForm;
            StatusText.SetStatusBarProgress(e.ProgressPercentage);
            // UserState must be a string array or a string. A null state makes GetType throw.
            if (e.UserState.GetType().IsArray == isTrue)
            {
                StatusText.SetStatusBarStateText((string[])e.UserState);
            }
            else
            {
                StatusText.SetStatusBarStateText((string)e.UserState);
            }

            // The action text is cleared on every progress report.
            StatusText.SetStatusBarActionText("");
        }

        /// <summary>
        /// The ordinary RunWorkerCompleted method for reading functions and parameters from the database
        /// </summary>
        /// <param name="sender">The calling instance</param>
        /// <param name="e">The calling Event Arguments</param>
        private void backgroundWorker_FillFPKData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LoggingHandler.Log("backgroundWorker_FillFPKData_RunWorkerCompleted started.", LOGCATEGORY.GUI, 0, LOGSEVERITY.DEFAULT);

            IStatusDisplayer StatusText = (IStatusDisplayer)this.ParentForm;

            // Result is read only after a finish with no error and no cancellation, because
            // reading RunWorkerCompletedEventArgs.Result throws in either of those cases.
            ArrayList alFPK_UserConfig_StandardRows = (e.Error == null && e.Cancelled == false) ? (ArrayList)e.Result : null;

            DataCacheFactoryFPKS dcfFPKS = DataCacheFactoryFPKS.GetDataCacheFactory();

            // Rows are added only when both the factory and the result exist. Otherwise, or when
            // the table is null, a fatal log entry is written and the method carries on.
            if (dcfFPKS != null && alFPK_UserConfig_StandardRows != null)
            {
                FPKDataCache.FPK_UserConfig_StandardDataTable tempDataTableFPK_UserConfig_Standard = dcfFPKS.GetFPK_UserConfig_StandardDataTable();

                if (tempDataTableFPK_UserConfig_Standard == null)
                {
                    LoggingHandler.Log("dataTable NULL.", LOGCATEGORY.GUI, 0, LOGSEVERITY.FATAL);
                }
                else
                {
                    foreach (FPKDataCache.FPK_UserConfig_StandardRow tempUserConfigRow in alFPK_UserConfig_StandardRows)
                    {
                        // Each row from the worker is added to the cache table that the grids
                        // read.
                        tempDataTableFPK_UserConfig_Standard.Rows.Add(tempUserConfigRow);
                    }
                }
            }
            else
            {
                LoggingHandler.Log("dcfFPKS / al NULL.", LOGCATEGORY.GUI, 0, LOGSEVERITY.FATAL);
            }

            // The ready flag is set whatever the outcome of the load.
            LoadDataSynchronization.SetLoadFPKDataReady(true);

            // Visibility and shift state are refreshed before AcceptChanges, so the grids see the
            // new rows first.
            UpdateAllControlSettings();          // ensure control contents are up to date

            // A cancelled run still accepts changes. Only an error leaves the cache rows in their
            // added or modified state.
            if (e.Error == null)
            {
                fpkDataCacheTables.AcceptChanges();
            }
            bool blCancelled;
            blCancelled = e.Cancelled;

            StatusText.SetStatusBarProgress(0);
            // Progress is reset first, then grids are re-enabled, and buttons too when permitted.
            SwitchToBusy(false);

            // FPKFILLDATA_COMPLETED is followed by DoneLastOwnAction, both raised on the UI
            // thread.
            DordeRixManagerEventArg myargDone1 = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FPK_UC, OSM_EVENTREASON.FPKFILLDATA_COMPLETED);
            raise_DordeRixEvent(this, ref myargDone1);

            DordeRixManagerEventArg myDoneEFCargDone = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FPK_UC, OSM_EVENTREASON.DoneLastOwnAction);
            raise_DordeRixEvent(this, ref myDoneEFCargDone);

            LoggingHandler.Log("backgroundWorker_FillFPKData_RunWorkerCompleted completed.", LOGCATEGORY.GUI, 0, LOGSEVERITY.DEFAULT);
        }

        /// <summary>
        /// Function to do the main work for the FPK saving on the phone
        /// </summary>
        /// <param name="sender">The object which triggered the event</param>
        /// <param name="e">Event Arguments recognised by sender</param>
        private void backgroundWorker_SaveFPKData_DoWork(object sender, DoWorkEventArgs e)
        {
            // The flag is turned into text only for the log entry.
            string tempThrowEvent;

            if (throwEventUpdate == true)
            {
                tempThrowEvent = "true";
            }
            else
            {
                tempThrowEvent = "false";
            }

            LoggingHandler.Log("backgroundWorker_SaveFPKData_DoWork - throwEventUpdate==" + tempThrowEvent, LOGCATEGORY.GUI, 0, LOGSEVERITY.DEFAULT);
            Exception exException = null;

            // Exceptions are logged and rethrown, so the completion handler sees the Error and
            // does not accept the changes.
            try
            {
                // raise event with Load
                if (throwEventUpdate == false)
                {
                    // With throwEventUpdate set, no start event is raised here.
                    DordeRixManagerEventArg arg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FPK_UC, OSM_EVENTREASON.UPDATE_STARTED);
                    raise_DordeRixEvent(this, ref arg);
                }

                // run thread
                if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled)
                {
                    // Save runs only with FPK enabled. Otherwise the worker finishes at once
                    // without error, and the completion accepts the cache changes.
                    fpkActionSL.Save(backgroundWorker_SaveFPKData, e);
                }
            }
            catch (Exception exp)
            {
                exException = exp;

                LoggingHandler.ExceptionLog(exException, EXCEPTIONPOLICY.DEFAULT);
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Function to update the main work for the FPK saving on the phone
        /// </summary>
        /// <param name="sender">The object which triggered the event</param>
        /// <param name="e">Event Arguments recognised by sender</param>
        private void backgroundWorker_SaveFPKData_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Same status bar update as the fill worker's progress handler, with the same
            // requirements on the form and on UserState.
            bool isTrue = true;

            IStatusDisplayer StatusText = (IStatusDisplayer)this.ParentForm;
            StatusText.SetStatusBarProgress(e.ProgressPercentage);
            if (e.UserState.GetType().IsArray == isTrue)
            {
                StatusText.SetStatusBarStateText((string[])e.UserState);
            }
            else
            {
                StatusText.SetStatusBarStateText((string)e.UserState);
            }

            StatusText.SetStatusBarActionText("");
        }

        /// <summary>
        /// Function to finish the main work for the FPK saving on the phone
        /// </summary>
        /// <param name="sender">The object which triggered the event</param>
        /// <param name="e">Event Arguments recognised by sender</param>
        private void backgroundWorker_SaveFPKData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LoggingHandler.Log("backgroundWorker_SaveFPKData_RunWorkerCompleted", LOGCATEGORY.GUI, 0, LOGSEVERITY.DEFAULT);

            IStatusDisplayer StatusText = (IStatusDisplayer)this.ParentForm;

            // Only a run without an error commits the rows. After a failure they keep their
            // pending state in the cache.
            if (e.Error == null)
            {
                fpkDataCacheTables.AcceptChanges();   // ensure GUI is not red anymore
            }
            bool blCancelled;
            blCancelled = e.Cancelled;

            StatusText.SetStatusBarProgress(0);
            // Re-enabling comes before any signal or event, so a thread released by the handle, or
            // a listener, finds the controls usable.
            SwitchToBusy(false);

            if (throwEventUpdate == true)
            {
                // Set releases one thread waiting on the auto-reset handle.
                fpkSavedBackgroundworkerFinished.Set();
            }

            // check if we shall send an event for the case we are running a special save command through an outside
            // update request event
            if (useUpdateEventExit && throwEventUpdate == true)
            {
                // The exit variant is raised only when both flags are set.
                DordeRixManagerEventArg arg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FPK_UC, OSM_EVENTREASON.UPDATE_COMPLETED_EXIT);
                raise_DordeRixEvent(this, ref arg);
            }

            // Outcomes: with useUpdateEventExit and throwEventUpdate both true, only
            // UPDATE_COMPLETED_EXIT is raised. With useUpdateEventExit true and throwEventUpdate
            // false, nothing is raised. With useUpdateEventExit false, UPDATE_COMPLETED and then
            // DoneLastOwnAction are raised, whatever throwEventUpdate is.
            if (useUpdateEventExit == false)
            {
                // raise ready event
                DordeRixManagerEventArg arg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FPK_UC, OSM_EVENTREASON.UPDATE_COMPLETED);
                raise_DordeRixEvent(this, ref arg);

                DordeRixManagerEventArg myDoneEFCargDone = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FPK_UC, OSM_EVENTREASON.DoneLastOwnAction);
                raise_DordeRixEvent(this, ref myDoneEFCargDone);
            }
        }

        /// <summary>
        /// Enables the main control and the save tool strip button
        /// </summary>
        /// <param name="enable">
        /// Inidicator when true is the main control enabled. If enable is false
        /// the main contoller and the toolstrip button is disabled.
        /// </param>
        public void EnableToolStripButtons(bool enable)
        {
            try
            {
                // The log entry is written on the calling thread, before any marshaling.
                LoggingHandler.Log("FPK EnableToolStripButtons " + Convert.ToString(enable), LOGCATEGORY.GUI, 0, LOGSEVERITY.DEFAULT);
                // From another thread, the work goes to EnableDisableToolStripSaveFPKButton
                // through a blocking Invoke, which repeats the body below on the UI thread.
                if (InvokeRequired)
                {
                    Object[] parameter = new Object[1];
                    parameter[0] = enable;
                    Invoke(new delegateOfTogglingToolStripButtons(EnableDisableToolStripSaveFPKButton), parameter);
                    return;
                }
                // The permission is stored before the buttons change, so later SwitchToBusy(false)
                // and CheckIfShiftIsActivated calls follow it.
                bButtonEnableAllowed = enable;
                toolStripButtonSaveFPK.Enabled = enable;
                // Enabling lets CheckIfShiftIsActivated decide about the shift button, which can
                // also force the normal view. Disabling turns the shift button off directly. The
                // grids are not touched.
                if (enable == true)
                {
                    CheckIfShiftIsActivated();
                }
                else
                {
                    toolStripButtonShiftFPK.Enabled = false;
                }
            }
            catch (Exception exp)
            {
                // Exception log start
                LoggingHandler.ExceptionLog(exp, EXCEPTIONPOLICY.DEFAULT);
            }
        }

        /// <summary>
        /// Helper function to enable the toolstrip button.Necessary in order to be able to use
        /// invoke
        /// </summary>
        /// <param name="obj">Sent boolean object typecasted into object</param>
        private void EnableDisableToolStripSaveFPKButton(Object obj)
        {
            // obj must be a boxed bool, or the casts throw.
            bool bEnabled = true;

            bButtonEnableAllowed = (bool)obj;
            toolStripButtonSaveFPK.Enabled = (bool)obj;
            if ((bool)obj == bEnabled)
            {
                CheckIfShiftIsActivated();
            }
            else
            {
                toolStripButtonShiftFPK.Enabled = false;
            }
        }

        /// <summary>
        /// Simulates a mixed filling of the FPK DataCache.
        /// It is currently used for not dependeny testing inside Visual Studio.
        /// </summary>
        private void HackInit()
        {
            // Adds functions with ids "0", "1", "2", "6", "18" and "31", then parameters,
            // sub-functions, selection lists, and one user configuration row per key id.
            fpkDataCacheTables.FPKFunctions.AddFPKFunctionsRow("0", "Fct0", "lab0", true, true);
            fpkDataCacheTables.FPKFunctions.AddFPKFunctionsRow("1", "Fct1", "lab1", true, false);
            fpkDataCacheTables.FPKFunctions.AddFPKFunctionsRow("2", "Fct2", "lab2", true, true);
            FPKDataCache.FPKFunctionsRow tempFunction;
            // ParameterID is not passed to AddFPKFunctionsRow, so the row is read back by id to
            // get the value the table gave it.
            tempFunction = this.GetFPKFunctionRowFromID(fpkDataCacheTables, "2");
            int functionParaIDs = tempFunction.ParameterID;
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(tempFunction.ParameterID, "0", "ParaText2_0", "False", "");
            fpkDataCacheTables.FPKFunctions.AddFPKFunctionsRow("6", "Fct6", "lab6", true, true);
            tempFunction = this.GetFPKFunctionRowFromID(fpkDataCacheTables, "6");
            functionParaIDs = tempFunction.ParameterID;
            FPKDataCache.FPKSubFunctionsRow tempSubFunction;
            // Function "6" gets three sub-functions, each followed by a parameter row keyed on
            // that sub-function's own ParameterID.
            fpkDataCacheTables.FPKSubFunctions.AddFPKSubFunctionsRow(tempFunction, "0", "Sub6_0", "lab6_0", "Forward");
            // The new sub-function is found through the function's parameter id and its
            // sub-function id.
            tempSubFunction = this.GetFPKSubFunctionRowFromParaIDSub(fpkDataCacheTables, functionParaIDs, "0");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(tempSubFunction.ParameterID, "0", "Para6_0", "False", "");
            fpkDataCacheTables.FPKSubFunctions.AddFPKSubFunctionsRow(tempFunction, "1", "Sub6_1", "lab6_1", "Forward");
            tempSubFunction = this.GetFPKSubFunctionRowFromParaIDSub(fpkDataCacheTables, functionParaIDs, "1");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(tempSubFunction.ParameterID, "1", "Para6_1", "False", "DefDataPara6_1");
            fpkDataCacheTables.FPKSubFunctions.AddFPKSubFunctionsRow(tempFunction, "2", "Sub6_2", "lab6_2", "Forward");
            tempSubFunction = this.GetFPKSubFunctionRowFromParaIDSub(fpkDataCacheTables, functionParaIDs, "2");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(tempSubFunction.ParameterID, "2", "Para6_2", "False", "DefDataPara6_2");
            // Function "18" is named Shift; key rows 108, 308 and 508 are bound to it below.
            const string FPK_SHIFT = "Shift";
            fpkDataCacheTables.FPKFunctions.AddFPKFunctionsRow("18", FPK_SHIFT, FPK_SHIFT, false, true);
            fpkDataCacheTables.FPKFunctions.AddFPKFunctionsRow("31", "Fct31", "lab31", true, true);
            tempFunction = this.GetFPKFunctionRowFromID(fpkDataCacheTables, "31");
            // Function "31" gets sixteen parameters at positions "0" to "15". Positions "9" and
            // "10" get selection lists of four and three entries.
            int fct8ParaID = tempFunction.ParameterID;
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "0", "ParaText31_0", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "1", "ParaText31_1", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "2", "ParaText31_2", "False", "DefDataParaText29_2");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "3", "ParaText31_3", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "4", "ParaText31_4", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "5", "ParaText31_5", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "6", "ParaText31_6", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "7", "ParaText31_7", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "8", "ParaText31_8", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "9", "ParaCombo31_9", "False", "");
            // The combo parameter is looked up by parameter id and position, so its selection
            // entries attach to the row just added.
            FPKDataCache.FPKParametersRow tempParaSelCombo = this.GetFPKParameterRowFromParaIDPos(fpkDataCacheTables, fct8ParaID, "9");
            fpkDataCacheTables.FPKParameterSelList.AddFPKParameterSelListRow(tempParaSelCombo, "Data31_9_0", "DisplayData31_9_0");
            fpkDataCacheTables.FPKParameterSelList.AddFPKParameterSelListRow(tempParaSelCombo, "Data31_9_1", "DisplayData31_9_1");
            fpkDataCacheTables.FPKParameterSelList.AddFPKParameterSelListRow(tempParaSelCombo, "Data31_9_2", "DisplayData31_9_2");
            fpkDataCacheTables.FPKParameterSelList.AddFPKParameterSelListRow(tempParaSelCombo, "Data31_9_3", "DisplayData31_9_3");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "10", "ParaCombo31_10", "False", "");
            tempParaSelCombo = this.GetFPKParameterRowFromParaIDPos(fpkDataCacheTables, fct8ParaID, "10");
            fpkDataCacheTables.FPKParameterSelList.AddFPKParameterSelListRow(tempParaSelCombo, "Data31_10_0", "DisplayData31_10_0");
            fpkDataCacheTables.FPKParameterSelList.AddFPKParameterSelListRow(tempParaSelCombo, "Data31_10_1", "DisplayData31_10_0");
            fpkDataCacheTables.FPKParameterSelList.AddFPKParameterSelListRow(tempParaSelCombo, "Data31_10_2", "DisplayData31_10_0");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "11", "ParaText31_11", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "12", "ParaText31_12", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "13", "ParaText31_13", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "14", "ParaText31_14", "False", "");
            fpkDataCacheTables.FPKParameters.AddFPKParametersRow(fct8ParaID, "15", "ParaText31_15", "False", "");

            // The same empty string fills every unused value column of the key rows.
            string emptyString;
            // Add FPK_UserConfig_Standardrows
            emptyString = "";
            // Key rows follow for ids 100 to 108, 200 to 208, 300 to 308, 400 to 408, 500 to 508
            // and 600 to 608. The extender grids filtered above 308, 408, 508 and 608 therefore
            // get no row. Rows 100, 300 and 500 pass "1" as the first value after the function
            // row.
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("100", "FPK 1", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "6"), "1", emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("101", "FPK 2", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "31"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("102", "FPK 3", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("103", "FPK 4", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            // Key 104 is bound to function "6" with its boolean flag set.
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("104", "FPK 5", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "6"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("105", "FPK 6", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("106", "FPK 7", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("107", "FPK 8", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            // Key 108 is bound to function "18". A grid reporting 108 with a shift function marks
            // the shift grid reporting 208 in CheckIfShiftIsActivated.
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("108", "FPK 9", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "18"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            // Shift key rows for the main page: 201 uses function "1" and the others use function
            // "0".
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("200", "Shift-FPK 1", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("201", "Shift-FPK 2", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "1"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("202", "Shift-FPK 3", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("203", "Shift-FPK 4", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("204", "Shift-FPK 5", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("205", "Shift-FPK 6", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("206", "Shift-FPK 7", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("207", "Shift-FPK 8", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("208", "Shift-FPK 9", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            // Same pattern for the first extender page, ids 300 to 308.
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("300", "FPK 1", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "6"), "1", emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("301", "FPK 2", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "31"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("302", "FPK 3", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("303", "FPK 4", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("304", "FPK 5", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "6"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("305", "FPK 6", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("306", "FPK 7", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("307", "FPK 8", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            // Key 308 is bound to function "18" like 108.
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("308", "FPK 9", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "18"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            // Shift rows 400 to 408 for the first extender page.
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("400", "Shift-FPK 1", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("401", "Shift-FPK 2", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "1"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("402", "Shift-FPK 3", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("403", "Shift-FPK 4", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("404", "Shift-FPK 5", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("405", "Shift-FPK 6", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("406", "Shift-FPK 7", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("407", "Shift-FPK 8", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("408", "Shift-FPK 9", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            // Second extender page, ids 500 to 508.
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("500", "FPK 1", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "6"), "1", emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("501", "FPK 2", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "31"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("502", "FPK 3", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("503", "FPK 4", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("504", "FPK 5", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "6"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("505", "FPK 6", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("506", "FPK 7", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("507", "FPK 8", "", false
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("508", "FPK 9", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "18"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            // Shift rows 600 to 608 for the second extender page.
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("600", "Shift-FPK 1", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("601", "Shift-FPK 2", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "1"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("602", "Shift-FPK 3", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("603", "Shift-FPK 4", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("604", "Shift-FPK 5", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("605", "Shift-FPK 6", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("606", "Shift-FPK 7", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("607", "Shift-FPK 8", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
            emptyString = "";
            fpkDataCacheTables.FPK_UserConfig_Standard.AddFPK_UserConfig_StandardRow("608", "Shift-FPK 9", "", true
            , this.GetFPKFunctionRowFromID(fpkDataCacheTables, "0"), emptyString, emptyString, emptyString, emptyString, emptyString, emptyString,
            emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString, emptyString);
        }
    }
}
