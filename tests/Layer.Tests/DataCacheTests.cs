using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using OperaPhoneManager;
using OsmRegistry;
using PhoneCommunicationManager;
using Xunit;

/// <summary>
/// The data rules the phone book, CSV and key jobs rest on, without the phone: phone book replies
/// as the phone sends them go through the layer's own parsers into the cache, and the requests for
/// the service are built from the changes.
/// </summary>
public class DataCacheTests
{
    private static readonly string GroupReply =
        "<opera_method method=\"readGroupData\" type=\"response\"><parameter name=\"Acknowledge\">SUCCESS</parameter><parameter name=\"GroupData\"><![CDATA[<group>"
        + "<Entry><CallGroup>1</CallGroup><CallGroupName>Friends</CallGroupName><fileinfo directory=\"\" name=\"\"/></Entry>"
        + "<Entry><CallGroup>2</CallGroup><CallGroupName>Work</CallGroupName><fileinfo directory=\"/data/ringtones\" name=\"ring.wav\"/></Entry>"
        + "</group>]]></parameter></opera_method>";

    private static string Entry(string id, string surname, string group, string defaultNumber)
    {
        return "<Entry><UniqueID>" + id + "</UniqueID><Surname>" + surname + "</Surname><Firstname>Anna</Firstname><Office>300" + id
            + "</Office><Office2/><Mobile/><Private/><Address/><Address2/><Company/><JobFunction/><Email/><Group>" + group
            + "</Group><DefaultNumber>" + defaultNumber + "</DefaultNumber><VoiceDial>false</VoiceDial><Picture/><ExternalID/></Entry>";
    }

    private static readonly string PhonebookReply =
        "<opera_method method=\"readPbData\" type=\"response\"><parameter name=\"Acknowledge\">SUCCESS</parameter><parameter name=\"PhonebookData\"><![CDATA[<phonebook>"
        + Entry("11", "Smith", "2", "B1") + Entry("12", "Jones", "0", "0") + Entry("13", "Brown", "1", "B1")
        + "</phonebook>]]></parameter></opera_method>";

    /// <summary>Runs one of the phone book checker's reply parsers on a reply.</summary>
    private static void Store(object checker, string method, string reply, DoWorkEventArgs e)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(reply);
        BackgroundWorker worker = new BackgroundWorker();
        worker.WorkerReportsProgress = true;
        checker.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(checker, new object[] { worker, e, doc });
    }

    /// <summary>
    /// Loads the replies into a new cache as the phone book panel applies a load result.
    /// </summary>
    private static DataCacheFactory LoadPhoneBook()
    {
        // LocalizePCM needs the setting; an empty one means the UI culture, as the layer writes it itself
        if (Registry.getValue("Culture", RegistrySection.LocalMachine) == null)
            Registry.setValue("Culture", "", RegistrySection.LocalMachine);
        DataCacheFactory.Init(new PhoneDataCache());
        PhonebookConsistencyChecker checker = new PhonebookConsistencyChecker();
        DoWorkEventArgs e = new DoWorkEventArgs(null);
        Store(checker, "StoreMessageToGroupDataCache", GroupReply, e);
        Store(checker, "StoreMessageToPhonebookDataCache", PhonebookReply, e);
        foreach (EntryDataStore entry in (ArrayList)e.Result)
            entry.AddEntryToDataStore();
        DataCacheFactory cache = DataCacheFactory.GetDataCacheFactory();
        cache.SetDataSetLoaded();
        return cache;
    }

    private static XmlDocument Inner(string request)
    {
        XmlDocument outer = new XmlDocument();
        outer.LoadXml(request);
        XmlDocument inner = new XmlDocument();
        inner.LoadXml(outer.SelectSingleNode("opera_method/parameter").InnerText);
        return inner;
    }

    [Fact]
    public void PhoneBookReplyIsCachedAndItsChangesAreBuiltForTheService()
    {
        DataCacheFactory cache = LoadPhoneBook();
        // an entry without default number (the phone's "0") is kept too
        Assert.Equal(3, cache.GetPhoneBookMaintenanceTable().Count);
        Assert.Equal("Work", cache.GetRowFromPhoneBookMaintenanceTableWithId("11").GroupId);

        cache.GetRowFromPhoneBookMaintenanceTableWithId("12").LastName = "Jonas";
        cache.GetRowFromPhoneBookMaintenanceTableWithId("11").Delete();
        // an image the phone deleted is marked removed, and only that image
        cache.ImageRowToBeDeletedFromDataCache(new ArrayList(), "face.png", "/data/images/face.png");
        ArrayList added = new ArrayList();
        cache.PBERowsToBeAddedToDataCache(added, "", DefImageType.B1, "Young", "Carl", "3004", "", "", "", "", "", "", "", "", "2", false, "", "");
        Assert.False(((EntryDataStore)added[0]).Removed);
        ((EntryDataStore)added[0]).AddEntryToDataStore();

        XmlNode changed = Inner(cache.MakeXmlModifiedEnbEntriesForSL()).SelectSingleNode("phonebook/Entry");
        Assert.Equal("12", changed["UniqueID"].InnerText.Trim());
        Assert.Equal("Jonas", changed["Surname"].InnerText.Trim());
        Assert.Equal("0", changed["Group"].InnerText.Trim());
        Assert.Equal("0", changed["DefaultNumber"].InnerText.Trim());

        XmlNode newEntry = Inner(cache.MakeXmlAddedEnbEntriesForSL()).SelectSingleNode("phonebook/Entry");
        Assert.Null(newEntry["UniqueID"]);
        Assert.Equal("2", newEntry["Group"].InnerText.Trim());
        Assert.Equal("B1", newEntry["DefaultNumber"].InnerText.Trim());

        XmlNodeList deleted = Inner(cache.MakeXmlDeletedEnbEntriesForSL()).SelectNodes("selection/sel");
        Assert.Equal("ID11", deleted.Cast<XmlNode>().Single().Attributes["id"].Value.Trim());

        // the rows of an id are replaced while another row is already marked deleted
        PhoneDataCache.PhoneBookMaintenanceTableRow jonas = cache.GetRowFromPhoneBookMaintenanceTableWithId("12");
        cache.ModifyPBE("12");
        Assert.Equal(System.Data.DataRowState.Deleted, jonas.RowState);
    }

    [Fact]
    public void ADeletedGroupLeavesItsContactsAndGoesOutAsABlankSlot()
    {
        DataCacheFactory cache = LoadPhoneBook();
        cache.GetRowFromGroupTableWithId("Friends").Delete();
        Assert.Equal("", cache.GetRowFromPhoneBookMaintenanceTableWithId("13").GroupId);

        XmlNodeList slots = Inner(cache.MakeXmlWholeGroupsForSL("/data/ringtones")).SelectNodes("group/Entry");
        Assert.Equal(16, slots.Count);
        Assert.Equal("", slots[0]["CallGroupName"].InnerText);
        Assert.Equal("Work", slots[1]["CallGroupName"].InnerText);
        Assert.Equal("ring.wav", slots[1]["fileinfo"].Attributes["name"].Value);

        // the contact is only moved, so the deleted-groups request names no contact
        cache.GetRowFromPhoneBookMaintenanceTableWithId("11").Delete();
        Assert.Empty(Inner(cache.MakeXmlDeletedGroupsForSL()).SelectNodes("selection/sel"));
    }

    [Fact]
    public void CsvExportThenImportGivesTheSameEntries()
    {
        DataCacheFactory.Init(new PhoneDataCache());
        DataCacheFactory cache = DataCacheFactory.GetDataCacheFactory();
        ArrayList entries = new ArrayList();
        cache.PBERowsToBeAddedToDataCache(entries, "5", DefImageType.B2, "Miller; Jr", "Anna", "0891", "0892", "", "", "Main St 1", "", "ACME", "", "a@b.de", "0", false, "", "");
        cache.PBERowsToBeAddedToDataCache(entries, "6", DefImageType.DF, "Nobody", "", "", "", "", "", "", "", "", "", "", "0", false, "", "");
        foreach (EntryDataStore entry in entries)
            entry.AddEntryToDataStore();

        string file = Path.Combine(Path.GetTempPath(), "pb_" + Guid.NewGuid().ToString("N") + ".csv");
        try
        {
            PhoneBookMaintananceActionCsv csv = new PhoneBookMaintananceActionCsv();
            csv.Save(null, new DoWorkEventArgs(null), file);
            DoWorkEventArgs e = new DoWorkEventArgs(null);
            csv.Load(null, e, file);

            PhoneBookEntryV[] read = ((ArrayList)e.Result).Cast<PhoneBookEntryV>().ToArray();
            Assert.Equal(2, read.Length);
            // the file's separator inside a value is written as the other one
            Assert.Equal("Miller, Jr", read[0].lastName);
            Assert.Equal("0892", read[0].business2);
            Assert.Equal("Main St 1", read[0].address1);
            Assert.Equal(DefImageType.B2, read[0].defImgType);
            Assert.Equal("", read[0].Id);
            Assert.Equal(DefImageType.DF, read[1].defImgType);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void LoadedKeysAreHandedToTheWindowAndOnlyAnEditedKeyCountsAsChanged()
    {
        FPKDataCache data = new FPKDataCache();
        DataCacheFactoryFPKS.Init(data);
        DataCacheFactoryFPKS cache = DataCacheFactoryFPKS.GetDataCacheFactory();
        // the function list as the key loader stores it: one function with a parameter, one with a subfunction
        FPKDataCache.FPKFunctionsRow dial = cache.AddFPKFunction("2", "DIAL", "DIAL", true, true);
        cache.AddFPKParameters(dial, "0", "", "false", "");
        FPKDataCache.FPKFunctionsRow forward = cache.AddFPKFunction("6", "FWD", "FWD", false, true);
        FPKDataCache.FPKSubFunctionsRow all = cache.AddFPKSubFunction(forward, "0", "ALL", "ALL", "");
        cache.AddFPKParameters(all, "0", "", "false", "");
        cache.AddFPKParameters(all, "1", "", "false", "");

        Assert.True(cache.HasSubfunction("6"));
        Assert.False(cache.HasSubfunction("2"));
        // a function's parameter list is not mixed with its subfunctions' lists
        Assert.Single(cache.GetRowFromParametersTableWithParameterId(dial.ParameterID));
        Assert.Equal(2, cache.GetRowFromParametersTableWithParameterId(all.ParameterID).Length);

        // the keys as the loader returns them; the key panel adds them on its own thread
        ArrayList loaded = new ArrayList();
        loaded.Add(cache.AddRowToFPK_UserConfig_StandardTable("301", "Key 1", "2", "Mum", false, "0123", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""));
        loaded.Add(cache.AddRowToFPK_UserConfig_StandardTable("302", "Key 2", "6", "", true, "0", "555", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""));
        Assert.Equal(0, data.FPK_UserConfig_Standard.Count);
        foreach (FPKDataCache.FPK_UserConfig_StandardRow key in loaded)
            data.FPK_UserConfig_Standard.Rows.Add(key);
        data.AcceptChanges();
        cache.GetRowFromFPK_UserConfig_StandardTableWithFPK_ID("301")[0].Parameter01 = "0999";

        FPKDataCache.FPK_UserConfig_StandardDataTable changed = cache.GetModifiedInUserConfig_StandardDataTable();
        Assert.Equal("301", changed.Cast<FPKDataCache.FPK_UserConfig_StandardRow>().Single().FPK_ID);
        Assert.Equal("6", cache.GetRowFromFPK_UserConfig_StandardTableWithFPK_ID("302")[0].Fct_ID);
    }
}
