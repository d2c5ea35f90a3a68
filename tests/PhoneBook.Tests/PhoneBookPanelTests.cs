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

    /// <summary>
    /// Send takes the value still being typed into a cell; on the Synchronisation tab it sends
    /// nothing and keeps the entries added in the grid.
    /// </summary>
    [Fact]
    public void SendTakesTheCellBeingTypedAndKeepsNewEntriesOnTheSynchronisationTab()
    {
        ToolStripButton send = (ToolStripButton)PhoneBookWindowFixture.Field(w.Panel, "toolStripSendButton");
        TabControl tabs = (TabControl)PhoneBookWindowFixture.Field(w.Panel, "tabControl");
        try
        {
            Type("dataGridViewDatas", GridRow("Jones"), "FirstName", "Jill");
            w.RunAndWaitFor(OSM_EVENTREASON.UPDATE_COMPLETED, delegate { send.PerformClick(); });
            Assert.Contains("<Firstname>Jill</Firstname>", w.Layer.PhoneState());

            Type("dataGridViewDatas", -1, "LastName", "Later");
            Click("dataGridViewDatas", 0, "LastName");
            w.Do(delegate { tabs.SelectedTab = tabs.TabPages["Synchronisation"]; });
            w.RunAndWaitFor(OSM_EVENTREASON.UPDATE_COMPLETED, delegate { send.PerformClick(); });
            Assert.NotNull(w.Call(delegate { return w.Row("Later"); }));
            Assert.DoesNotContain("Later", w.Layer.PhoneState());
        }
        finally
        {
            w.Do(delegate
            {
                tabs.SelectedTab = tabs.TabPages["PhoneBook"];
                DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().RejectChanges();
            });
        }
    }

    /// <summary>
    /// Keys pressed as the window gets them (through its message queue, as X key events):
    /// Ctrl+C puts the entry on the clipboard as a contact file of the mail client, Ctrl+V adds it
    /// again (text on the clipboard adds nothing), Ctrl+N starts a new entry in edit, Ctrl+R
    /// starts editing the current cell.
    /// </summary>
    [Fact]
    public void ShortcutKeysCopyPasteAndStartEntries()
    {
        DataGridView g = (DataGridView)PhoneBookWindowFixture.Field(w.Panel, "dataGridViewDatas");
        try
        {
            int count = w.Call(delegate { return w.Bindings.Count; });
            Click("dataGridViewDatas", GridRow("Smith"), "LastName");
            Press(g, "^c");
            w.Do(delegate
            {
                System.Collections.Specialized.StringCollection files = Clipboard.GetFileDropList();
                Assert.Single(files);
                Assert.Contains("Smith", File.ReadAllText(files[0]));
            });
            Press(g, "^v");
            w.Do(delegate { Assert.Equal(2, w.Bindings.Cast<DataRowView>().Count(r => "Smith".Equals(r["LastName"]))); });
            w.Do(delegate { Clipboard.SetText("Smith Bob 3003"); });
            Press(g, "^v");
            Assert.Equal(count + 1, w.Call(delegate { return w.Bindings.Count; }));

            Click("dataGridViewDatas", 0, "FirstName");
            Press(g, "^n");
            Assert.True(w.Call(delegate { return g.IsCurrentCellInEditMode && g.CurrentCell.OwningColumn.Name == "LastName" && ((DataRowView)g.CurrentRow.DataBoundItem).IsNew; }));
            Press(g, "Newer{TAB}");
            Click("dataGridViewDatas", 0, "FirstName");
            Assert.Equal("Newer", w.Call(delegate { return g["LastName", GridRow("Newer")].FormattedValue; }));

            Press(g, "^r");
            Assert.True(w.Call(delegate { return g.IsCurrentCellInEditMode; }));
        }
        finally
        {
            w.Do(delegate
            {
                g.CancelEdit();
                DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().RejectChanges();
            });
        }
    }

    /// <summary>
    /// The search box is laid out in the tool strip; what is typed into it moves the grid to the
    /// first entry whose last name, or else first name, starts with it.
    /// </summary>
    [Fact]
    public void SearchBoxIsShownAndFindsEntries()
    {
        ToolStripTextBox box = (ToolStripTextBox)PhoneBookWindowFixture.Field(w.Panel, "toolStripTextBoxSearch");
        Assert.True(w.Call(delegate { return box.TextBox.Width >= 50 && box.Bounds.Right <= box.Owner.Width; }));
        Press(box.TextBox, "Jo");
        w.Do(delegate { Assert.Equal("Jo", box.Text); Assert.Equal("Jones", ((DataRowView)w.Bindings.Current)["LastName"]); });
        Press(box.TextBox, "Zz");
        w.Do(delegate { Assert.Equal("Jones", ((DataRowView)w.Bindings.Current)["LastName"]); });
        w.Do(delegate { box.Text = ""; });
    }

    /// <summary>
    /// The keys go to the window as X key events (Mono's SendKeys), to the control that has the
    /// focus, and are handled before this returns. SendKeys sends to the window that has the X
    /// input focus, which no window manager gives here.
    /// </summary>
    private void Press(Control target, string keys)
    {
        w.Do(delegate
        {
            IntPtr display = XOpenDisplay(null);
            XSetInputFocus(display, w.Form.Handle, 2, IntPtr.Zero);
            XCloseDisplay(display);
            if (!target.ContainsFocus)
                target.Focus();
            SendKeys.SendWait(keys);
        });
        w.Do(delegate { Application.DoEvents(); });
    }

    [System.Runtime.InteropServices.DllImport("libX11")]
    private static extern IntPtr XOpenDisplay(string name);

    [System.Runtime.InteropServices.DllImport("libX11")]
    private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);

    [System.Runtime.InteropServices.DllImport("libX11")]
    private static extern int XCloseDisplay(IntPtr display);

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
    /// every entry with its numbers whole, every column inside the page, on more than one page
    /// when the entries need it.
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
                    row.Business1 = "+49 89 1234567";
                    row.Mobile = "0171 1112223";
                    row.Private = "030 7654321";
                    row.Company = "Alpha AG";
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
            // Headers and values whole (each column as wide as its widest text).
            foreach (string whole in new[] { "Last name", "First name", "Business 1", "Business 2", "Mobile", "Private", "Company" })
                Assert.Contains(whole, text);
            foreach (string whole in new[] { "+49 89 1234567", "0171 1112223", "030 7654321", "Alpha AG" })
                Assert.Equal(70, System.Text.RegularExpressions.Regex.Matches(text, System.Text.RegularExpressions.Regex.Escape(whole)).Count);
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
