using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using OperaPhoneManagerGUILib;
using OsmRegistry;
using PhoneCommunicationManager;
using SolbeTix;
using Xunit;

/// <summary>
/// Expert mode (AdminPassword) and the phone settings panel as the main window creates them,
/// against the service and the phone stand-in.
/// </summary>
public class PhoneSettingsTests : IClassFixture<LayerFixture>, IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this is read again per test; it may be null
    /// when no password was set.
    /// </summary>
    private readonly object oldPassword = Registry.getValue("AdminPassword", RegistrySection.LOCAL_MACHINE);
    private readonly string folder = Path.Combine(Path.GetTempPath(), "phonesettings_" + Guid.NewGuid().ToString("N"));

    public PhoneSettingsTests(LayerFixture fixture)
    {
        Assert.True(fixture.Started, "StartServiceLayer failed: " + StartupSL.GetLastErrorMessage());
        // The settings load after the other panels, which are not part of these tests.
        LoadDataSynchronization.SetLoadPhonebookDataReady(true);
        LoadDataSynchronization.SetLoadFPKDataReady(true);
        LoadDataSynchronization.SetLoadRingtoneTransDataReady(true);
        LoadDataSynchronization.SetLoadMusicTransDataReady(true);
        LoadDataSynchronization.SetLoadScreensaverTransDataReady(true);
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        // An absent old password is written back as an empty string, not removed.
        Registry.setValue("AdminPassword", oldPassword ?? "", RegistrySection.LOCAL_MACHINE);
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// The main window's expert mode: the dialog is shown, the password typed and OK pressed.
    /// </summary>
    private static bool OpenExpertMode(string typed)
    {
        return UiThread.Invoke(() =>
        {
            using (AdminPassword dialog = new AdminPassword())
            {
                // Typing and clicking happen in Shown because ShowDialog blocks this UI thread
                // until the dialog closes.
                dialog.Shown += delegate
                {
                    dialog.Controls.Find("textBoxPassword", true)[0].Text = typed;
                    ((Button)dialog.Controls.Find("buttonOk", true)[0]).PerformClick();
                };
                dialog.ShowDialog();
                // Expert mode counts as open only when OK was pressed and VerifyAdminPassword also
                // returns true.
                return dialog.OkPressed() && dialog.VerifyAdminPassword();
            }
        });
    }

    /// <summary>A settings panel that has read the settings from the phone.</summary>
    private static PanelHost Settings()
    {
        PanelHost host = new PanelHost(h =>
        {
            // The panel gets the connection controller shared with the rest of the service layer,
            // passed by ref as a static field.
            PhoneSettingsUserControl panel = new PhoneSettingsUserControl(ref StartupSL._ConnectionControllerInstance);
            panel.DordeRixEvent += h.Record;
            return panel;
        });
        // Up to 600 waits of 100 ms, about one minute; an enabled tool strip is taken as the sign
        // that the settings were read.
        for (int i = 0; i < 600 && !host.Invoke(() => host.Find("toolStripPhoneSettings").Enabled); i++)
            Thread.Sleep(100);
        Assert.True(host.Invoke(() => host.Find("toolStripPhoneSettings").Enabled), "the settings were not read");
        return host;
    }

    private static string Cell(PanelHost host, string grid, int row, int column)
    {
        // Convert.ToString turns a null cell value into an empty string, so a missing value fails
        // the Equal with a readable message instead of throwing.
        return host.Invoke(() => Convert.ToString(((DataGridView)host.Find(grid)).Rows[row].Cells[column].Value));
    }

    [Fact]
    public void ExpertModeChangesContrastAndSkinOnThePhone()
    {
        // A random password for each run, so a value left in the registry from another run cannot
        // match it.
        string password = "Expert-" + Guid.NewGuid().ToString("N");
        Registry.setValue("AdminPassword", password, RegistrySection.LOCAL_MACHINE);
        Assert.True(OpenExpertMode(password));

        int contrast;
        string skin;
        using (PanelHost host = Settings())
        {
            host.Invoke(() =>
            {
                NumericUpDown contrastBox = (NumericUpDown)host.Find("numericUpDownContrast");
                ComboBox skins = (ComboBox)host.Find("comboBoxSkin");
                Assert.True(skins.Items.Count > 1, "the phone offers no skins to choose");
                // Contrast steps by one and wraps at 7: 2 becomes 3, 6 becomes 0. The skin index
                // likewise moves to the next item and wraps to 0 past the last.
                contrastBox.Value = (contrastBox.Value + 1) % 7;
                skins.SelectedIndex = (skins.SelectedIndex + 1) % skins.Items.Count;
                ((ToolStrip)host.Find("toolStripPhoneSettings")).Items["toolStripButtonSave"].PerformClick();
            });
            host.WaitFor(OSM_EVENTREASON.UPDATE_COMPLETED);
            // The values are taken from the same controls after the save, to compare with what a
            // new panel reads from the phone.
            contrast = host.Invoke(() => (int)((NumericUpDown)host.Find("numericUpDownContrast")).Value);
            skin = host.Invoke(() => Convert.ToString(((ComboBox)host.Find("comboBoxSkin")).SelectedItem));
        }

        // read back from the phone
        using (PanelHost host = Settings())
        {
            Assert.Equal(contrast, host.Invoke(() => (int)((NumericUpDown)host.Find("numericUpDownContrast")).Value));
            Assert.Equal(skin, host.Invoke(() => Convert.ToString(((ComboBox)host.Find("comboBoxSkin")).SelectedItem)));
        }
    }

    [Fact]
    public void CanonicalSettingsAreImportedFromAFileAndSaved()
    {
        string file = Path.Combine(folder, "canonical.xml");
        // The test expects 49 in row 0 and 89 in row 2 of the canonical grid, and the lookup pair
        // in the first row of the dials grid.
        File.WriteAllText(file, "<canonicalDialSettings><countryCode>49</countryCode><areaCode>89</areaCode>"
            + "<lookUp><localCode>0711</localCode><internationalCode>+49711</internationalCode></lookUp></canonicalDialSettings>");
        // Canonical dial settings are a feature of TDM phones; the stand-in plays a SIP phone.
        PhoneFeatureManager features = StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance();
        // The flag is restored in finally because this feature manager belongs to the connection
        // controller that every test shares.
        bool canonicum = features.isCanonicumEnabled;
        features.isCanonicumEnabled = true;
        try
        {
            using (PanelHost host = Settings())
            {
                // The import's true result is checked first, then the UPDATE_COMPLETED event that
                // the save raises.
                Assert.True(host.Invoke(() => ((PhoneSettingsUserControl)host.Panel).ImportCanonicalSettingsAndSave(file)));
                host.WaitFor(OSM_EVENTREASON.UPDATE_COMPLETED);
            }

            // read back from the phone
            using (PanelHost host = Settings())
            {
                Assert.Equal("49", Cell(host, "dataGridViewCanonical", 0, 1));
                Assert.Equal("89", Cell(host, "dataGridViewCanonical", 2, 1));
                Assert.Equal("0711", Cell(host, "dataGridViewDials", 0, 0));
                Assert.Equal("+49711", Cell(host, "dataGridViewDials", 0, 1));
            }
        }
        finally
        {
            features.isCanonicumEnabled = canonicum;
        }
    }

    [Fact]
    public void AWrongAdminPasswordKeepsExpertModeClosed()
    {
        Registry.setValue("AdminPassword", "Expert-" + Guid.NewGuid().ToString("N"), RegistrySection.LOCAL_MACHINE);
        // A wrong password must keep expert mode closed even though OK is pressed.
        Assert.False(OpenExpertMode("expert"));
        // without a password set nothing opens it, not even an empty one
        Registry.setValue("AdminPassword", "", RegistrySection.LOCAL_MACHINE);
        Assert.False(OpenExpertMode(""));
    }
}
