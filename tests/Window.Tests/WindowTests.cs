using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using OsmRegistry;
using PhoneCommunicationManager;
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
        processes.Add(LayerFixture.StartMono(Path.Combine(root, "stubs", "Phone"), "PhoneStub.exe", "--port " + port + " --http-port " + httpPort + " --capacity 4194304 --data \"" + PhoneFolder + "\"", null));
        LayerFixture.WaitForPort(port);
        using (ManualResetEvent running = new ManualResetEvent(false))
        {
            processes.Add(LayerFixture.StartMono(Path.Combine(root, "003_DordeRixConnectionService"), "DordeRixConnectionService.exe", "", running));
            running.WaitOne(30000);
        }

        MethodInfo main = typeof(OperaPhoneManager.OperaForm).Assembly.EntryPoint;
        UiThread = new Thread(() => main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { new string[0] }));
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

    [Fact]
    public void Z_ExitWithNoChangesClosesTheWindow()
    {
        // A load still running blocks the exit: wait until the panels have read the phone.
        Assert.NotNull(WindowFixture.WaitFor(() => StillLoading() ? null : "", 60));
        ToolStripMenuItem exit = WindowFixture.Field<ToolStripMenuItem>(app.Window, "exitToolStripMenuItem");
        app.OnUi(() => { exit.PerformClick(); return null; });
        Assert.True(app.UiThread.Join(30000));
        Assert.Null(StartupSL._ConnectionControllerInstance);
    }
}
