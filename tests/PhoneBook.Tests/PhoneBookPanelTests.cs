using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using OperaPhoneManager;
using OperaPhoneManagerGUILib;
using PhoneCommunicationManager;
using SolbeTix;
using Xunit;

/// <summary>
/// The main window as the program starts it (on a UI thread of its own, over the service and the
/// phone stand-in of LayerFixture), with its phone book panel loaded from the phone.
/// </summary>
public class PhoneBookWindowFixture : IDisposable
{
    public readonly LayerFixture Layer;
    public OperaForm Form;
    public PhoneBookUserControl Panel;
    private readonly Thread ui;

    public PhoneBookWindowFixture()
    {
        Layer = new LayerFixture();
        if (!Layer.Started)
            throw new InvalidOperationException("service layer did not start: " + StartupSL.GetLastErrorMessage());
        using (ManualResetEvent shown = new ManualResetEvent(false))
        {
            ui = new Thread(delegate ()
            {
                Form = new OperaForm();
                Form.Shown += delegate { shown.Set(); };
                Application.Run(Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.WaitOne(60000), "window not shown");
        }
        Panel = (PhoneBookUserControl)Field(Form, "phoneBookUserControlObj");
        // The panel loads the phone book when it is shown.
        Wait(delegate { return Call(delegate { return Bindings.Count > 0; }); });
    }

    public BindingSource Bindings
    {
        get { return (BindingSource)Field(Panel, "phoneBookMaintenanceTableBindingSource"); }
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

    public static void Wait(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(60);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Thread.Sleep(100);
        }
    }

    /// <summary>
    /// Runs start on the UI thread and waits for the panel to raise reason.
    /// </summary>
    public void RunAndWaitFor(OSM_EVENTREASON reason, Action start)
    {
        using (ManualResetEvent raised = new ManualResetEvent(false))
        {
            string seen = "";
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler =
                delegate (object sender, ref DordeRixManagerEventArg e) { seen += e.EventReason + " "; if (e.EventReason == reason) raised.Set(); };
            Panel.DordeRixEvent += handler;
            try
            {
                Do(start);
                Assert.True(raised.WaitOne(60000), "no " + reason + ", only: " + seen);
            }
            finally
            {
                Panel.DordeRixEvent -= handler;
            }
        }
    }

    public DataRowView Row(string lastName)
    {
        foreach (DataRowView row in Bindings)
            if ((string)row["LastName"] == lastName)
                return row;
        return null;
    }

    public void Dispose()
    {
        if (Form != null)
            Form.Invoke(new MethodInvoker(Application.ExitThread));
        ui.Join(10000);
        Layer.Dispose();
    }
}

public class PhoneBookPanelTests : IClassFixture<PhoneBookWindowFixture>
{
    private readonly PhoneBookWindowFixture w;

    public PhoneBookPanelTests(PhoneBookWindowFixture fixture)
    {
        w = fixture;
    }

    /// <summary>
    /// Cells are typed the way the grid takes them from the keyboard: the cell becomes current,
    /// its editing control gets the text, and moving to another cell ends the edit.
    /// </summary>
    private void Type(string grid, int row, string column, string text)
    {
        DataGridView g = (DataGridView)PhoneBookWindowFixture.Field(w.Panel, grid);
        Click(grid, row, column);
        w.Do(delegate
        {
            Assert.True(g.BeginEdit(true));
            g.EditingControl.Text = text;
        });
    }

    private void Click(string grid, int row, string column)
    {
        DataGridView g = (DataGridView)PhoneBookWindowFixture.Field(w.Panel, grid);
        w.Do(delegate { g.CurrentCell = g[column, row < 0 ? g.NewRowIndex : row]; });
    }

    /// <summary>The entry being typed in: the row above the new row.</summary>
    private int NewEntry(string grid)
    {
        DataGridView g = (DataGridView)PhoneBookWindowFixture.Field(w.Panel, grid);
        return w.Call(delegate { return g.NewRowIndex - 1; });
    }

    private int GridRow(string lastName)
    {
        DataGridView g = (DataGridView)PhoneBookWindowFixture.Field(w.Panel, "dataGridViewDatas");
        return w.Call(delegate
        {
            foreach (DataGridViewRow row in g.Rows)
                if (!row.IsNewRow && lastName.Equals(row.Cells["LastName"].FormattedValue))
                    return row.Index;
            return -1;
        });
    }

    [Fact]
    public void EntriesAndGroupsTypedIntoTheGridsAreSentToThePhoneAndReadBack()
    {
        // The grid shows the phone's entries.
        Assert.True(GridRow("Miller") >= 0);
        Type("dataGridViewDatas", GridRow("Smith"), "Business1", "3999");
        Click("dataGridViewDatas", 0, "LastName");
        // Into the new row (twice, as a user may click), typed cell by cell, then left.
        Click("dataGridViewDatas", -1, "LastName");
        Type("dataGridViewDatas", -1, "LastName", "Newman");
        Type("dataGridViewDatas", NewEntry("dataGridViewDatas"), "FirstName", "Nora");
        Type("dataGridViewDatas", NewEntry("dataGridViewDatas"), "Business1", "3004");
        Click("dataGridViewDatas", 0, "LastName");
        // The new row entered and left untouched adds nothing.
        Click("dataGridViewDatas", -1, "LastName");
        Click("dataGridViewDatas", 0, "LastName");
        w.Do(delegate
        {
            w.Bindings.Remove(w.Row("Miller"));
            Assert.Single(DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().GetChanges(DataRowState.Added).Rows);
        });
        // A group typed into the groups grid's new row, clicked twice.
        TabControl tabs = (TabControl)PhoneBookWindowFixture.Field(w.Panel, "tabControl");
        w.Do(delegate { tabs.SelectedTab = tabs.TabPages["Groups"]; });
        Click("dataGridViewGroups", -1, "Id");
        Click("dataGridViewGroups", -1, "Id");
        Type("dataGridViewGroups", -1, "Id", "Friends");
        Click("dataGridViewGroups", 0, "Id");
        // So is an image typed into the images grid, whose new row is left once untouched.
        w.Do(delegate { tabs.SelectedTab = tabs.TabPages["Images"]; });
        string image = Path.Combine(Path.GetTempPath(), "logo_" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(image, LayerFixture.ImageBytes);
        Click("dataGridViewImages", -1, "Id");
        Click("dataGridViewImages", 0, "Id");
        Type("dataGridViewImages", -1, "Id", Path.GetFileName(image));
        Type("dataGridViewImages", NewEntry("dataGridViewImages"), "SourceFile", image);
        Click("dataGridViewImages", 0, "Id");
        w.RunAndWaitFor(OSM_EVENTREASON.UPDATE_COMPLETED,
            delegate { ((ToolStripButton)PhoneBookWindowFixture.Field(w.Panel, "toolStripSendButton")).PerformClick(); });

        string phone = w.Layer.PhoneState();
        System.Xml.Linq.XElement newman = System.Xml.Linq.XDocument.Parse(phone).Descendants("Entry").Single(e => (string)e.Element("Surname") == "Newman");
        Assert.Equal("Nora", (string)newman.Element("Firstname"));
        Assert.Equal("3004", (string)newman.Element("Office"));
        Assert.Contains("3999", phone);
        Assert.DoesNotContain("Miller", phone);
        Assert.Contains("<CallGroupName>Friends</CallGroupName>", phone);
        Assert.True(File.Exists(Path.Combine(w.Layer.PhoneFolder, "files", "images", Path.GetFileName(image))));

        // What the phone answered to the save is in the grid: the new entry has the phone's ID.
        Assert.Equal(-1, GridRow("Miller"));
        w.Do(delegate
        {
            DataGridView g = (DataGridView)PhoneBookWindowFixture.Field(w.Panel, "dataGridViewDatas");
            Assert.Equal("3999", g["Business1", GridRow("Smith")].FormattedValue);
            Assert.Equal("Nora", g["FirstName", GridRow("Newman")].FormattedValue);
            Assert.NotEqual("", w.Row("Newman")["Id"]);
            Assert.Null(DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().GetChanges());
        });
    }

    [Fact]
    public void ExportedCsvFileImportsAgain()
    {
        string file = Path.Combine(Path.GetTempPath(), "phonebook_" + Guid.NewGuid().ToString("N") + ".csv");
        try
        {
            int count = w.Call(delegate { return w.Bindings.Count; });
            w.RunAndWaitFor(OSM_EVENTREASON.CSVEXPORT_COMPLETED, delegate { w.Panel.ExportCsvFile(file); });
            string[] lines = File.ReadAllLines(file, System.Text.Encoding.Default);
            Assert.Equal(count + 1, lines.Length);
            Assert.Contains(lines, l => l.Contains("Smith"));

            w.RunAndWaitFor(OSM_EVENTREASON.CSVIMPORT_COMPLETED, delegate { w.Panel.ImportCsvFile(file); });
            w.Do(delegate
            {
                Assert.Equal(2 * count, w.Bindings.Count);
                DataTable added = DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().GetChanges(DataRowState.Added);
                Assert.Equal(count, added.Rows.Count);
                DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().RejectChanges();
            });
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// A file that is no CSV file (its first line has no separator) is refused: nothing is added.
    /// </summary>
    [Fact]
    public void ImportOfAFileWithoutSeparatorAddsNothing()
    {
        string file = Path.Combine(Path.GetTempPath(), "notes_" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(file, "just some notes\nSmith Bob 3003\n");
        try
        {
            int count = w.Call(delegate { return w.Bindings.Count; });
            w.RunAndWaitFor(OSM_EVENTREASON.CSVIMPORT_COMPLETED, delegate { w.Panel.ImportCsvFile(file); });
            w.Do(delegate
            {
                Assert.Equal(count, w.Bindings.Count);
                Assert.Null(DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().GetChanges());
            });
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// The window's print document, with the handlers the window joins to it, prints the phone
    /// book to the default printer (CUPS' PDF printer, which writes into ~/PDF of the user):
    /// every entry, every column inside the page, on more than one page when the entries need it.
    /// </summary>
    [Fact]
    public void PhoneBookIsPrintedOnPagesThatHoldEveryEntry()
    {
        string pdfFolder = Path.Combine(Run("sh", "-c \"getent passwd $(id -u) | cut -d: -f6\"").Trim(), "PDF");
        DateTime start = DateTime.Now.AddSeconds(-1);
        try
        {
            w.Do(delegate
            {
                PhoneCommunicationManager.PhoneDataCache.PhoneBookMaintenanceTableDataTable table = DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable();
                for (int i = 0; i < 70; i++)
                {
                    PhoneCommunicationManager.PhoneDataCache.PhoneBookMaintenanceTableRow row = table.NewPhoneBookMaintenanceTableRow();
                    row.LastName = "Printed" + i;
                    row.FirstName = "Pat";
                    row.Business1 = "4" + i.ToString("000");
                    row.Company = "A company with a rather long name";
                    table.Rows.Add(row);
                }
                ((PrintDocument)PhoneBookWindowFixture.Field(w.Form, "printDocument")).Print();
            });
            string pdf = null;
            PhoneBookWindowFixture.Wait(delegate
            {
                pdf = Directory.Exists(pdfFolder) ? Directory.GetFiles(pdfFolder, "*.pdf").Where(f => File.GetLastWriteTime(f) > start).OrderBy(File.GetLastWriteTime).LastOrDefault() : null;
                return pdf != null && Run("pdfinfo", "\"" + pdf + "\"").Contains("Pages:");
            });
            string text = Run("pdftotext", "-layout \"" + pdf + "\" -");
            foreach (string name in new[] { "Miller", "Smith", "Jones", "Printed0", "Printed69" })
                Assert.Contains(name, text);
            Assert.Contains("Last name", text);
            // More than one page (pages are separated by form feeds).
            Assert.True(text.Split('\f').Count(p => p.Trim().Length > 0) > 1, text);
            // Every word lies inside the page.
            string boxes = Run("pdftotext", "-bbox \"" + pdf + "\" -");
            float pageWidth = float.Parse(System.Text.RegularExpressions.Regex.Match(boxes, "<page width=\"([0-9.]+)\"").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(boxes, "xMax=\"([0-9.]+)\""))
                Assert.True(float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) <= pageWidth, m.Value);
        }
        finally
        {
            w.Do(delegate { DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().RejectChanges(); });
        }
    }

    private static string Run(string program, string arguments)
    {
        ProcessStartInfo start = new ProcessStartInfo(program, arguments);
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        using (Process p = Process.Start(start))
        {
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }
}
