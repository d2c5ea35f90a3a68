using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using OperaPhoneManager;
using OperaPhoneManagerGUILib;
using PhoneCommunicationManager;
using SolbeTix;
using Xunit;

/// <summary>
/// The main window as the program starts it, on the tests' one UI thread (UiThread), over the
/// service and the phone stand-in of LayerFixture, with its phone book loaded from the phone.
/// </summary>
public class MainWindowFixture : IDisposable
{
    public readonly LayerFixture Layer;
    public OperaForm Form;
    public PhoneBookUserControl Panel;

    public MainWindowFixture()
    {
        Layer = new LayerFixture();
        try
        {
            if (!Layer.Started)
                throw new InvalidOperationException("service layer did not start: " + StartupSL.GetLastErrorMessage());
            // The panels load in turn as at a program start (an earlier window left them ready).
            LoadDataSynchronization.SetLoadPhonebookDataReady(false);
            LoadDataSynchronization.SetLoadFPKDataReady(false);
            LoadDataSynchronization.SetLoadScreensaverTransDataReady(false);
            LoadDataSynchronization.SetLoadMusicTransDataReady(false);
            LoadDataSynchronization.SetLoadRingtoneTransDataReady(false);
            UiThread.Claim();
            Form = UiThread.Invoke(delegate
            {
                OperaForm form = new OperaForm();
                form.Show();
                return form;
            });
            Panel = (PhoneBookUserControl)Field(Form, "phoneBookUserControlObj");
            DateTime end = DateTime.Now.AddSeconds(90);
            while (Call(delegate { return DataCacheFactory.GetDataCacheFactory() == null || DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().Count == 0; }))
            {
                Assert.True(DateTime.Now < end, "phone book not loaded");
                Thread.Sleep(200);
            }
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    public static object Field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    public T Call<T>(Func<T> f)
    {
        return (T)Form.Invoke(f);
    }

    public void Do(Action a)
    {
        Form.Invoke(a);
    }

    /// <summary>Runs start on the UI thread and waits for panel to raise reason.</summary>
    public void RunAndWaitFor(Control panel, OSM_EVENTREASON reason, Action start)
    {
        using (ManualResetEvent raised = new ManualResetEvent(false))
        {
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler =
                delegate (object sender, ref DordeRixManagerEventArg e) { if (e.EventReason == reason) raised.Set(); };
            EventInfo ev = panel.GetType().GetEvent("DordeRixEvent");
            ev.AddEventHandler(panel, handler);
            try
            {
                Do(start);
                Assert.True(raised.WaitOne(120000), "no " + reason);
            }
            finally
            {
                ev.RemoveEventHandler(panel, handler);
            }
        }
    }

    /// <summary>
    /// The window goes without its exit questions, as when the program ends; the UI thread stays.
    /// </summary>
    public void Dispose()
    {
        if (Form != null)
            UiThread.Invoke(delegate { Form.Dispose(); });
        Layer.Dispose();
    }
}

/// <summary>
/// The programmable keys panel of the main window, against the service and the phone stand-in
/// (its keys 100-108, shifted 200-208; function 1 dials a number, 18 is the shift key).
/// </summary>
public class FpksTests : IClassFixture<MainWindowFixture>
{
    private readonly MainWindowFixture w;
    private readonly FPKSUserControl panel;

    public FpksTests(MainWindowFixture fixture)
    {
        w = fixture;
        panel = (FPKSUserControl)MainWindowFixture.Field(w.Form, "fpksUserControlObj");
        if (DataCacheFactoryFPKS.GetDataCacheFactory().GetFPK_UserConfig_StandardDataTable().Count == 0)
            w.RunAndWaitFor(panel, OSM_EVENTREASON.FPKFILLDATA_COMPLETED,
                delegate { ((ToolStripButton)MainWindowFixture.Field(w.Form, "toolStripButtonPhoneBookFpks")).PerformClick(); });
    }

    /// <summary>The grid of a key, e.g. "FPK2" (key 101) or "FPK_Shift2" (key 201).</summary>
    internal static DataGridView Grid(FPKSUserControl panel, string key)
    {
        return (DataGridView)((FPKDataGridViewControl)MainWindowFixture.Field(panel, "fpkDataGridViewControl_" + key)).Controls[0];
    }

    /// <summary>
    /// Sets a key as the user does: chooses the function in the list (the cell takes what its
    /// editing control hands back), then types label and first parameter.
    /// </summary>
    internal static void SetKey(MainWindowFixture w, FPKSUserControl panel, string key, string functionId, string label, string parameter)
    {
        DataGridView grid = Grid(panel, key);
        w.Do(delegate
        {
            grid.CurrentCell = grid.Rows[0].Cells[1];
            object item = null;
            foreach (object i in ((DataGridViewComboBoxCell)grid.CurrentCell).Items)
                if ((string)i.GetType().GetField("Value").GetValue(i) == functionId)
                    item = i;
            Assert.NotNull(item);
            grid.BeginEdit(true);
            // What a click into the list does.
            ComboBox list = (ComboBox)grid.EditingControl;
            list.SelectedItem = item;
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { EventArgs.Empty });
        });
        w.Do(delegate { grid.CurrentCell = grid.Rows[0].Cells[0]; });
        Type(w, grid, 1, label);
        Type(w, grid, 2, parameter);
    }

    private static void Type(MainWindowFixture w, DataGridView grid, int line, string text)
    {
        if (text == null)
            return;
        w.Do(delegate
        {
            grid.CurrentCell = grid.Rows[line].Cells[1];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
        });
        w.Do(delegate { grid.CurrentCell = grid.Rows[0].Cells[0]; });
    }

    internal static XmlElement PhoneKey(LayerFixture layer, string key)
    {
        XmlDocument phone = new XmlDocument();
        phone.LoadXml(layer.PhoneState());
        return (XmlElement)phone.SelectSingleNode("/phone/fpks/fpk[key='" + key + "']");
    }

    internal static FPKDataCache.FPK_UserConfig_StandardRow CachedKey(string key)
    {
        return DataCacheFactoryFPKS.GetDataCacheFactory().GetRowFromFPK_UserConfig_StandardTableWithFPK_ID(key)[0];
    }

    [Fact]
    public void KeysEditedInThePanelAreSavedReadBackAndDeleted()
    {
        w.Do(delegate { Assert.Equal("0", CachedKey("101").Fct_ID); });
        SetKey(w, panel, "FPK1", "18", null, null);
        SetKey(w, panel, "FPK2", "1", "Anna", "3002");
        SetKey(w, panel, "FPK_Shift2", "1", "Bob", "3003");
        w.RunAndWaitFor(panel, OSM_EVENTREASON.UPDATE_COMPLETED,
            delegate { ((ToolStripButton)MainWindowFixture.Field(panel, "toolStripButtonSaveFPK")).PerformClick(); });

        Assert.Equal("18", PhoneKey(w.Layer, "100")["functionid"].InnerText);
        XmlElement key = PhoneKey(w.Layer, "101");
        Assert.Equal("1", key["functionid"].InnerText);
        Assert.Equal("Anna", key["label"].InnerText);
        Assert.Equal("3002", key.SelectSingleNode("fctattributelist/fctattribute/@value").Value);
        // The shifted layer of the same key keeps its own value.
        Assert.Equal("3003", PhoneKey(w.Layer, "201").SelectSingleNode("fctattributelist/fctattribute/@value").Value);

        // Read back from the phone into an empty cache.
        w.RunAndWaitFor(panel, OSM_EVENTREASON.FPKFILLDATA_COMPLETED, delegate
        {
            DataCacheFactoryFPKS.GetDataCacheFactory().ClearDataSet();
            panel.LoadForAutoSynchronization();
        });
        w.Do(delegate
        {
            Assert.Equal("Anna", CachedKey("101").FPK_Label);
            Assert.Equal("3002", CachedKey("101").Parameter01);
            Assert.Equal("3003", CachedKey("201").Parameter01);
            Assert.Equal("3002", Grid(panel, "FPK2").Rows[2].Cells[1].Value);
            Assert.True(((FPKDataGridViewControl)MainWindowFixture.Field(panel, "fpkDataGridViewControl_FPK1")).IsFunctionDataShift());
            // The shifted twin of the shift key cannot be given a function.
            Assert.True(((FPKDataGridViewControl)MainWindowFixture.Field(panel, "fpkDataGridViewControl_FPK_Shift1")).ShiftedShift);
            Assert.True(Grid(panel, "FPK_Shift1").Columns[1].ReadOnly);
        });

        BackgroundWorker worker = new BackgroundWorker();
        worker.WorkerReportsProgress = true;
        worker.WorkerSupportsCancellation = true;
        Assert.True(StartupSL._FPKSConsistencyChecker.DeleteAllFPKSFromPhone(worker, new DoWorkEventArgs(null)));
        foreach (string k in new[] { "100", "101", "201" })
            Assert.Equal("0", PhoneKey(w.Layer, k)["functionid"].InnerText);
    }

    /// <summary>
    /// A shifted key is not given a function the shifted layer does not allow (the shift function):
    /// the grid keeps the key as it was, nothing counts as changed and nothing reaches the phone.
    /// </summary>
    [Fact]
    public void AShiftedKeyRefusesTheShiftFunction()
    {
        string before = w.Layer.PhoneState();
        w.Do(delegate
        {
            string old = CachedKey("203").Fct_ID;
            DataGridViewComboBoxCell function = (DataGridViewComboBoxCell)Grid(panel, "FPK_Shift4").Rows[0].Cells[1];
            foreach (object i in function.Items)
                Assert.NotEqual("18", (string)i.GetType().GetField("Value").GetValue(i));
            ConstructorInfo make = function.Items[0].GetType().GetConstructor(new[] { typeof(string), typeof(string) });
            function.Value = make.Invoke(new object[] { "18", "Shift" });
            Assert.Equal(old, CachedKey("203").Fct_ID);
            Assert.Null(DataCacheFactoryFPKS.GetDataCacheFactory().GetModifiedInUserConfig_StandardDataTable());
        });
        w.RunAndWaitFor(panel, OSM_EVENTREASON.UPDATE_COMPLETED,
            delegate { ((ToolStripButton)MainWindowFixture.Field(panel, "toolStripButtonSaveFPK")).PerformClick(); });
        Assert.Equal(before, w.Layer.PhoneState());
    }
}
