// Stand-in for Microsoft.Office.Interop.Outlook (Outlook is a host program that no package registry
// serves): only the types and members MailSynch/OutlookSynch uses. Contacts are kept on disk so
// they last between runs, one XML file per contact:
//   <root>/Contacts/<EntryID>.xml      the default contacts folder
//   <root>/<Other>/<EntryID>.xml       further contact folders (any sub-directory of <root>)
// <root> is %OUTLOOK_STANDIN_DIR%, else <ApplicationData>/OutlookStandIn (~/.config/OutlookStandIn
// under Mono). A contact file holds one element per property (LastName, FirstName, CompanyName,
// BusinessTelephoneNumber, Email1Address ...), <UserProperty Name="..."> elements and Categories.
// Nothing is created here except what the program saves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
	public enum OlItemType { olMailItem = 0, olContactItem = 2, olPostItem = 6 }

	public enum OlDefaultFolders { olFolderContacts = 10 }

	public enum OlUserPropertyType { olText = 1 }

	public enum OlSaveAsType { olMSG = 3 }

	/// <summary>Stand-in: where the contact folders live.</summary>
	internal static class Store
	{
		internal const string ContactsFolderName = "Contacts";

		internal static string Root
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("OUTLOOK_STANDIN_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OutlookStandIn");
				dir = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		// MAPI_E_NOT_FOUND, as Outlook reports an unknown entry id
		internal static COMException NotFound(string what)
		{
			return new COMException("The item could not be found: " + what, unchecked((int)0x8004010F));
		}
	}

	/// <summary>Stand-in: the Outlook application object.</summary>
	public class Application
	{
		public string Version
		{
			get { return typeof(Application).Assembly.GetName().Version.ToString(); }
		}

		public NameSpace GetNamespace(string Type)
		{
			if (Type != "MAPI")
				throw new COMException("Unknown namespace type: " + Type);
			return new NameSpace();
		}

		public object CreateItem(OlItemType ItemType)
		{
			if (ItemType != OlItemType.olContactItem)
				throw new COMException("This stand-in only holds contact items.");
			return new ContactItem(null);
		}

		public object CreateItemFromTemplate(string TemplatePath, object InFolder)
		{
			ContactItem item = ContactItem.Read(TemplatePath, (MAPIFolder)InFolder);
			item.Detach();
			return item;
		}
	}

	/// <summary>Stand-in: the MAPI namespace over the folders under the stand-in's root.</summary>
	public class NameSpace
	{
		public Folders Folders
		{
			get { return new Folders(new[] { new MAPIFolder(Store.Root) }); }
		}

		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
		{
			string dir = Path.Combine(Store.Root, Store.ContactsFolderName);
			Directory.CreateDirectory(dir);
			return new MAPIFolder(dir);
		}

		public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
		{
			if (EntryIDFolder == null || EntryIDFolder.Split('/').Contains(".."))
				throw Store.NotFound(EntryIDFolder);
			string dir = Path.Combine(Store.Root, EntryIDFolder.Replace('/', Path.DirectorySeparatorChar));
			if (!Directory.Exists(dir))
				throw Store.NotFound(EntryIDFolder);
			return new MAPIFolder(dir);
		}

		public object GetItemFromID(string EntryIDItem, object EntryIDStore)
		{
			if (string.IsNullOrEmpty(EntryIDItem) || EntryIDItem.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				throw Store.NotFound(EntryIDItem);
			string file = Directory.GetFiles(Store.Root, EntryIDItem + ".xml", SearchOption.AllDirectories).FirstOrDefault();
			if (file == null)
				throw Store.NotFound(EntryIDItem);
			return ContactItem.Read(file, new MAPIFolder(Path.GetDirectoryName(file)));
		}

		/// <summary>No dialog in the stand-in: the default contacts folder is picked.</summary>
		public MAPIFolder PickFolder()
		{
			return GetDefaultFolder(OlDefaultFolders.olFolderContacts);
		}

		public void Logoff()
		{
		}
	}

	/// <summary>Stand-in: a folder is a directory; the root holds mail, its sub-directories contacts.</summary>
	public class MAPIFolder
	{
		internal readonly string Dir;

		internal MAPIFolder(string dir)
		{
			Dir = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar);
		}

		private bool IsRoot
		{
			get { return Dir == Store.Root; }
		}

		public string EntryID
		{
			get { return IsRoot ? "" : Dir.Substring(Store.Root.Length + 1).Replace(Path.DirectorySeparatorChar, '/'); }
		}

		public string Name
		{
			get { return Path.GetFileName(Dir); }
		}

		public OlItemType DefaultItemType
		{
			get { return IsRoot ? OlItemType.olMailItem : OlItemType.olContactItem; }
		}

		public Folders Folders
		{
			get { return new Folders(Directory.GetDirectories(Dir).OrderBy(d => d).Select(d => new MAPIFolder(d))); }
		}

		public Items Items
		{
			get { return new Items(Directory.GetFiles(Dir, "*.xml").OrderBy(f => f).Select(f => ContactItem.Read(f, this))); }
		}
	}

	/// <summary>Stand-in: the sub-folders of a folder.</summary>
	public class Folders : IEnumerable
	{
		private readonly List<MAPIFolder> list;

		internal Folders(IEnumerable<MAPIFolder> folders)
		{
			list = folders.ToList();
		}

		public int Count
		{
			get { return list.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	/// <summary>Stand-in: the contacts of a folder as they were when Items was read.</summary>
	public class Items
	{
		private readonly List<ContactItem> list;
		private int next;

		internal Items(IEnumerable<ContactItem> items)
		{
			list = items.ToList();
		}

		public int Count
		{
			get { return list.Count; }
		}

		public object GetFirst()
		{
			next = 0;
			return GetNext();
		}

		public object GetNext()
		{
			return next < list.Count ? list[next++] : null;
		}

		/// <summary>Understands the one form OutlookSynch uses: [Property]="value".</summary>
		public object Find(string Filter)
		{
			Match m = Regex.Match(Filter ?? "", "^\\s*\\[([^\\]]+)\\]\\s*=\\s*\"(.*)\"\\s*$");
			if (!m.Success)
				throw new COMException("Cannot parse condition: " + Filter);
			return list.FirstOrDefault(c => c.Lookup(m.Groups[1].Value) == m.Groups[2].Value);
		}
	}

	/// <summary>Stand-in: a contact, read from and saved to its XML file.</summary>
	public class ContactItem
	{
		private readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		private readonly Dictionary<string, string> userProps = new Dictionary<string, string>();
		private MAPIFolder folder;
		private string file;
		private byte[] picture;

		internal ContactItem(MAPIFolder folder)
		{
			this.folder = folder;
		}

		private string Get([CallerMemberName] string name = null)
		{
			string v;
			return fields.TryGetValue(name, out v) ? v : null;
		}

		private void Set(string value, [CallerMemberName] string name = null)
		{
			if (value == null)
				fields.Remove(name);
			else
				fields[name] = value;
		}

		public string EntryID { get; private set; }
		public DateTime LastModificationTime { get; private set; }

		public string Categories { get { return Get(); } set { Set(value); } }
		public string LastName { get { return Get(); } set { Set(value); } }
		public string FirstName { get { return Get(); } set { Set(value); } }
		public string CompanyName { get { return Get(); } set { Set(value); } }
		public string JobTitle { get { return Get(); } set { Set(value); } }
		public string BusinessTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string Business2TelephoneNumber { get { return Get(); } set { Set(value); } }
		public string MobileTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string HomeTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string BusinessAddress { get { return Get(); } set { Set(value); } }
		public string BusinessAddressStreet { get { return Get(); } set { Set(value); } }
		public string BusinessAddressPostalCode { get { return Get(); } set { Set(value); } }
		public string BusinessAddressCity { get { return Get(); } set { Set(value); } }
		public string BusinessAddressState { get { return Get(); } set { Set(value); } }
		public string BusinessAddressCountry { get { return Get(); } set { Set(value); } }
		public string BusinessAddressPostOfficeBox { get { return Get(); } set { Set(value); } }
		public string Email1Address { get { return Get(); } set { Set(value); } }
		public string Email1DisplayName { get { return Get(); } set { Set(value); } }
		public string Email2Address { get { return Get(); } set { Set(value); } }
		public string Email2DisplayName { get { return Get(); } set { Set(value); } }
		public string Email3Address { get { return Get(); } set { Set(value); } }
		public string Email3DisplayName { get { return Get(); } set { Set(value); } }

		public UserProperties UserProperties
		{
			get { return new UserProperties(userProps); }
		}

		public bool HasPicture
		{
			get { return picture != null; }
		}

		public void AddPicture(string Path)
		{
			picture = File.ReadAllBytes(Path);
		}

		public void RemovePicture()
		{
			picture = null;
		}

		/// <summary>An item never saved goes to the default contacts folder, as in Outlook.</summary>
		public void Save()
		{
			if (folder == null)
				folder = new NameSpace().GetDefaultFolder(OlDefaultFolders.olFolderContacts);
			if (EntryID == null)
				EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
			LastModificationTime = DateTime.Now;
			file = Path.Combine(folder.Dir, EntryID + ".xml");
			Write(file);
		}

		public void SaveAs(string Path, object Type)
		{
			Write(Path);
		}

		public void Delete()
		{
			if (file == null || !File.Exists(file))
				throw Store.NotFound(EntryID);
			File.Delete(file);
			Detach();
		}

		public object Move(MAPIFolder DestFldr)
		{
			string old = file;
			folder = DestFldr;
			Save();
			if (old != null && old != file)
				File.Delete(old);
			return Read(file, DestFldr);
		}

		internal void Detach()
		{
			file = null;
			EntryID = null;
		}

		internal string Lookup(string name)
		{
			string v;
			if (userProps.TryGetValue(name, out v) || fields.TryGetValue(name, out v))
				return v;
			return null;
		}

		private void Write(string path)
		{
			XElement root = new XElement("ContactItem",
				fields.Select(f => new XElement(f.Key, f.Value)),
				userProps.Select(p => new XElement("UserProperty", new XAttribute("Name", p.Key), p.Value ?? "")),
				new XElement("LastModificationTime", LastModificationTime.ToString("o")));
			if (picture != null)
				root.Add(new XElement("Picture", Convert.ToBase64String(picture)));
			root.Save(path);
		}

		internal static ContactItem Read(string path, MAPIFolder folder)
		{
			XElement root;
			try
			{
				root = XElement.Load(path);
			}
			catch (Exception exc)
			{
				throw new COMException("Cannot read the item " + path + ": " + exc.Message);
			}
			ContactItem item = new ContactItem(folder);
			item.file = path;
			item.EntryID = Path.GetFileNameWithoutExtension(path);
			item.LastModificationTime = File.GetLastWriteTime(path);
			foreach (XElement e in root.Elements())
			{
				string name = e.Name.LocalName;
				if (name == "UserProperty")
					item.userProps[(string)e.Attribute("Name") ?? ""] = e.Value;
				else if (name == "Picture")
					item.picture = Convert.FromBase64String(e.Value);
				else if (name == "LastModificationTime")
					item.LastModificationTime = DateTime.Parse(e.Value, null, System.Globalization.DateTimeStyles.RoundtripKind);
				else
					item.fields[name] = e.Value;
			}
			return item;
		}
	}

	/// <summary>Stand-in: the user-defined properties of a contact.</summary>
	public class UserProperties
	{
		private readonly Dictionary<string, string> values;

		internal UserProperties(Dictionary<string, string> values)
		{
			this.values = values;
		}

		/// <summary>Adding a property the contact already has gives back that property.</summary>
		public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
		{
			if (!values.ContainsKey(Name))
				values[Name] = null;
			return new UserProperty(values, Name);
		}

		public UserProperty Find(string Name, object Custom = null)
		{
			return values.ContainsKey(Name) ? new UserProperty(values, Name) : null;
		}
	}

	/// <summary>Stand-in: one user-defined property, held as text.</summary>
	public class UserProperty
	{
		private readonly Dictionary<string, string> values;

		internal UserProperty(Dictionary<string, string> values, string name)
		{
			this.values = values;
			Name = name;
		}

		public string Name { get; private set; }

		public object Value
		{
			get { return values[Name]; }
			set { values[Name] = value == null ? null : value.ToString(); }
		}
	}
}
