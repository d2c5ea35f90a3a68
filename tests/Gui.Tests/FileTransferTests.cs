using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using OperaPhoneManagerGUILib;
using PhoneCommunicationManager;
using SolbeTix;
using Xunit;

/// <summary>
/// The screensaver, ringtone and hold-music panels as the main window creates them, against the
/// service and the phone stand-in.
/// </summary>
public class FileTransferTests : IClassFixture<LayerFixture>, IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "filetransfer_" + Guid.NewGuid().ToString("N"));

    public FileTransferTests(LayerFixture fixture)
    {
        Assert.True(fixture.Started, "StartServiceLayer failed: " + StartupSL.GetLastErrorMessage());
        // The panels load in turn after the phone book and the keys; here each panel on its own.
        LoadDataSynchronization.SetLoadPhonebookDataReady(true);
        LoadDataSynchronization.SetLoadFPKDataReady(true);
        LoadDataSynchronization.SetLoadRingtoneTransDataReady(true);
        LoadDataSynchronization.SetLoadMusicTransDataReady(true);
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    private string Image(string name, Color color)
    {
        string file = Path.Combine(folder, name);
        using (Bitmap bitmap = new Bitmap(8, 8))
        {
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(color);
            bitmap.Save(file, ImageFormat.Png);
        }
        return file;
    }

    /// <summary>A 8 kHz mono 16-bit PCM wave of 0.1 s.</summary>
    private string Wave(string name)
    {
        string file = Path.Combine(folder, name);
        using (BinaryWriter w = new BinaryWriter(File.Create(file)))
        {
            int data = 1600;
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVE"));
            w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
        }
        return file;
    }

    private static PanelHost Host<T>(Func<T> create) where T : FileTransferUserControl
    {
        PanelHost host = new PanelHost(h =>
        {
            T panel = create();
            panel.DordeRixEvent += h.Record;
            return panel;
        });
        host.WaitFor(OSM_EVENTREASON.FTUCFILLDATA_COMPLETED);
        return host;
    }

    private static string[] Listed(PanelHost host)
    {
        return host.Invoke(() => ((ListView)host.Find("listViewFiles")).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
    }

    private static void WaitListed(PanelHost host, Func<string[], bool> condition)
    {
        for (int i = 0; i < 300 && !condition(Listed(host)); i++)
            Thread.Sleep(100);
        Assert.True(condition(Listed(host)), "listed: " + string.Join(", ", Listed(host)));
    }

    /// <summary>
    /// A file too big for the phone (16 MB) is named as not uploaded; the files after it that fit
    /// are uploaded.
    /// </summary>
    [Fact]
    public void ScreensaversAreUploadedListedPreviewedAndDeleted()
    {
        string big = Path.Combine(folder, "big.png");
        File.WriteAllBytes(big, new byte[17 * 1024 * 1024]);
        string[] images = { big, Image("sunrise.png", Color.Orange), Image("sea.png", Color.Blue) };
        using (PanelHost host = Host(() => new ScreensaverTransferUserControl()))
        {
            host.Invoke(() => ((FileTransferUserControl)host.Panel).UploadFiles(images));
            host.WaitFor(OSM_EVENTREASON.FILE_UPLOAD_COMPLETED_SCR);
            WaitListed(host, l => l.Contains("sunrise.png") && l.Contains("sea.png"));
            Assert.DoesNotContain("big.png", Listed(host));
            Assert.Contains("Not uploaded: big.png", host.Invoke(() => host.Find("labelPhoneFolder").Text));

            // choosing a file shows it in the preview; Delete removes it from the phone
            object preview = host.Invoke(() =>
            {
                ListView list = (ListView)host.Find("listViewFiles");
                list.Items.Cast<ListViewItem>().Single(i => i.Text == "sea.png").Selected = true;
                return ((PreviewUserControl)host.Find("previewUserControlObj")).ObjectData;
            });
            Assert.IsAssignableFrom<Image>(preview);
            host.Invoke(() => ((ToolStrip)host.Find("toolStripFileTransfer")).Items["toolStripButtonDelete"].PerformClick());
            host.WaitFor(OSM_EVENTREASON.FILE_DELETE_COMPLETED_SCR);
            WaitListed(host, l => l.Contains("sunrise.png") && !l.Contains("sea.png"));
        }
    }

    [Fact]
    public void RingtoneIsUploadedAndListed()
    {
        string ringtone = Wave("bell.wav");
        using (PanelHost host = Host(() => new RingtoneTransferUserControl()))
        {
            host.Invoke(() => ((FileTransferUserControl)host.Panel).UploadFiles(new[] { ringtone }));
            host.WaitFor(OSM_EVENTREASON.FILE_UPLOAD_COMPLETED_RINGTONES);
            WaitListed(host, l => l.Contains("bell.wav"));
        }
    }

    /// <summary>
    /// A file named .wav without a wave header is not sent to the phone; the good file beside it is.
    /// </summary>
    [Fact]
    public void HoldMusicIsUploadedAndAFileThatIsNoWaveIsRefused()
    {
        string music = Wave("waiting.wav");
        string notWave = Path.Combine(folder, "notes.wav");
        File.WriteAllText(notWave, "these are no samples");
        using (PanelHost host = Host(() => new HoldMusicTransferUserControl()))
        {
            host.Invoke(() => ((FileTransferUserControl)host.Panel).UploadFiles(new[] { notWave, music }));
            host.WaitFor(OSM_EVENTREASON.FILE_UPLOAD_COMPLETED_MUSIC);
            WaitListed(host, l => l.Contains("waiting.wav"));
            Assert.DoesNotContain("notes.wav", Listed(host));
            Assert.Contains("Not uploaded: notes.wav", host.Invoke(() => host.Find("labelPhoneFolder").Text));
        }
    }
}

/// <summary>
/// The tests' one UI thread, kept for the whole test run as a program keeps its UI thread. Mono's
/// WindowsFormsSynchronizationContext sends every worker completion through one static control,
/// made on the first UI thread of the process; Claim points it at this thread, so completions
/// come here even when another window's thread has taken it, or has ended, in between.
/// </summary>
internal static class UiThread
{
    private static readonly Control marshal;

    static UiThread()
    {
        using (ManualResetEvent ready = new ManualResetEvent(false))
        {
            Control created = null;
            Thread thread = new Thread(() =>
            {
                created = new Control();
                created.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            marshal = created;
        }
    }

    public static void Claim()
    {
        FieldInfo invokeControl = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
        if (invokeControl != null)
            invokeControl.SetValue(null, marshal);
    }

    public static T Invoke<T>(Func<T> function)
    {
        return (T)marshal.Invoke(function);
    }

    public static void Invoke(Action action)
    {
        marshal.Invoke(action);
    }
}

/// <summary>
/// Shows a panel in a form on the UI thread, created in the form's Load as the main window
/// creates its panels, and records the DordeRixEvents the panel raises.
/// </summary>
internal sealed class PanelHost : IDisposable
{
    private readonly List<OSM_EVENTREASON> events = new List<OSM_EVENTREASON>();
    private readonly Form form;

    public Control Panel { get; private set; }

    public PanelHost(Func<PanelHost, Control> create)
    {
        UiThread.Claim();
        form = UiThread.Invoke(() =>
        {
            Form hostForm = new Form();
            hostForm.Size = new Size(920, 560);
            hostForm.Load += delegate
            {
                Panel = create(this);
                Panel.Dock = DockStyle.Fill;
                hostForm.Controls.Add(Panel);
            };
            hostForm.Show();
            return hostForm;
        });
    }

    public void Record(object sender, ref DordeRixManagerEventArg e)
    {
        lock (events)
        {
            events.Add(e.EventReason);
            Monitor.PulseAll(events);
        }
    }

    /// <summary>Waits (up to two minutes) for the event and takes it off the record.</summary>
    public void WaitFor(OSM_EVENTREASON reason)
    {
        DateTime end = DateTime.Now.AddMinutes(2);
        lock (events)
        {
            while (!events.Contains(reason))
            {
                TimeSpan left = end - DateTime.Now;
                Assert.True(left > TimeSpan.Zero, "no " + reason + " event; got " + string.Join(", ", events));
                Monitor.Wait(events, left);
            }
            events.Remove(reason);
        }
    }

    public T Invoke<T>(Func<T> function)
    {
        return UiThread.Invoke(function);
    }

    public void Invoke(Action action)
    {
        UiThread.Invoke(action);
    }

    /// <summary>The panel's control of that name (call on the UI thread).</summary>
    public Control Find(string name)
    {
        return Panel.Controls.Find(name, true).Single();
    }

    public void Dispose()
    {
        UiThread.Invoke(form.Close);
    }
}
