using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using OperaPhoneManagerGUILib;
using OsmRegistry;
using PhoneCommunicationManager;
using SolbeTix;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

/// <summary>
/// Starts the phone stand-in and the service, then OperaPhoneManager.exe's own Main on a UI
/// thread of this process, as `mono OperaPhoneManager.exe` does.
/// </summary>
public class WindowFixture : IDisposable
{
    public readonly string PhoneFolder = Path.Combine(Path.GetTempPath(), "windowtest_" + Guid.NewGuid().ToString("N"));
    public Form Window;
    public Thread UiThread;
    private readonly List<Process> processes = new List<Process>();

    public WindowFixture()
    {
        string root = LayerFixture.RepositoryRoot();
        int port = LayerFixture.FreePort(), httpPort = LayerFixture.FreePort();
        Registry.setValue("PhoneAddress", "127.0.0.1", RegistrySection.OSM_COMMUNICATION);
        Registry.setDwordValue("PhonePort", port, RegistrySection.OSM_COMMUNICATION);
        Registry.setDwordValue("PhoneHttpPort", httpPort, RegistrySection.OSM_COMMUNICATION);
        Registry.setValue("Culture", "en-GB", RegistrySection.DORDERIX);
        // The Outlook stand-in keeps its contacts in a fresh folder of this run.
        Environment.SetEnvironmentVariable("OUTLOOK_STANDIN_DIR", Path.Combine(PhoneFolder, "outlook"));
        // No sync direction left over from an earlier run (the sync tests choose one).
        Registry.setDwordValue("Last synchronize", 0, RegistrySection.PhoneBookMaintenance);
        processes.Add(LayerFixture.StartMono(Path.Combine(root, "stubs", "Phone"), "PhoneStub.exe", "--port " + port + " --http-port " + httpPort + " --capacity 4194304 --data \"" + PhoneFolder + "\"", null));
        LayerFixture.WaitForPort(port);
        using (ManualResetEvent running = new ManualResetEvent(false))
        {
            processes.Add(LayerFixture.StartMono(Path.Combine(root, "DordeRixConnectionService"), "DordeRixConnectionService.exe", "", running));
            running.WaitOne(30000);
        }

        // The layer signs with the certificate of the user's store: import it there, as the README does.
        string pfx = Path.Combine(root, "PhoneCommunicationManager", "resources", "DordeRixManager.pfx");
        foreach (string command in new[] { "-add", "-importKey" })
            Process.Start(new ProcessStartInfo("certmgr", command + " -c -p fc2959831c46c4aa96f2778c My \"" + pfx + "\"") { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
        // Run as the entry assembly, as the exe starts.
        string exe = typeof(OperaPhoneManager.OperaForm).Assembly.FullName;
        UiThread = new Thread(() => AppDomain.CurrentDomain.ExecuteAssemblyByName(exe));
        UiThread.SetApartmentState(ApartmentState.STA);
        UiThread.IsBackground = true;
        UiThread.Start();
        Window = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is OperaPhoneManager.OperaForm && f.Visible), 60);
        // The panels are put in when the window has loaded.
        Panel host = Field<Panel>(Window, "controlHostPanel");
        WaitFor(() => (bool)OnUi(() => host.Controls.Count == 9) ? host : null, 30);
    }

    public static T WaitFor<T>(Func<T> get, int seconds) where T : class
    {
        for (int i = 0; i < seconds * 10; i++)
        {
            T value = null;
            try { value = get(); } catch (InvalidOperationException) { }
            if (value != null) return value;
            Thread.Sleep(100);
        }
        return null;
    }

    public object OnUi(Func<object> action)
    {
        return Window.Invoke(action);
    }

    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    public void Dispose()
    {
        if (UiThread.IsAlive && Window != null && !Window.IsDisposed)
            Window.BeginInvoke(new MethodInvoker(Application.Exit));
        UiThread.Join(10000);
        foreach (Process p in processes)
            LayerFixture.Stop(p);
        try { Directory.Delete(PhoneFolder, true); } catch (IOException) { }
    }
}

/// <summary>Runs the tests of a class in the order of their names (the exit comes last).</summary>
public class ByNameOrderer : ITestCaseOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
    {
        return testCases.OrderBy(t => t.TestMethod.Method.Name);
    }
}

[TestCaseOrderer("ByNameOrderer", "Window.Tests")]
public class WindowTests : IClassFixture<WindowFixture>
{
    private readonly WindowFixture app;

    public WindowTests(WindowFixture app)
    {
        this.app = app;
    }

    [Fact]
    public void A_StartOpensTheConnectedWindowWithItsPanels()
    {
        Assert.NotNull(app.Window);
        Assert.True(StartupSL._ConnectionControllerInstance.IsConnectedToSL());
        Assert.True(StartupSL._ConnectionControllerInstance.IsConnectedToPhone());
        Panel host = WindowFixture.Field<Panel>(app.Window, "controlHostPanel");
        string[] panels = (string[])app.OnUi(() => host.Controls.Cast<Control>().Select(c => c.GetType().Name).ToArray());
        Assert.Contains("PhoneBookUserControl", panels);
        Assert.Contains("BackupRestoreUserControl", panels);
        Assert.Contains("FPKSUserControl", panels);
        Assert.Contains("ScreensaverTransferUserControl", panels);
        Assert.Equal(9, panels.Length);
        // The signing key is not in the exe.
        Assert.DoesNotContain(app.Window.GetType().Assembly.GetManifestResourceNames(), name => name.Contains("Certificate"));
    }

    [Fact]
    public void B_MemoryGaugeShowsWhatThePhoneReports()
    {
        // The stand-in reports its capacity (4 MB) and the bytes its files take (none yet).
        ToolStripStatusLabel label = WindowFixture.Field<ToolStripStatusLabel>(app.Window, "toolStripStatusLabelPhoneSpace");
        string text = WindowFixture.WaitFor(() => (string)app.OnUi(() => label.Text.Contains("4096 k") ? label.Text : null), 30);
        Assert.Equal("0 k / 4096 k", text);
    }

    [Fact]
    public void C_RecordingsAndSharingPanelsOpenFromTheToolBar()
    {
        foreach (string button in new[] { "toolStripButtonManageRecordings", "toolStripButtonResourceSharing" })
        {
            ToolStripButton b = WindowFixture.Field<ToolStripButton>(app.Window, button);
            app.OnUi(() => { b.PerformClick(); return null; });
            Panel host = WindowFixture.Field<Panel>(app.Window, "controlHostPanel");
            string visible = (string)app.OnUi(() => host.Controls.Cast<Control>().Single(c => c.Visible).GetType().Name);
            Assert.Equal(button == "toolStripButtonManageRecordings" ? "ManageRecordingsUserControl" : "RessourceSharingUserControl", visible);
        }
        // Leaving resource sharing gives the other views back.
        ToolStripButton sharing = WindowFixture.Field<ToolStripButton>(app.Window, "toolStripButtonResourceSharing");
        app.OnUi(() => { sharing.PerformClick(); return null; });
        Assert.False((bool)app.OnUi(() => app.Window.TopMost));
        // Ctrl+F8 opens the phone settings only in expert mode (after the admin password).
        PhoneSettingsUserControl settings = WindowFixture.Field<PhoneSettingsUserControl>(app.Window, "phoneSettingsUserControlObj");
        ToolStrip views = WindowFixture.Field<ToolStrip>(app.Window, "toolStripTop");
        Assert.NotNull(WindowFixture.WaitFor(() => !StillLoading() && (bool)app.OnUi(() => views.Enabled) ? "" : null, 60));
        app.OnUi(() => typeof(OperaPhoneManager.OperaForm).GetMethod("OperaForm_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(app.Window, new object[] { app.Window, new KeyEventArgs(Keys.Control | Keys.F8) }));
        Assert.False((bool)app.OnUi(() => settings.Visible));
    }

    [Fact]
    public void D_AboutBoxShowsTheAssemblyAttributes()
    {
        ToolStripMenuItem about = WindowFixture.Field<ToolStripMenuItem>(app.Window, "aboutToolStripMenuItem");
        app.OnUi(() => { about.PerformClick(); return null; });
        Form box = WindowFixture.WaitFor(() => (Form)app.OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "aboutBox")), 10);
        Assert.NotNull(box);
        string text = (string)app.OnUi(() => string.Join("\n", box.Controls.Cast<Control>().Select(c => c.Text)) + box.Text);
        Assert.Contains("DordeRix Phone Manager", text);
        Assert.Contains("V1 R0.0.0", text);
        Assert.Contains("Copyright (C) DordeRix", text);
        app.OnUi(() => { box.Close(); return null; });
    }

    [Fact]
    public void E_HelpMenuOpensTheHelpFileAndTheLanguageIsTheSetting()
    {
        // Mono opens help with the viewer that MONO_HELP_VIEWER names: here one that notes what it got.
        string note = Path.Combine(app.PhoneFolder, "help.txt");
        string viewer = Path.Combine(app.PhoneFolder, "viewer.sh");
        File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" > " + note + "\n");
        Process.Start("chmod", "+x " + viewer).WaitForExit();
        Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
        ToolStripMenuItem help = WindowFixture.Field<ToolStripMenuItem>(app.Window, "helpstartToolStripMenuItem");
        app.OnUi(() => { help.PerformClick(); return null; });
        string called = WindowFixture.WaitFor(() => File.Exists(note) ? File.ReadAllText(note) : null, 10);
        Assert.Contains("help/OperaPhoneManager.html", called);
        Assert.True(File.Exists(called.Trim()));
        // F1 in the keys panel opens that panel's help page.
        File.Delete(note);
        ToolStripButton keys = WindowFixture.Field<ToolStripButton>(app.Window, "toolStripButtonPhoneBookFpks");
        FPKSUserControl panel = WindowFixture.Field<FPKSUserControl>(app.Window, "fpksUserControlObj");
        app.OnUi(() =>
        {
            keys.PerformClick();
            WindowFixture.Field<FPKDataGridViewControl>(panel, "fpkDataGridViewControl_FPK1").Controls[0].Focus();
            typeof(OperaPhoneManager.OperaForm).GetMethod("OperaForm_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(app.Window, new object[] { app.Window, new KeyEventArgs(Keys.F1) });
            return null;
        });
        called = WindowFixture.WaitFor(() => File.Exists(note) ? File.ReadAllText(note) : null, 10);
        Assert.EndsWith("help/c0219.html", called.Trim());
        Assert.True(File.Exists(called.Trim()));
        // The window's language (applied to its thread when it shows texts) is the Culture setting.
        Assert.Equal("en-GB", WindowFixture.Field<string>(app.Window, "sDialogCulture"));
    }

    private bool StillLoading()
    {
        SolbeTix.OSM_BACKGROUNDWORKER_ISBUSY busy = new SolbeTix.OSM_BACKGROUNDWORKER_ISBUSY();
        foreach (string name in new[] { "phoneBookUserControlObj", "fpksUserControlObj", "phoneSettingsUserControlObj" })
        {
            object panel = WindowFixture.Field<object>(app.Window, name);
            object[] args = { busy };
            app.OnUi(() => panel.GetType().GetMethod("CheckChangesBeforeExit").Invoke(panel, args));
            busy = (SolbeTix.OSM_BACKGROUNDWORKER_ISBUSY)args[0];
            if (busy.FILLDATA) return true;
        }
        return !OperaPhoneManagerGUILib.LoadDataSynchronization.IsLoadAllDataFinished();
    }

    // Outlook sync (job W5) through the phone book panel's synchronise split button.

    private string OutlookContacts
    {
        get { return Path.Combine(app.PhoneFolder, "outlook", "Contacts"); }
    }

    private void PutContact(string entryId, params object[] content)
    {
        Directory.CreateDirectory(OutlookContacts);
        new XElement("ContactItem", content).Save(Path.Combine(OutlookContacts, entryId + ".xml"));
    }

    private XElement Contact(string lastName)
    {
        return Directory.GetFiles(OutlookContacts, "*.xml").Select(XElement.Load).SingleOrDefault(c => (string)c.Element("LastName") == lastName);
    }

    // The phone book entries the phone stand-in has stored.
    private XElement PhoneEntry(string surname)
    {
        XElement state = WindowFixture.WaitFor(() => XElement.Load(Path.Combine(app.PhoneFolder, "data", "phone.xml")), 10);
        return state.Descendants("phonebook").Elements("Entry").SingleOrDefault(e => (string)e.Element("Surname") == surname);
    }

    private PhoneBookUserControl PhoneBook
    {
        get { return WindowFixture.Field<PhoneBookUserControl>(app.Window, "phoneBookUserControlObj"); }
    }

    // Clicks a drop-down item of the synchronise split button (or the button itself, or another
    // button of the panel, when item is null) when the panel is idle, and waits for the panel to
    // raise until.
    private void Synchronise(string item, OSM_EVENTREASON until, string buttonName = "toolStripSplitButtonSynchronize")
    {
        ToolStripItem button = WindowFixture.Field<ToolStripItem>(PhoneBook, buttonName);
        Assert.NotNull(WindowFixture.WaitFor(() => (bool)app.OnUi(() => button.Enabled) && !StillLoading() ? "" : null, 60));
        using (ManualResetEvent raised = new ManualResetEvent(false))
        {
            string seen = "";
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler =
                delegate (object sender, ref DordeRixManagerEventArg e) { seen += e.EventReason + " "; if (e.EventReason == until) raised.Set(); };
            PhoneBook.DordeRixEvent += handler;
            try
            {
                app.OnUi(() =>
                {
                    if (item != null) ((ToolStripSplitButton)button).DropDownItems[item].PerformClick();
                    else if (button is ToolStripSplitButton) ((ToolStripSplitButton)button).PerformButtonClick();
                    else button.PerformClick();
                    return null;
                });
                Assert.True(raised.WaitOne(60000), "no " + until + ", only: " + seen);
            }
            finally
            {
                PhoneBook.DordeRixEvent -= handler;
            }
        }
    }

    private void EditPhoneBookRow(string lastName, string column, string value)
    {
        app.OnUi(() =>
        {
            BindingSource rows = WindowFixture.Field<BindingSource>(PhoneBook, "phoneBookMaintenanceTableBindingSource");
            System.Data.DataRowView row = rows.Cast<System.Data.DataRowView>().Single(r => (string)r["LastName"] == lastName);
            row[column] = value;
            row.EndEdit();
            rows.EndEdit();
            return null;
        });
    }

    [Fact]
    public void F_OutlookToPhoneBringsTwoContactsToThePhone()
    {
        PutContact("alpha", new XElement("LastName", "Alpha"), new XElement("FirstName", "Ada"), new XElement("BusinessTelephoneNumber", "3001"));
        PutContact("beta", new XElement("LastName", "Beta"), new XElement("FirstName", "Bob"), new XElement("MobileTelephoneNumber", "3002"),
            new XElement("CompanyName", "ACME"));
        // Outlook to phone ends with the phone book saved to the phone.
        Synchronise("toolStripMenuItemSynchO2P", OSM_EVENTREASON.UPDATE_COMPLETED);
        XElement alpha = PhoneEntry("Alpha"), beta = PhoneEntry("Beta");
        Assert.Equal("Ada", (string)alpha.Element("Firstname"));
        Assert.Equal("3001", (string)alpha.Element("Office"));
        Assert.Equal("3002", (string)beta.Element("Mobile"));
        Assert.Equal("ACME", (string)beta.Element("Company"));
        // The contacts get the IDs the phone gave their entries.
        Assert.Equal((string)alpha.Element("UniqueID"),
            Contact("Alpha").Elements("UserProperty").Single(p => (string)p.Attribute("Name") == "UniqueId").Value);
    }

    [Fact]
    public void G_PhoneToOutlookBringsANewPhoneEntryToOutlook()
    {
        app.OnUi(() =>
        {
            System.Data.DataTable table = DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable();
            System.Data.DataRow added = table.NewRow();
            added["LastName"] = "Gamma";
            added["FirstName"] = "Gil";
            added["Business1"] = "3004";
            added["DefDialImageId"] = "B1";
            table.Rows.Add(added);
            return null;
        });
        // Phone to Outlook saves the phone book to the phone first, then writes Outlook.
        Synchronise("toolStripMenuItemSynchP2O", OSM_EVENTREASON.SYNC_COMPLETED);
        XElement gamma = Contact("Gamma");
        Assert.NotNull(gamma);
        Assert.Equal("Gil", (string)gamma.Element("FirstName"));
        Assert.Equal("3004", (string)gamma.Element("BusinessTelephoneNumber"));
        Assert.Equal(MailSynch.CommonMailSynch.SIEMENS_PHONE_BOOK_ENTRY, (string)gamma.Element("Categories"));
        Assert.NotNull(PhoneEntry("Gamma"));
        // The contacts that are on the phone stay in Outlook.
        Assert.NotNull(Contact("Alpha"));
        Assert.NotNull(Contact("Beta"));
    }

    [Fact]
    public void H_ContactChangedOnBothSidesTakesOutlooksValueWhenSyncingToThePhone()
    {
        // Alpha's business number is changed in Outlook and (not yet saved) on the phone book.
        string file = Directory.GetFiles(OutlookContacts, "*.xml").Single(f => (string)XElement.Load(f).Element("LastName") == "Alpha");
        XElement alpha = XElement.Load(file);
        alpha.Element("BusinessTelephoneNumber").Value = "3111";
        alpha.Save(file);
        EditPhoneBookRow("Alpha", "Business1", "3222");
        // Outlook to phone finds the entry by its unique ID (EQUID_EQKEY) and overwrites the
        // phone's row with the Outlook contact: Outlook wins.
        Synchronise("toolStripMenuItemSynchO2P", OSM_EVENTREASON.UPDATE_COMPLETED);
        Assert.Equal("3111", (string)PhoneEntry("Alpha").Element("Office"));
        Assert.Equal("3111", (string)Contact("Alpha").Element("BusinessTelephoneNumber"));
        // Gamma, which came from the phone, is in Outlook and so stays on the phone.
        Assert.NotNull(PhoneEntry("Gamma"));
    }

    [Fact]
    public void I_ContactOfAnotherCategoryIsLeftAloneBothWays()
    {
        PutContact("poe", new XElement("LastName", "Poe"), new XElement("FirstName", "Pat"),
            new XElement("BusinessTelephoneNumber", "3005"), new XElement("Categories", "Family"));
        string before = File.ReadAllText(Path.Combine(OutlookContacts, "poe.xml"));
        // The split button repeats the last direction chosen (Outlook to phone).
        Synchronise(null, OSM_EVENTREASON.UPDATE_COMPLETED);
        Assert.Null(PhoneEntry("Poe"));
        Assert.NotNull(PhoneEntry("Alpha"));
        // Phone to Outlook removes the phone book contacts that are not on the phone, but not this one.
        Synchronise("toolStripMenuItemSynchP2O", OSM_EVENTREASON.SYNC_COMPLETED);
        Assert.Equal(before, File.ReadAllText(Path.Combine(OutlookContacts, "poe.xml")));
        Assert.NotNull(Contact("Gamma"));
        System.Data.DataTable changes = (System.Data.DataTable)app.OnUi(() => DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().GetChanges());
        Assert.True(changes == null, changes == null ? "" : string.Join("; ", changes.Rows.Cast<System.Data.DataRow>().Select(r => r.RowState + " " + (r.RowState == System.Data.DataRowState.Deleted ? "" : r["LastName"] + "/" + r["Id"]))));
    }

    [Fact]
    public void J_BothWaysBringsNewContactsToEachSideAndDeletesNothing()
    {
        // Gross is new on the phone (saved there), Fox new in Outlook.
        app.OnUi(() =>
        {
            PhoneDataCache.PhoneBookMaintenanceTableDataTable table = DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable();
            PhoneDataCache.PhoneBookMaintenanceTableRow gross = table.NewPhoneBookMaintenanceTableRow();
            gross.LastName = "Gross";
            gross.Business1 = "3555";
            gross.DefDialImageId = "B1";
            table.Rows.Add(gross);
            return null;
        });
        Synchronise(null, OSM_EVENTREASON.UPDATE_COMPLETED, "toolStripSendButton");
        PutContact("fox", new XElement("LastName", "Fox"), new XElement("BusinessTelephoneNumber", "3444"));
        string poe = File.ReadAllText(Path.Combine(OutlookContacts, "poe.xml"));

        // The phone-to-Outlook step ends the run.
        Synchronise("toolStripMenuItemSynchBoth", OSM_EVENTREASON.PhoneBookDataCacheHasChanged);
        foreach (string name in new[] { "Alpha", "Beta", "Gamma", "Fox", "Gross" })
        {
            Assert.NotNull(PhoneEntry(name));
            Assert.NotNull(Contact(name));
        }
        Assert.Equal("3444", (string)PhoneEntry("Fox").Element("Office"));
        Assert.Equal("3555", (string)Contact("Gross").Element("BusinessTelephoneNumber"));
        Assert.Equal(poe, File.ReadAllText(Path.Combine(OutlookContacts, "poe.xml")));
        Assert.Null(PhoneEntry("Poe"));
    }

    [Fact]
    public void Z_ExitAnsweredYesSavesTheChangesAndClosesTheWindow()
    {
        // A load still running blocks the exit: wait until the panels have read the phone.
        Assert.NotNull(WindowFixture.WaitFor(() => StillLoading() ? null : "", 60));
        // A key gets a function from its list, and an entry another number; neither is saved.
        FPKSUserControl keys = WindowFixture.Field<FPKSUserControl>(app.Window, "fpksUserControlObj");
        DataGridView key = (DataGridView)WindowFixture.Field<FPKDataGridViewControl>(keys, "fpkDataGridViewControl_FPK3").Controls[0];
        app.OnUi(() =>
        {
            WindowFixture.Field<ToolStripButton>(app.Window, "toolStripButtonPhoneBookFpks").PerformClick();
            key.CurrentCell = key.Rows[0].Cells[1];
            key.BeginEdit(true);
            ComboBox list = (ComboBox)key.EditingControl;
            list.SelectedIndex = list.FindStringExact("DO_NOT_DISTURB");
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { EventArgs.Empty });
            return null;
        });
        EditPhoneBookRow("Beta", "Mobile", "3333");

        // Closing the window asks whether to save; Cancel keeps the window and its working files.
        string working = Path.Combine(FileLinkManager.getRootDirectory(), "working.tmp");
        File.WriteAllText(working, "");
        app.Window.BeginInvoke(new MethodInvoker(app.Window.Close));
        Answer("Cancel");
        Assert.NotNull(WindowFixture.WaitFor(() => (Form)app.OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != app.Window && f.Visible)) == null ? "" : null, 20));
        Assert.True((bool)app.OnUi(() => app.Window.Visible));
        Assert.True(File.Exists(working));

        // File, Exit asks whether to save; Yes.
        ToolStripMenuItem exit = WindowFixture.Field<ToolStripMenuItem>(app.Window, "exitToolStripMenuItem");
        app.Window.BeginInvoke(new MethodInvoker(exit.PerformClick));
        Answer("Yes");

        Assert.True(app.UiThread.Join(20000), "window still open");
        Assert.Null(StartupSL._ConnectionControllerInstance);
        XElement phone = XElement.Load(Path.Combine(app.PhoneFolder, "data", "phone.xml"));
        Assert.NotEqual("0", (string)phone.Descendants("fpk").Single(f => (string)f.Element("key") == "102").Element("functionid"));
        Assert.Equal("3333", (string)PhoneEntry("Beta").Element("Mobile"));
    }

    private void Answer(string button)
    {
        Form question = WindowFixture.WaitFor(() => (Form)app.OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != app.Window && f.Visible)), 20);
        Assert.NotNull(question);
        app.OnUi(() => { question.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == button).PerformClick(); return null; });
    }
}
