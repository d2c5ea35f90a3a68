/*
 * Drives the service layer started by LayerFixture the way the window's panels do. The tests run
 * one after another and share the phone stub's stored state. Each load helper installs a new data
 * cache in the static cache factory. It feeds the action's worker result into that cache and
 * accepts it, so only later edits count as changes. The write tests reload from the phone
 * afterwards, so the values checked come from the phone and not from the local cache.
 */
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using OperaPhoneManager;
using PhoneCommunicationManager;
using Xunit;

/// <summary>
/// The window's service layer against the service and the phone stand-in, called as the window's
/// panels call it.
/// </summary>
public class LayerTests : IClassFixture<LayerFixture>
{
    private readonly LayerFixture fixture;

    public LayerTests(LayerFixture fixture)
    {
        this.fixture = fixture;
        // Every test fails here with the layer's own message when the fixture could not start it.
        Assert.True(fixture.Started, "StartServiceLayer failed: " + StartupSL.GetLastErrorMessage());
    }

    private static BackgroundWorker Worker()
    {
        BackgroundWorker worker = new BackgroundWorker();
        // The actions run as BackgroundWorker jobs, so the worker must allow progress reports and
        // cancellation as the panels' workers do.
        worker.WorkerReportsProgress = true;
        worker.WorkerSupportsCancellation = true;
        return worker;
    }

    /// <summary>
    /// Loads the phone book into a new data cache as the phone book panel does.
    /// </summary>
    private static PhoneDataCache.PhoneBookMaintenanceTableDataTable LoadPhoneBook()
    {
        // Init replaces the previous test's cache, so each load starts from an empty phone book.
        DataCacheFactory.Init(new PhoneDataCache());
        DoWorkEventArgs e = new DoWorkEventArgs(null);
        new PhoneBookMaintananceActionSL().Load(Worker(), e);
        DataCacheFactory cache = DataCacheFactory.GetDataCacheFactory();
        foreach (EntryDataStore entry in (ArrayList)e.Result)
        {
            // Entries the load marks as needing modification are merged into existing rows, and
            // the others are added.
            if (!entry.DataStoreNeedsModification())
                entry.AddEntryToDataStore();
            else
                entry.ModifyEntryToDataStore();
        }
        cache.SetDataSetLoaded();
        return cache.GetPhoneBookMaintenanceTable();
    }

    private static PhoneDataCache.PhoneBookMaintenanceTableRow Row(PhoneDataCache.PhoneBookMaintenanceTableDataTable table, string lastName)
    {
        // Returns null when no row has that last name, and throws if more than one does.
        return table.Cast<PhoneDataCache.PhoneBookMaintenanceTableRow>().SingleOrDefault(r => r.LastName == lastName);
    }

    [Fact]
    public void ConnectReadsThePhonesFeatures()
    {
        ConnectionController controller = StartupSL._ConnectionControllerInstance;
        Assert.True(controller.IsConnectedToSL());
        Assert.True(controller.IsConnectedToPhone());
        PhoneFeatureManager features = controller.GetPhoneFeatureManagerInstance();
        Assert.Equal("SIP", features.phoneSwType);
        Assert.Equal("DordeRix 60", features.phoneHwType);
        Assert.Equal("3001", features.DN);
        // SIP from V2 on: programmable keys and user data management S1.
        Assert.True(features.isFPKEnabled);
        Assert.True(features.isUserDataManagementS1Enabled);
    }

    [Fact]
    public void AnOcmsItemThePhoneLacksGivesNullAndTheErrorId()
    {
        ConnectionController controller = StartupSL._ConnectionControllerInstance;
        // An item the phone does not have gives null, and the error id passed in becomes the
        // controller's last error.
        Assert.Null(controller.RequestOcms("no-such-item", "PCMMsgGetDataError"));
        Assert.Equal("PCMMsgGetDataError", controller.GetLastErrorMessage());
    }

    [Fact]
    public void LoadReadsThePhoneBookThePhoneHolds()
    {
        PhoneDataCache.PhoneBookMaintenanceTableDataTable table = LoadPhoneBook();
        // Three entries; the save test changes and replaces others than Jones, keeping the count.
        Assert.Equal(3, table.Count);
        Assert.Equal("Carol", Row(table, "Jones").FirstName);
        Assert.Equal("3005", Row(table, "Jones").Business1);
    }

    [Fact]
    public void SavedAddedChangedAndDeletedEntriesAreReadBack()
    {
        PhoneDataCache.PhoneBookMaintenanceTableDataTable table = LoadPhoneBook();
        DataCacheFactory cache = DataCacheFactory.GetDataCacheFactory();
        cache.AddRowToPhoneBookMaintenanceTable("", DefImageType.B1, "Young", "Carl", "3004", "", "", "", "", "", "", "", "", null, false, null, "");
        Row(table, "Miller").FirstName = "Anne";
        Row(table, "Smith").Delete();

        // The panel's argument list: items 6 to 8 are the changed, added and deleted entries.
        ArrayList arguments = new ArrayList(new object[6]);
        // The changes are built from the cache as XML documents in the order changed, added,
        // deleted, which fills positions 6, 7 and 8.
        arguments.Add(cache.MakeXmlModifiedEnbEntriesForSLXmlDoc());
        arguments.Add(cache.MakeXmlAddedEnbEntriesForSLXmlDoc());
        arguments.Add(cache.MakeXmlDeletedEnbEntriesForSLXmlDoc());
        new PhoneBookMaintananceActionSL().Save(Worker(), new DoWorkEventArgs(arguments));

        // Reloading reads the phone again. One entry was added and one deleted, so the count of
        // three is unchanged.
        table = LoadPhoneBook();
        Assert.Equal(3, table.Count);
        Assert.Equal("Anne", Row(table, "Miller").FirstName);
        Assert.Equal("3004", Row(table, "Young").Business1);
        Assert.Null(Row(table, "Smith"));
    }

    /// <summary>
    /// Loads the programmable keys into a new key cache as the key panel does.
    /// </summary>
    private static FPKDataCache.FPK_UserConfig_StandardDataTable LoadKeys()
    {
        DataCacheFactoryFPKS.Init(new FPKDataCache());
        DoWorkEventArgs e = new DoWorkEventArgs(null);
        new FreeProgKeyActionSL().Load(Worker(), e);
        FPKDataCache.FPK_UserConfig_StandardDataTable keys = DataCacheFactoryFPKS.GetDataCacheFactory().GetFPK_UserConfig_StandardDataTable();
        // The result list may hold other objects, so only key rows are taken.
        foreach (FPKDataCache.FPK_UserConfig_StandardRow key in ((ArrayList)e.Result).OfType<FPKDataCache.FPK_UserConfig_StandardRow>())
            keys.Rows.Add(key);
        // Accepting the changes makes the loaded keys count as unchanged, so only later edits are
        // saved as changes.
        keys.AcceptChanges();
        return keys;
    }

    [Fact]
    public void ProgrammableKeysAreLoadedAndASavedKeyIsReadBack()
    {
        FPKDataCache.FPK_UserConfig_StandardDataTable keys = LoadKeys();
        Assert.Equal(18, keys.Count);

        FPKDataCache.FPK_UserConfig_StandardRow key = keys.Cast<FPKDataCache.FPK_UserConfig_StandardRow>().Single(r => r.FPK_ID.ToString() == "101");
        key.Fct_ID = "1";
        key.FPK_Label = "Boss";
        key.Parameter01 = "5555";
        // The worker argument is null, so Save reaches the edited row only through the key cache
        // that LoadKeys installed.
        new FreeProgKeyActionSL().Save(Worker(), new DoWorkEventArgs(null));

        // LoadKeys installs a new cache, so these values are read back from the phone.
        key = LoadKeys().Cast<FPKDataCache.FPK_UserConfig_StandardRow>().Single(r => r.FPK_ID.ToString() == "101");
        Assert.Equal("1", key.Fct_ID.ToString());
        Assert.Equal("Boss", key.FPK_Label);
        Assert.Equal("5555", key.Parameter01);
    }

    [Fact]
    public void DisplayContrastIsReadAndAWrittenOneIsReadBack()
    {
        PhoneSettingsConsistencyChecker checker = StartupSL._PhoneSettingsConsistencyChecker;
        DataCacheFactorySettings settings = DataCacheFactorySettings.GetDataCacheFactory();
        DoWorkEventArgs e = new DoWorkEventArgs(null);
        // The download stores the phone's contrast in the shared settings cache, where GetContrast
        // reads it.
        Assert.True(checker.SendRequestToDownloadDisplayContrast(Worker(), e));
        Assert.Equal(3, settings.GetContrast());

        Assert.True(settings.SetContrast(5));
        Assert.True(checker.WriteDisplayContrast(Worker(), e));
        // The local value is reset to 0, so a 5 after the next download can only come from the
        // phone.
        settings.SetContrast(0);
        Assert.True(checker.SendRequestToDownloadDisplayContrast(Worker(), e));
        Assert.Equal(5, settings.GetContrast());
    }

    [Fact]
    public void AConversionFailingOnAnInvalidCharacterIsRetriedWithoutIt()
    {
        string xsl = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">"
            + "<xsl:output method=\"text\"/><xsl:template match=\"/\"><xsl:value-of select=\"/a\"/></xsl:template></xsl:stylesheet>";
        Assert.Equal("xy", XmlConverter.MakeStringConversion("<a>x\u0001y</a>", xsl));
    }

    [Fact]
    public void AnImageOnThePhoneIsListedAndFetched()
    {
        ArrayList images = StartupSL._FileLinkManager.getImageList(false);
        Assert.Contains(LayerFixture.ImagePhonePath, images.Cast<string>());
        // getFile returns the path of the local copy it fetched.
        string local = StartupSL._FileLinkManager.getFile(null, LayerFixture.ImagePhonePath);
        Assert.Equal(LayerFixture.ImageBytes, File.ReadAllBytes(local));
    }

    [Fact]
    public void AnUploadedImageCountsInTheUserSpaceAndIsDeletedAgain()
    {
        FileLinkManager files = StartupSL._FileLinkManager;
        string phoneFile = "/data/images/upload.png";
        // sendFile is given only the phone path, so the bytes are written where the layer keeps
        // its local copy of that path under its root directory.
        string cached = Path.Combine(FileLinkManager.getRootDirectory(), "data", "images", "upload.png");
        Directory.CreateDirectory(Path.GetDirectoryName(cached));
        File.WriteAllBytes(cached, new byte[1000]);
        // Earlier tests may have changed the used space, so the check compares against this value
        // and not against a fixed number.
        long used = files.getPhoneUserDataSpace().UsedBytes;

        Assert.True(files.sendFile(null, phoneFile));
        Assert.Equal(used + 1000, files.getPhoneUserDataSpace().UsedBytes);
        Assert.Contains(phoneFile, files.getImageList(false).Cast<string>());

        // The upload is deleted so that the phone's image list is the same for later runs.
        Assert.True(files.DeleteFile(phoneFile));
        Assert.DoesNotContain(phoneFile, files.getImageList(false).Cast<string>());
    }
}
