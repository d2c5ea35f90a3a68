/*
 * Tests contact synchronisation against a contact store kept as one XML file per contact in a temp
 * folder. An environment variable points the synchroniser at that folder. The tests follow one
 * contact from the store to the phone's field form, and a phone change and a new entry back into
 * the store. They also check that contacts in another category are not loaded. The comparison of
 * normalised key fields is tested without any store.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MailSynch;
using Xunit;

public class MailSynchTests
{
    // A contact as a user puts it into the Outlook stand-in: one XML file in <root>/Contacts.
    private static string NewStoreWithContact(string fileName, XElement contact)
    {
        // The environment variable is process-wide, so each test sets it to its own new folder
        // before it calls OpenAccess.
        string root = Path.Combine(Path.GetTempPath(), "olstandin_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "Contacts"));
        // The file name without .xml becomes the entry's EntryID, here "doe".
        contact.Save(Path.Combine(root, "Contacts", fileName + ".xml"));
        Environment.SetEnvironmentVariable("OUTLOOK_STANDIN_DIR", root);
        return root;
    }

    [Fact]
    public void OutlookContactReachesThePhoneFormAndThePhoneChangeAndNewEntryGoBackToOutlook()
    {
        // The UniqueId user property lets the phone entry with UniqueID 7 be matched later. The
        // mapped e-mail comes from the parentheses of the display name and not from Email1Address.
        string root = NewStoreWithContact("doe", new XElement("ContactItem",
            new XElement("LastName", "Doe"), new XElement("FirstName", "John"),
            new XElement("BusinessTelephoneNumber", "+49 (30) 123-4"),
            new XElement("BusinessAddressStreet", "Main St 1"), new XElement("BusinessAddressPostalCode", "10115"),
            new XElement("BusinessAddressCity", "Berlin"),
            new XElement("Email1Address", "/o=ex/cn=jd"), new XElement("Email1DisplayName", "John (john.doe@example.com)"),
            new XElement("UserProperty", new XAttribute("Name", "UniqueId"), "7")));
        OutlookSynch sync = new OutlookSynch();
        sync.OpenAccess();
        // LoadMailCache returns how many contacts it loaded into the cache.
        Assert.Equal(1, sync.LoadMailCache(null));

        // Outlook -> phone: the panel maps each cache entry to a phone book entry.
        sync.CacheReset();
        Assert.True(sync.CacheMoveNext());
        PhoneBookEntry toPhone = sync.MappingOCEToPBE((MailCacheEntry)sync.CacheCurrent);
        // Address parts are packed into tagged fields, with the street in Address1 and the postal
        // code and city in Address2.
        Assert.Equal("Str:Main St 1;", toPhone.Address1);
        Assert.Equal("Zip:10115;City:Berlin;", toPhone.Address2);
        Assert.Equal("john.doe@example.com", toPhone.Email);
        Assert.Equal("doe", toPhone.EntryID);

        // phone -> Outlook: the entry with the same unique id is found and updated, a new one appended.
        PhoneBookEntry onPhone = new PhoneBookEntry { LastName = "Doe", FirstName = "John", Business1 = "555", UniqueID = "7",
            Address1 = "Str:Elm St 2;", Address2 = "", Email = "" };
        string trace = null;
        MailCacheEntry found = null;
        // This result means the same unique id and the same key fields. The matching entry is
        // handed back through found.
        Assert.Equal(COMPARISON_RESULT.EQUID_EQKEY, sync.FindEntryInMailCache(onPhone, ref trace, ref found));
        found.UpdateFromPhonbookEntry(new PhoneBookEntry { LastName = "Doe", FirstName = "John", Business1 = "555", UniqueID = "7", Address1 = "Str:Elm St 2;" });
        MailCacheEntry added = new MailCacheEntry();
        added.UpdateFromPhonbookEntry(new PhoneBookEntry { LastName = "Roe", FirstName = "Jane", Mobile = "0170 1", UniqueID = "8", Address1 = "", Address2 = "" });
        sync.AddEntryToCache(added);
        // Both the updated and the appended entry are written, so the count is 2.
        Assert.Equal(2, sync.SaveMailCache(null, true));
        sync.CloseAccess();

        XElement doe = XElement.Load(Path.Combine(root, "Contacts", "doe.xml"));
        Assert.Equal("555", (string)doe.Element("BusinessTelephoneNumber"));
        // The tagged "Str:Elm St 2;" is unpacked back into the plain street field.
        Assert.Equal("Elm St 2", (string)doe.Element("BusinessAddressStreet"));
        // The new contact's file name is not known in advance, so it is found as the only file
        // other than doe.xml.
        XElement roe = Directory.GetFiles(Path.Combine(root, "Contacts"), "*.xml").Where(f => !f.EndsWith("doe.xml"))
            .Select(XElement.Load).Single();
        Assert.Equal("Roe", (string)roe.Element("LastName"));
        Assert.Equal("8", roe.Elements("UserProperty").Single(p => (string)p.Attribute("Name") == "UniqueId").Value);
        // New contacts get the category that load uses to select the synchronised contacts.
        Assert.Equal(CommonMailSynch.SIEMENS_PHONE_BOOK_ENTRY, (string)roe.Element("Categories"));
    }

    [Fact]
    public void ContactWithAnotherCategoryStaysOutOfTheCache()
    {
        NewStoreWithContact("private", new XElement("ContactItem",
            new XElement("LastName", "Poe"), new XElement("Categories", "Family")));
        OutlookSynch sync = new OutlookSynch();
        sync.OpenAccess();
        // A contact filed under another category is not loaded, so the cache stays empty.
        Assert.Equal(0, sync.LoadMailCache(null));
        sync.CloseAccess();
    }

    [Fact]
    public void ComparisonIgnoresPhoneFormattingButSeesAChangeOnEitherSide()
    {
        // Cache keys hold lowercase names and phone numbers as digits only, so "+49 (30) 123-4" is
        // stored as "49301234". All other keys are empty so they take no part.
        MailCacheEntry cached = new MailCacheEntry { keyLastName = "doe", keyFirstName = "john", keyBusinessPhone = "49301234",
            keyCompany = "", keyMobilePhone = "", keyJobTitle = "", keyBusinessPhone2 = "", keyHomePhone = "",
            keyEmail = "", keyEmail2 = "", keyEmail3 = "", keyEmailSelected = "" };
        Func<string, string, PhoneBookEntry> phone = (last, business) => MailCacheEntry.preprocessPhonebookEntry(
            new PhoneBookEntry { LastName = last, FirstName = "John", Business1 = business });

        // preprocessPhonebookEntry normalises the phone side the same way, so the formatted number
        // matches "49301234".
        Assert.True(cached.CompareWithPhonebookEntry(phone("Doe", "+49 (30) 123-4")));
        // "+49 30 999" becomes "4930999", which differs from "49301234".
        Assert.False(cached.CompareWithPhonebookEntry(phone("Doe", "+49 30 999")));
        Assert.False(cached.CompareWithPhonebookEntry(phone("Dough", "+49 (30) 123-4")));
        // a field empty on one side takes no part
        Assert.True(cached.CompareWithPhonebookEntry(phone("Doe", "")));
    }
}
