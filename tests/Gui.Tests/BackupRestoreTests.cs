using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using OperaPhoneManagerGUILib;
using PhoneCommunicationManager;
using SolbeTix;
using Xunit;

/// <summary>
/// The backup and restore panel of the main window: an encrypted backup of the phone's entries,
/// images and keys, and the restore from it, against the service and the phone stand-in.
/// </summary>
public class BackupRestoreTests : IClassFixture<MainWindowFixture>, IDisposable
{
    private readonly MainWindowFixture w;
    private readonly BackupRestoreUserControl panel;
    private readonly FPKSUserControl keys;
    private readonly string file = Path.Combine(Path.GetTempPath(), "backup_" + Guid.NewGuid().ToString("N") + ".OSM");
    private readonly List<string> messages = new List<string>();

    public BackupRestoreTests(MainWindowFixture fixture)
    {
        w = fixture;
        panel = (BackupRestoreUserControl)MainWindowFixture.Field(w.Form, "backupRestoreUserControlObj");
        keys = (FPKSUserControl)MainWindowFixture.Field(w.Form, "fpksUserControlObj");
        if (DataCacheFactoryFPKS.GetDataCacheFactory().GetFPK_UserConfig_StandardDataTable().Count == 0)
            w.RunAndWaitFor(keys, OSM_EVENTREASON.FPKFILLDATA_COMPLETED, delegate { Click(w.Form, "toolStripButtonPhoneBookFpks"); });
        w.Do(delegate { Click(w.Form, "toolStripButtonBackupRestore"); });
    }

    public void Dispose()
    {
        File.Delete(file);
    }

    private static void Click(object owner, string button)
    {
        ((ToolStripItem)MainWindowFixture.Field(owner, button)).PerformClick();
    }

    private static void SetText(object owner, string field, string text)
    {
        ((Control)MainWindowFixture.Field(owner, field)).Text = text;
    }

    /// <summary>
    /// Clicks a button of the panel that opens the password dialog, answers the dialog with the
    /// password (typed twice for a backup) and notes and closes the message boxes that follow.
    /// </summary>
    private void WithPassword(string password, Action click)
    {
        bool done = false;
        Thread answer = new Thread(delegate ()
        {
            while (!done)
            {
                Thread.Sleep(200);
                w.Form.Invoke(new MethodInvoker(delegate
                {
                    List<Form> open = new List<Form>();
                    foreach (Form f in Application.OpenForms)
                        open.Add(f);
                    foreach (Form f in open)
                    {
                        if (f is EncryptDecryptForm && f.Visible)
                        {
                            SetText(f, "textBoxPassword", password);
                            SetText(f, "textBoxRetype", password);
                            ((Button)MainWindowFixture.Field(f, "buttonOk")).PerformClick();
                        }
                        else if (f.GetType().Name.Contains("MessageBox") && f.Visible)
                        {
                            // The box draws its text itself; it is kept in a field.
                            foreach (FieldInfo field in f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                                if (field.FieldType == typeof(string))
                                    messages.Add((string)field.GetValue(f));
                            f.Close();
                        }
                    }
                }));
            }
        });
        answer.Start();
        try
        {
            w.Do(click);
        }
        finally
        {
            done = true;
            answer.Join();
        }
    }

    private static PhoneDataCache.PhoneBookMaintenanceTableRow Entry(string lastName)
    {
        foreach (PhoneDataCache.PhoneBookMaintenanceTableRow row in DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable())
            if (row.RowState != System.Data.DataRowState.Deleted && row.LastName == lastName)
                return row;
        return null;
    }

    private void SaveKeysAndPhoneBook()
    {
        w.RunAndWaitFor(keys, OSM_EVENTREASON.UPDATE_COMPLETED, delegate { Click(keys, "toolStripButtonSaveFPK"); });
        w.RunAndWaitFor(w.Panel, OSM_EVENTREASON.UPDATE_COMPLETED, delegate { Click(w.Panel, "toolStripSendButton"); });
    }

    [Fact]
    public void ABackupRestoresThePhonesEntriesImagesAndKeys()
    {
        // The phone holds two entries, an image and now a key.
        FpksTests.SetKey(w, keys, "FPK2", "1", "Anna", "3002");
        w.RunAndWaitFor(keys, OSM_EVENTREASON.UPDATE_COMPLETED, delegate { Click(keys, "toolStripButtonSaveFPK"); });
        string image = Path.Combine(FileLinkManager.getRootDirectory(), "data", "images", "face.png");
        Assert.Equal(LayerFixture.ImageBytes, File.ReadAllBytes(image));

        // The backup goes over an older, longer file, which it replaces.
        File.WriteAllBytes(file, new byte[1 << 20]);
        using (ManualResetEvent written = new ManualResetEvent(false))
        {
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler =
                delegate (object sender, ref DordeRixManagerEventArg e) { if (e.EventReason == OSM_EVENTREASON.BACKUP_TO_FILE_COMPLETED) written.Set(); };
            panel.DordeRixEvent += handler;
            w.Do(delegate { SetText(panel, "backupFileNameComboBox", file); });
            WithPassword("secret", delegate { Click(panel, "toolStripButtonBackup"); });
            Assert.True(written.WaitOne(120000), "backup not written");
            panel.DordeRixEvent -= handler;
        }
        Assert.InRange(new FileInfo(file).Length, 17, (1 << 20) - 1);

        // The phone changes: the key is cleared, an entry gets another number, another entry is
        // added, the image is gone from the local copy.
        FpksTests.SetKey(w, keys, "FPK2", "0", null, null);
        w.Do(delegate
        {
            Entry("Smith").Business1 = "3999";
            PhoneDataCache.PhoneBookMaintenanceTableDataTable table = DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable();
            PhoneDataCache.PhoneBookMaintenanceTableRow extra = table.NewPhoneBookMaintenanceTableRow();
            extra.LastName = "Extra";
            extra.Business1 = "3555";
            extra.DefDialImageId = "B1";
            table.Rows.Add(extra);
        });
        SaveKeysAndPhoneBook();
        Assert.Equal("0", FpksTests.PhoneKey(w.Layer, "101")["functionid"].InnerText);
        Assert.Contains("3999", w.Layer.PhoneState());
        Assert.Contains("Extra", w.Layer.PhoneState());
        File.Delete(image);
        // The phone book panel shows its Synchronisation tab, where it sends nothing itself.
        w.Do(delegate
        {
            TabControl tabs = (TabControl)MainWindowFixture.Field(w.Panel, "tabControl");
            tabs.SelectedTab = tabs.TabPages["Synchronisation"];
        });

        // Restored from the file; the window sends the restored data to the phone.
        w.Do(delegate
        {
            SetText(panel, "restoreFileNameComboBox", file);
            Click(panel, "toolStripButtonRestore");
        });
        using (ManualResetEvent sent = new ManualResetEvent(false))
        {
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler =
                delegate (object sender, ref DordeRixManagerEventArg e) { if (e.EventReason == OSM_EVENTREASON.UPDATE_COMPLETED) sent.Set(); };
            w.Panel.DordeRixEvent += handler;
            WithPassword("secret", delegate { Click(panel, "toolStripButtonOkInfoRestore"); });
            Assert.True(sent.WaitOne(120000), "restored phone book not sent");
            w.Panel.DordeRixEvent -= handler;
        }
        w.Do(delegate
        {
            Assert.Equal("3003", Entry("Smith").Business1);
            Assert.Equal("1", FpksTests.CachedKey("101").Fct_ID);
            // The keys panel shows the restored key.
            Assert.Equal("3002", FpksTests.Grid(keys, "FPK2").Rows[2].Cells[1].Value);
        });

        Assert.Equal("3002", FpksTests.PhoneKey(w.Layer, "101").SelectSingleNode("fctattributelist/fctattribute/@value").Value);
        string phone = w.Layer.PhoneState();
        Assert.Contains("3003", phone);
        Assert.DoesNotContain("3999", phone);
        Assert.Contains("Miller", phone);
        // The phone holds the backup's entries only.
        Assert.DoesNotContain("Extra", phone);
        Assert.Equal(LayerFixture.ImageBytes, File.ReadAllBytes(image));
    }

    /// <summary>
    /// A restore with another password than the backup's is refused with a message, before any
    /// data of the window or the phone is touched. (With this password the panel's first read of
    /// the file fails already; a password whose garbage reads as a string is refused by Restore's
    /// header check instead, which then also reports the restore as failed.)
    /// </summary>
    [Fact]
    public void AWrongPasswordIsRefusedWithoutHarm()
    {
        w.Do(delegate { SetText(panel, "backupFileNameComboBox", file); });
        using (ManualResetEvent written = new ManualResetEvent(false))
        {
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler =
                delegate (object sender, ref DordeRixManagerEventArg e) { if (e.EventReason == OSM_EVENTREASON.BACKUP_TO_FILE_COMPLETED) written.Set(); };
            panel.DordeRixEvent += handler;
            WithPassword("secret", delegate { Click(panel, "toolStripButtonBackup"); });
            Assert.True(written.WaitOne(120000), "backup not written");
            panel.DordeRixEvent -= handler;
        }
        string phone = w.Layer.PhoneState();
        w.Do(delegate { Entry("Smith").Business1 = "3777"; });

        List<OSM_EVENTREASON> raised = new List<OSM_EVENTREASON>();
        DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler record =
            delegate (object sender, ref DordeRixManagerEventArg e) { raised.Add(e.EventReason); };
        panel.DordeRixEvent += record;
        w.Do(delegate
        {
            SetText(panel, "restoreFileNameComboBox", file);
            Click(panel, "toolStripButtonRestore");
        });
        try
        {
            WithPassword("wrongpassword", delegate { Click(panel, "toolStripButtonOkInfoRestore"); });
            panel.DordeRixEvent -= record;

            Assert.Contains(new LocalizeMsg().GetTextString("BRUwrongPwd"), messages);
            Assert.Empty(raised);
            Assert.Equal("3777", w.Call(delegate { return Entry("Smith").Business1; }));
            Assert.Equal(phone, w.Layer.PhoneState());
        }
        finally
        {
            panel.DordeRixEvent -= record;
            w.Do(delegate { DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().RejectChanges(); });
        }
    }
}
