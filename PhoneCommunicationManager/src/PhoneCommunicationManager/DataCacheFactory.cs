/*
 * Keeps a typed data set of phonebook entries, groups, images and default-dial rows, and turns its
 * pending row changes into XML requests for the phone. Init builds the static working instance,
 * seeds its default rows and resets the static file-name lists. CreateTemporaryDataCacheFactory
 * makes separate instances, which are later merged into the static one. Each MakeXml...ForSL
 * method takes the Added, Modified or Deleted rows with GetChanges and passes them to
 * MakeXmlForSL, which serializes them, rewrites group ids, fills group slots and applies one of
 * the XSLT constants; MakeXmlForSLXmlDoc then inserts the subscriber number and parses the result.
 * SetDataSetLoaded accepts the phonebook and group changes, so later GetChanges calls see only
 * edits made after it.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Schema;
using Logging;
using System.Windows.Forms;


namespace PhoneCommunicationManager
{
    /// <summary>
    /// Wraps one PhoneDataCache. The static _Singelton holds the working cache, and other instances
    /// serve as short-lived containers that are loaded and then merged into it.
    /// </summary>
    public class DataCacheFactory
	{

		/// <summary>
		/// The data set every instance method reads and writes. The protected parameterless
		/// constructor leaves it null, so it must be assigned before any table method runs.
		/// </summary>
		public PhoneDataCache				                m_DataSet;	

		/// <summary>
		/// Set only by Init. GetDataCacheFactory returns it, and
		/// MergeTemporaryDataCacheFactoryToSingeltonDataCacheFactory writes into it, so Init must
		/// run before either.
		/// </summary>
		public static DataCacheFactory						_Singelton;

		/// <summary>
		/// Maps a DefImageType name to its DefaultDialImagesTable row. Every FillTablesWithDefault
		/// call replaces the whole dictionary, including the call made for a temporary factory, so
		/// it holds the rows of whichever data set was filled last.
		/// </summary>
		public static Dictionary<String, PhoneDataCache.DefaultDialImagesTableRow> _DefImagesCollection;

        #region XSLT CONSTANTS
		/// <summary>
		/// Turns a DocumentElement of PhoneBookMaintenanceTable rows into a writePbData request
		/// with one Entry per row. UniqueID is written only when Id is non-empty, so a row with no
		/// Id goes out without one. The subscriber_mumber text is a placeholder that
		/// MakeXmlForSLXmlDoc replaces. Both added and modified entries use this sheet.
		/// </summary>
		public const string XSL_DS2SL_PBE_ADDED = @"<?xml version=""1.0"" encoding=""utf-8""?>" 
					+ @"<xsl:stylesheet version=""1.0""    xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">"
					+ @"	<xsl:template match=""/DocumentElement"">"
					+ @"		<opera_method method=""writePbData"" type=""request"">"
					+ @"			<parameter type=""xml"" name=""PhonebookData"" direction=""IN"">"
					+ @"				<OPERACDATA>"
					+ @"				<phonebook>"
					+ @"			<xsl:apply-templates select=""PhoneBookMaintenanceTable""/>"
					+ @"				</phonebook>"
					+ @"				</OPERACDATA>"
					+ @"			</parameter>"
					+ @"			<parameter type=""string"" name=""SubscriberNumber"" direction=""IN"">"
					+ @"				<OPERACDATA>subscriber_mumber</OPERACDATA>"
					+ @"			</parameter>"
					+ @"		</opera_method>"
					+ @"	</xsl:template>"
					+ @"	<xsl:template match=""PhoneBookMaintenanceTable"">"
					+ @"		<Entry>"
					+ @"			<xsl:if test=""string-length(Id) != 0"">"
					+ @"			<UniqueID>"
					+ @"				<xsl:value-of select=""Id""/>"
					+ @"			</UniqueID>"
					+ @"			</xsl:if>"
					+ @"			<Surname>"
					+ @"				<xsl:value-of select=""LastName""/>"
					+ @"			</Surname>"
					+ @"			<Firstname>"
					+ @"				<xsl:value-of select=""FirstName""/>"
					+ @"			</Firstname>"
					+ @"			<Office>"
					+ @"				<xsl:value-of select=""Business1""/>"
					+ @"			</Office>"
					+ @"			<Office2>"
					+ @"				<xsl:value-of select=""Business2""/>"
					+ @"			</Office2>"
					+ @"			<Mobile>"
					+ @"				<xsl:value-of select=""Mobile""/>"
					+ @"			</Mobile>"
					+ @"			<Private>"
					+ @"				<xsl:value-of select=""Private""/>"
					+ @"			</Private>"
					+ @"			<Email>"
					+ @"				<xsl:value-of select=""Email""/>"
					+ @"			</Email>"
					+ @"			<Group>"
					+ @"				<xsl:value-of select=""GroupId""/>"
					+ @"			</Group>"
					+ @"			<DefaultNumber>  "
					+ @"				<xsl:value-of select=""DefDialImageId""/>"
					+ @"			</DefaultNumber>"
					+ @"			<Company>"
					+ @"				<xsl:value-of select=""Company""/>"
					+ @"			</Company>"
					+ @"			<Address>"
					+ @"				<xsl:value-of select=""Address1""/>"
					+ @"			</Address>"
					+ @"			<Address2>"
					+ @"				<xsl:value-of select=""Address2""/>"
					+ @"			</Address2>"
					+ @"			<JobFunction>"
					+ @"				<xsl:value-of select=""Position""/>"
					+ @"			</JobFunction>"
					+ @"			<VoiceDial>"
					+ @"				<xsl:value-of select=""VoiceRecognition""/>"
					+ @"			</VoiceDial>"
					+ @"			<Picture>"
					+ @"				<xsl:value-of select=""ImageId""/>"
					+ @"			</Picture>"
					+ @"			<ExternalID>"
					+ @"				<xsl:value-of select=""ExternalID""/>"
					+ @"			</ExternalID>"
					+ @"		</Entry>"			
					+ @"	</xsl:template></xsl:stylesheet>";

		/// <summary>
		/// Builds a deletePbData request with one sel element per deleted row. Its id attribute is
		/// the literal text ID followed by the row's Id, and number and amount stay empty. The
		/// input is the before-values that MakeXmlForSL unwraps from a diffgram.
		/// </summary>
		public const string XSL_DS2SL_PBE_DELETED = @"<?xml version=""1.0"" encoding=""utf-8""?>" 
					+ @"<xsl:stylesheet version=""1.0""    xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">"
					+ @"	<xsl:template match=""/DocumentElement"">"
					+ @"		<opera_method method=""deletePbData"" type=""request"">"
					+ @"			<parameter type=""xml"" name=""Selection"" direction=""IN"">"
					+ @"				<OPERACDATA>"
					+ @"			<selection>"
					+ @"			<xsl:apply-templates select=""PhoneBookMaintenanceTable""/>"
					+ @"			</selection>"
					+ @"				</OPERACDATA>"
					+ @"			</parameter>"
					+ @"		</opera_method>"
					+ @"	</xsl:template>"
					+ @"	<xsl:template match=""PhoneBookMaintenanceTable"">"
					+ @"			<xsl:element name=""sel"">"
					+ @"				<xsl:attribute name=""id"">ID<xsl:value-of select=""Id""/>"
					+ @"				</xsl:attribute>"
					+ @"				<xsl:attribute name=""number""></xsl:attribute>"
					+ @"				<xsl:attribute name=""amount""></xsl:attribute>"
					+ @"			</xsl:element>"
					+ @"	</xsl:template></xsl:stylesheet>";

		/// <summary>
		/// Builds a writeGroupData request with one Entry per GroupTable row: CallGroup comes from
		/// UniqueId and CallGroupName from Id. The fileinfo directory attribute gets
		/// TEMP_RINGER_DIR_TAG only when SourceFile is non-empty, and MakeXmlWholeGroupsForSL
		/// replaces that tag with the ringtone path.
		/// </summary>
		public const string XSL_DS2SL_GROUP_ADDED = @"<?xml version=""1.0"" encoding=""utf-8""?>" 
					+ @"<xsl:stylesheet version=""1.0""    xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">"
					+ @"	<xsl:template match=""/DocumentElement"">"
					+ @"		<opera_method method=""writeGroupData"" type=""request"">"
					+ @"			<parameter type=""xml"" name=""GroupData"" direction=""IN"">"
					+ @"				<OPERACDATA>"
					+ @"				<group>"
					+ @"			<xsl:apply-templates select=""GroupTable""/>"
					+ @"				</group>"
					+ @"				</OPERACDATA>"
					+ @"			</parameter>"
					+ @"		</opera_method>"
					+ @"	</xsl:template>"
					+ @"	<xsl:template match=""GroupTable"">"
					+ @"		<Entry>"
					+ @"			<CallGroup>"
					+ @"				<xsl:value-of select=""UniqueId""/>"
					+ @"			</CallGroup>"
					+ @"			<CallGroupName>"
					+ @"				<xsl:value-of select=""Id""/>"
					+ @"			</CallGroupName>"
					+ @"			<xsl:element name=""fileinfo"">"
					+ @"				<xsl:choose>"
					+ @"					<xsl:when test=""string-length(SourceFile) &gt; 0"">"
					+ @"						<xsl:attribute name=""directory"">TEMP_RINGER_DIR_TAG</xsl:attribute>"
					+ @"					</xsl:when>"
					+ @"					<xsl:otherwise>"
					+ @"						<xsl:attribute name=""directory""></xsl:attribute>"
					+ @"				</xsl:otherwise>"
					+ @"				</xsl:choose>"
					+ @"	"
					+ @"				<xsl:attribute name=""name"">"
					+ @"					<xsl:value-of select=""SourceFile""/>"
					+ @"				</xsl:attribute>"
					+ @"			</xsl:element>"

					+ @"		</Entry>"			
					+ @"	</xsl:template></xsl:stylesheet>";
		/// <summary>
		/// Builds a deletePbData request like the entry delete sheet, except that each sel id
		/// attribute holds the plain Id with no prefix. Number and amount stay empty.
		/// </summary>
		public const string XSL_DS2SL_GROUP_DELETED = @"<?xml version=""1.0"" encoding=""utf-8""?>" 
					+ @"<xsl:stylesheet version=""1.0""    xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">"
					+ @"	<xsl:template match=""/DocumentElement"">"
					+ @"		<opera_method method=""deletePbData"" type=""request"">"
					+ @"			<parameter type=""xml"" name=""Selection"" direction=""IN"">"
					+ @"				<OPERACDATA>"
					+ @"			<selection>"
					+ @"			<xsl:apply-templates select=""PhoneBookMaintenanceTable""/>"
					+ @"			</selection>"
					+ @"				</OPERACDATA>"
					+ @"			</parameter>"
					+ @"		</opera_method>"
					+ @"	</xsl:template>"
					+ @"	<xsl:template match=""PhoneBookMaintenanceTable"">"
					+ @"			<xsl:element name=""sel"">"
					+ @"				<xsl:attribute name=""id"">"
					+ @"					<xsl:value-of select=""Id""/>"
					+ @"				</xsl:attribute>"
					+ @"				<xsl:attribute name=""number""></xsl:attribute>"
					+ @"				<xsl:attribute name=""amount""></xsl:attribute>"
					+ @"			</xsl:element>"
					+ @"	</xsl:template></xsl:stylesheet>";
        # endregion

		/// <summary>
		/// Serializes a changes table and reshapes it under a DocumentElement root. It rewrites the
		/// values the phone needs, group ids for entries and all group slots for groups, and then
		/// runs the XSLT through XmlConverter.MakeStringConversion. Set asDatagram for deleted
		/// rows, which only have original values.
		/// </summary>
		public String MakeXmlForSL(DataTable table, string xslt, bool asDatagram)
		{
			// GetChanges returns null when no row matches, so a null here is how "nothing to send"
			// reaches MakeXmlForSLXmlDoc.
			if (table == null) return null;

			StringWriter tableWriter = new StringWriter();
			if (asDatagram)
			{
				// Deleted rows have no current version. DiffGram mode writes their original values
				// inside a diffgr:before block instead.
				table.WriteXml(tableWriter, XmlWriteMode.DiffGram);
			}
			else
			{
				table.WriteXml(tableWriter);
			}
			tableWriter.Flush();
			tableWriter.Close();
			string xml = tableWriter.ToString();

			// keep only the original values of a diffgram
			if (xml.Contains("<diffgr:before>"))
			{
				// Drops everything before the before-block, then renames that block to
				// DocumentElement so the XSLT's /DocumentElement template matches.
				xml = xml.Substring(xml.IndexOf("<diffgr:before>"));
				xml = xml.Replace("</diffgr:diffgram>", "");
				xml = xml.Replace("<diffgr:before>", "<DocumentElement>");
				xml = xml.Replace("</diffgr:before>", "</DocumentElement>");
				// Turning the prefixes into spaces leaves plain attributes, so the text parses
				// without the namespace declarations that were cut off. For example, <X
				// diffgr:id="X1" msdata:rowOrder="0"> becomes <X  id="X1"  rowOrder="0">.
				xml = xml.Replace("diffgr:", " ");
				xml = xml.Replace("msdata:", " ");
			}

			// For groups, the localized text of the group.copied.contacts key is turned back into
			// the key itself, so a group name shown translated reaches the phone as the key.
			if (table.TableName == "GroupTable")
			{
				LocalizePCM localizer = new LocalizePCM();
				string copiedContactsKey = "group.copied.contacts";
				xml = xml.Replace(localizer.GetTranslationText(copiedContactsKey), copiedContactsKey);
			}

			XmlDocument doc = new XmlDocument();
			// With no resolver, parsing fetches no external DTDs or entities.
			doc.XmlResolver = null;
			doc.LoadXml(xml);

			// The branch is chosen by text: a serialized phonebook table with rows contains this
			// element, and a group table contains GroupTable.
			if (xml.Contains("<PhoneBookMaintenanceTable>"))
			{
				XmlNodeList entries = doc.DocumentElement.SelectNodes("PhoneBookMaintenanceTable");
				for (int i = 0; i < entries.Count; i++)
				{
					XmlNode entry = entries[i];
					if (entry == null) continue;

					// In the cache, GroupId holds the group's Id. The lookup swaps it for that
					// group's UniqueId; for example, an Id of Friends whose UniqueId is 3 is sent
					// as 3. A value of "0" or an Id with no group row is left as it is.
					XmlNode groupNode = entry.SelectSingleNode("GroupId");
					if (groupNode == null) continue;

					// the phone knows the groups by their unique id
					if (groupNode.InnerXml != "0")
					{
						PhoneDataCache.GroupTableRow groupRow = GetRowFromGroupTableWithId(groupNode.InnerXml);
						if (groupRow != null)
						{
							groupNode.InnerXml = (string)groupRow["UniqueId"];
						}
					}

					// The DF default-dial key is sent as 0.
					XmlNode defDialNode = entry.SelectSingleNode("DefDialImageId");
					if (defDialNode.InnerText == "DF")
					{
						defDialNode.InnerText = "0";
					}
				}
			}
			else if (xml.Contains("GroupTable") || xml.Equals("<DocumentElement />"))
			{
				// This branch runs for group tables and for the exact empty document text
				// <DocumentElement />.
				XmlNode root = doc.DocumentElement;

				if (xml.Contains("GroupTable"))
				{
					// fill the gaps so that all 16 group slots are sent
					XmlNodeList groups = root.SelectNodes("GroupTable");
					XmlNode lastGroup = null;
					XmlNode filler = null;

					// The gap test assumes the groups appear in ascending UniqueId order, and
					// Convert.ToInt32 throws on a non-numeric UniqueId. Example with UniqueIds 1
					// and 3: slot 1 matches; slot 2 sees 3 > 2 and inserts a blank clone with
					// UniqueId 2 before group 3; slot 3 then finds group 3 at index 2; slots 4 to
					// 16 fall past the list and get blank clones of group 3.
					for (int slot = 1; slot <= 16; slot++)
					{
						if (slot <= groups.Count)
						{
							lastGroup = groups[slot - 1];
							XmlNode uniqueIdNode = lastGroup.SelectSingleNode("UniqueId");
							if (uniqueIdNode != null && Convert.ToInt32(uniqueIdNode.InnerText) > slot)
							{
								// A deep clone keeps the element layout of a real group. Id and
								// SourceFile are then blanked so the slot carries no name or
								// ringtone.
								XmlNode gap = lastGroup.CloneNode(true);
								if (gap != null)
								{
									if (gap.SelectSingleNode("Id") != null) gap.SelectSingleNode("Id").InnerText = "";
									if (gap.SelectSingleNode("SourceFile") != null) gap.SelectSingleNode("SourceFile").InnerText = "";
									if (gap.SelectSingleNode("UniqueId") != null) gap.SelectSingleNode("UniqueId").InnerText = string.Format("{0}", slot);
									root.InsertBefore(gap, lastGroup);
									// The list is read again after the insert so that index slot -
									// 1 for the next slot counts the new gap node.
									groups = root.SelectNodes("GroupTable");
								}
							}
						}
						else
						{
							// lastGroup is not updated in this branch, so every trailing filler is
							// cloned from the last real group. Each clone gets its own UniqueId
							// equal to the slot number.
							if (lastGroup != null) filler = lastGroup.CloneNode(true);
							if (filler != null)
							{
								if (filler.SelectSingleNode("Id") != null) filler.SelectSingleNode("Id").InnerText = "";
								if (filler.SelectSingleNode("SourceFile") != null) filler.SelectSingleNode("SourceFile").InnerText = "";
								if (filler.SelectSingleNode("UniqueId") != null) filler.SelectSingleNode("UniqueId").InnerText = string.Format("{0}", slot);
								// Fillers are appended to the document's first child, after every
								// existing group.
								doc.FirstChild.AppendChild(filler);
							}
						}
					}
				}
				else
				{
					// no groups at all: send 16 empty slots
					for (int slot = 1; slot <= 16; slot++)
					{
						// Each generated slot has a UniqueId equal to the slot number and empty Id
						// and SourceFile, which is the same shape the clones above end up with.
						XmlNode groupNode = doc.CreateNode(XmlNodeType.Element, "GroupTable", "");
						XmlNode childNode = doc.CreateNode(XmlNodeType.Element, "UniqueId", "");
						childNode.InnerText = slot.ToString();
						groupNode.AppendChild(childNode);
						childNode = doc.CreateNode(XmlNodeType.Element, "Id", "");
						groupNode.AppendChild(childNode);
						childNode = doc.CreateNode(XmlNodeType.Element, "SourceFile", "");
						groupNode.AppendChild(childNode);
						root.AppendChild(groupNode);
					}
				}
			}

			StringBuilder sb = new StringBuilder(301);
			// Writes the edited document back to text, because the XSLT conversion takes a string.
			XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(sb));
			doc.WriteTo(xmlWriter);
			xmlWriter.Flush();
			return XmlConverter.MakeStringConversion(sb.ToString(), xslt);
		}

		/// <summary>
		/// This method runs one of the MakeXml...ForSL builders and parses its result. It returns
		/// null when the builder produced nothing, which happens for example when the table had no
		/// changes and MakeXmlForSL got null.
		/// </summary>
		public XmlDocument MakeXmlForSLXmlDoc(FunctionPointer helperPointer)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;

			// Invoking the delegate runs the chosen builder (and its logging) on every call.
			string xml = helperPointer();
			// Empty counts as no result too; MakeXmlWholeGroupsForSL returns String.Empty when it
			// fails.
			if (string.IsNullOrEmpty(xml))
			{
				return null;
			}

			// Fills the subscriber_mumber placeholder from the entry sheet with the DN of the
			// phone feature manager. This needs the connection controller to exist before any
			// request is built.
			xml = xml.Replace("subscriber_mumber", StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().DN);
			// A picture path with nothing after the folder is sent as an empty Picture element.
			if (xml.Contains("<Picture>/data/images//</Picture>"))
			{
				xml = xml.Replace("<Picture>/data/images//</Picture>", "<Picture></Picture>");
			}

			LoggingHandler.Log("DataCacheFactory::MakeXmlForSLXmlDoc " + xml);

			doc.LoadXml(xml);
			return doc;
		}

#region Contructor
        /// <summary>
        /// Leaves m_DataSet null. CreateTemporaryDataCacheFactory assigns it right after
        /// construction.
        /// </summary>
        protected DataCacheFactory()
        {
        }

		protected DataCacheFactory(PhoneDataCache ds)
		{
			m_DataSet = ds;
		}
#endregion Contructor

		/// <summary>
		/// Builds a factory with its own empty PhoneDataCache and default rows, separate from
		/// _Singelton. FillTablesWithDefault still replaces the static _DefImagesCollection with
		/// rows from this new data set.
		/// </summary>
		public static DataCacheFactory CreateTemporaryDataCacheFactory()
		{
            DataCacheFactory temp = new DataCacheFactory();
            
            temp.m_DataSet = new PhoneDataCache();
			temp.FillTablesWithDefault();

			return temp;
		}

		/// <summary>
		/// The Save methods write XML of the whole data set or one table into the caller's stream
		/// and leave the position after the written data. The caller must rewind the stream before
		/// reading it back.
		/// </summary>
		public void SaveDataCacheFactory(MemoryStream writer)
		{
 			m_DataSet.WriteXml(writer);
		}

		public void SavePhoneBookMaintananceTable(MemoryStream writer)
		{
 			m_DataSet.PhoneBookMaintenanceTable.WriteXml(writer);
		}

        public void SaveImagesTable(MemoryStream writer)
        {
            m_DataSet.ImagesTable.WriteXml(writer);
        }

        public void SaveGroupTable(MemoryStream writer)
        {
            m_DataSet.GroupTable.WriteXml(writer);
        }

		public void SaveDefaultDialImagesTable(MemoryStream writer)
		{
 			m_DataSet.DefaultDialImagesTable.WriteXml(writer);
		}

		/// <summary>
		/// AcceptChanges first removes rows marked Deleted and turns Added rows into Unchanged.
		/// Every remaining row is then marked Modified, so the next GetChanges(Modified) returns
		/// the whole phonebook. The traced state is therefore always Unchanged.
		/// </summary>
		public void SetDataCacheFactoryModified()
		{
            PhoneDataCache.PhoneBookMaintenanceTableDataTable pbTab = m_DataSet.PhoneBookMaintenanceTable;
			if (pbTab != null)
			{
				pbTab.AcceptChanges();
				DataRowCollection dataRows = pbTab.Rows;
				for (int i = 0; i < dataRows.Count; i++)
				{
					Trace.WriteLine(dataRows[i].RowState);
					if (dataRows[i].RowState == DataRowState.Unchanged) dataRows[i].SetModified();
				}
			}
		}
        
		/// <summary>
		/// The Load methods read into the existing tables without clearing them; the Clear methods
		/// below empty a table first.
		/// </summary>
		public void LoadDataCacheFactory(MemoryStream reader)
		{
			m_DataSet.ReadXml(reader);
		}

		public void LoadPhoneBookMaintananceTable(MemoryStream writer)
		{
		    m_DataSet.PhoneBookMaintenanceTable.ReadXml(writer);
		}

        public void LoadImagesTable(MemoryStream writer)
        {
            m_DataSet.ImagesTable.ReadXml(writer);
        }

        public void LoadGroupTable(MemoryStream writer)
        {
            m_DataSet.GroupTable.ReadXml(writer);
        }

		public void LoadDefaultDialImagesTable(MemoryStream writer)
		{
			m_DataSet.DefaultDialImagesTable.ReadXml(writer);
		}

		/// <summary>
		/// Folds a temporary factory's images, groups and phonebook entries into _Singelton, so
		/// Init must have run first. With SLOverrules, preserveChanges is false and incoming values
		/// overwrite the static cache's current values. Any other merge type keeps the static
		/// cache's pending edits.
		/// </summary>
		public static void MergeTemporaryDataCacheFactoryToSingeltonDataCacheFactory(DataCacheFactory tempFactory, MergeType merge)
		{
			bool preserveChanges = (merge != MergeType.SLOverrules);
			
			// Do not change this order, it's very important that the images are merged before the PBEs	
            PhoneDataCache.ImagesTableDataTable tempImg = tempFactory.m_DataSet.ImagesTable;
            PhoneDataCache.GroupTableDataTable tempGrp = tempFactory.m_DataSet.GroupTable;
            PhoneDataCache.PhoneBookMaintenanceTableDataTable tempPBE = tempFactory.m_DataSet.PhoneBookMaintenanceTable;
			

            _Singelton.m_DataSet.ImagesTable.Merge(tempImg, preserveChanges);
            _Singelton.m_DataSet.GroupTable.Merge(tempGrp, preserveChanges);
            _Singelton.m_DataSet.PhoneBookMaintenanceTable.Merge(tempPBE, preserveChanges);
		}

		public static DataCacheFactory GetDataCacheFactory()
		{
			return _Singelton;
		}
        
		/// <summary>
		/// Must run before anything uses _Singelton. It adds the default rows to the given data set
		/// and replaces all six static lists with new empty ones.
		/// </summary>
		public static void Init(PhoneDataCache initPhoneDataCache)
		{
			_Singelton = new DataCacheFactory(initPhoneDataCache);
			_Singelton.FillTablesWithDefault();
		    filesToBeDeleted	= new ArrayList();
		    insertedImagesLocation	= new ArrayList();
		    changedImageName	= new ArrayList();
		    preChangedImageName	= new ArrayList();
			oldImageFileNameList = new ArrayList();
			newImageFileNameList = new ArrayList();
		}

		/// <summary>
		/// These getters return the live tables, not copies, so caller edits change the cache
		/// directly and show up in GetChanges.
		/// </summary>
		public PhoneDataCache.PhoneBookMaintenanceTableDataTable GetPhoneBookMaintenanceTable()
		{
		    return m_DataSet.PhoneBookMaintenanceTable;
		}

		public PhoneDataCache.DefaultDialImagesTableDataTable GetDefaultDialImagesTable()
		{
			return m_DataSet.DefaultDialImagesTable;
		}

        public PhoneDataCache.ImagesTableDataTable GetImagesTable()
        {
            return m_DataSet.ImagesTable;
        }

        public PhoneDataCache.GroupTableDataTable GetGroupTable()
        {
            return m_DataSet.GroupTable;
        }

		/// <summary>
		/// Prints each cell's ToString to debug output; a DBNull prints as empty. Reading ItemArray
		/// needs rows that are not in the Deleted state.
		/// </summary>
		public static void DumpTableContents(DataTable dt)
		{
			foreach(DataRow row in dt.Rows)
			{
				Debug.WriteLine("<Row>");
				foreach(object cell in row.ItemArray)
					Debug.WriteLine(cell.ToString());
				Debug.WriteLine("</Row>");
			}
		}

		public PhoneDataCache.PhoneBookMaintenanceTableRow[] FilterRowsOfPhoneBookMaintenanceTable(string columnname, string value)
		{
			// The value is escaped but the column name is inserted as given, so it must be an
			// existing column name.
			PhoneDataCache.PhoneBookMaintenanceTableRow[] tempRows = (PhoneDataCache.PhoneBookMaintenanceTableRow[])(m_DataSet.PhoneBookMaintenanceTable.Select(columnname + "='" + EscapeFilterValue(value) + "'"));

			// Returns null rather than an empty array when nothing matches.
			if (tempRows.Length == 0) tempRows = null;
			return tempRows;
		}

		/// <summary>
		/// Returns the first row whose Id matches, or null. Select without a row-state argument
		/// only sees current rows, so rows marked Deleted are never returned.
		/// </summary>
		public PhoneDataCache.ImagesTableRow GetRowFromImageTableWithId(string id)
		{
            DataRow[] rows = m_DataSet.ImagesTable.Select("Id =" + "'" + EscapeFilterValue(id) + "'");

			if (rows.Length > 0)
			{
                return (PhoneDataCache.ImagesTableRow)(rows[0]);
			}
			else
			{
				return null;
			}
		}

        public PhoneDataCache.ImagesTableRow GetRowFromImageTableWithSourceFile(string srcFile)
        {
            DataRow[] rows = m_DataSet.ImagesTable.Select("SourceFile =" + "'" + EscapeFilterValue(srcFile) + "'");

            if (rows.Length > 0)
            {
                return (PhoneDataCache.ImagesTableRow)(rows[0]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Collects the non-empty SourceFile values in row order. If reading any row throws, it
        /// returns null rather than a partial list.
        /// </summary>
        public ArrayList GetSourceFilePathsFromImageTable()
        {
            try
            {
                DataTable dt = GetImagesTable();
                DataRowCollection rows = dt.Rows;
                ArrayList list = new ArrayList(); 
                for (int row = 0; row < rows.Count; row++)
                {
                    DataRow dr =  rows[row];
                    if (dr.ItemArray[dt.Columns.IndexOf("SourceFile")].ToString() != String.Empty)
                    {
                        list.Add(dr.ItemArray[dt.Columns.IndexOf("SourceFile")].ToString());
                    }
                }
                return list;
            }
            catch (System.Exception ex)
            {
                LoggingHandler.ExceptionLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Moves every image's SourceFile into a folder under FileLinkManager.getRootDirectory that
        /// mirrors the phone path, keeping only the file name. Example: with root C:\tmp and phone
        /// path /data/images/, the path becomes C:\tmp\data\images, and D:\pics\a.jpg becomes
        /// C:\tmp\data\images\a.jpg. Each edited row becomes Modified.
        /// </summary>
        public bool ReAllocateTempDirInImageTable(string sPhonePath)
        {
            try
            {
                
                PhoneDataCache.ImagesTableDataTable pbTab = GetImagesTable();

                string tempPath = FileLinkManager.getRootDirectory();
                string tmpFileName = "";
                sPhonePath = sPhonePath.Replace(@"/", @"\");
                sPhonePath = sPhonePath.Replace(@"\\", @"\");
                // A leading separator would make Path.Combine treat the phone path as rooted and
                // drop the temp root.
                if (sPhonePath.StartsWith(@"\") == true) sPhonePath = sPhonePath.Remove(0, 1);
                sPhonePath = Path.Combine(tempPath, sPhonePath);
                // The trailing separator is stripped because one is added back before each file
                // name.
                if (sPhonePath.EndsWith(@"\") == true) sPhonePath = sPhonePath.Remove(sPhonePath.Length - 1);
                
                for (int i = 0; i < pbTab.Rows.Count; i++)
                {
                    PhoneDataCache.ImagesTableRow itr = (PhoneDataCache.ImagesTableRow)pbTab.Rows[i];
                    tmpFileName = (itr["SourceFile"].ToString());
                    if (tmpFileName != string.Empty)
                    {
                        itr.SourceFile = (sPhonePath + @"\" + Path.GetFileName(tmpFileName));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Used by MakeXmlForSL to map an entry's GroupId, which is a group Id, to the group's
        /// UniqueId.
        /// </summary>
        public PhoneDataCache.GroupTableRow GetRowFromGroupTableWithId(string id)
        {
            DataRow[] rows = m_DataSet.GroupTable.Select("Id =" + "'" + EscapeFilterValue(id) + "'");

            if (rows.Length > 0)
            {
                return (PhoneDataCache.GroupTableRow)(rows[0]);
            }
            else
            {
                return null;
            }
        }

        public PhoneDataCache.GroupTableRow GetRowFromGroupTableWithUniqueId(string id)
        {
            // UniqueId is compared as a quoted string, so "03" does not match "3".
            DataRow[] rows = m_DataSet.GroupTable.Select("UniqueId =" + "'" + EscapeFilterValue(id) + "'");

            if (rows.Length > 0)
            {
                return (PhoneDataCache.GroupTableRow)(rows[0]);
            }
            else
            {
                return null;
            }
        }

        public PhoneDataCache.GroupTableRow GetRowFromGroupTableWithSourceFile(string srcFile)
        {
            DataRow[] rows = m_DataSet.GroupTable.Select("SourceFile =" + "'" + EscapeFilterValue(srcFile) + "'");

            if (rows.Length > 0)
            {
                return (PhoneDataCache.GroupTableRow)(rows[0]);
            }
            else
            {
                return null;
            }
        }

		public PhoneDataCache.ImagesTableRow AddRowToImageTable(string id, string fileLink)
		{
            return m_DataSet.ImagesTable.AddImagesTableRow(id, fileLink);
		}

        /// <summary>
        /// A uniqueid that is neither "0" nor empty always adds a row. For "0", empty or null, the
        /// method returns an existing group whose UniqueId is "0", or else empty, and id and
        /// fileLink are ignored. Only when neither exists does it add a new row.
        /// </summary>
        public PhoneDataCache.GroupTableRow AddRowToGroupTable(string id, string fileLink, string uniqueid)
        {
            PhoneDataCache.GroupTableRow newDataGroupRow;

            // if uniqueId is neither zero nor empty
            if (uniqueid != "0" && !string.IsNullOrEmpty(uniqueid))
            {
                // add group row
                newDataGroupRow = m_DataSet.GroupTable.AddGroupTableRow(id, fileLink, uniqueid);
            }
            else
            {
                // check if uniqueId zero group exists
                newDataGroupRow = GetRowFromGroupTableWithUniqueId("0");

                if (newDataGroupRow == null)
                {
                    // check if uniqueId empty group exists
                    newDataGroupRow = GetRowFromGroupTableWithUniqueId(string.Empty);

                    if (newDataGroupRow == null)
                    {
                        // add group row
                        newDataGroupRow = m_DataSet.GroupTable.AddGroupTableRow(id, fileLink, uniqueid);
                    }
                }
            }
            return newDataGroupRow;
        }

		/// <summary>
		/// Looks up the default-dial row by the name of defImgType in the static dictionary; a name
		/// not present throws. That error, and any failure of the typed add, is logged and the
		/// method returns null instead of throwing.
		/// </summary>
		public PhoneDataCache.PhoneBookMaintenanceTableRow AddRowToPhoneBookMaintenanceTable(
				string Id,
                DefImageType defImgType,
                string lastName,
				string firstName,
				string business1,
				string business2,
				string mobile,
				string privat,
				string address1,
				string address2,
				string company,
				string position,
				string email,
				PhoneDataCache.GroupTableRow groupRow,
				bool voiceRecognition,
				PhoneDataCache.ImagesTableRow imageRow,
				string ExternalID)
		{
            PhoneDataCache.PhoneBookMaintenanceTableRow newDataRow = null;
			PhoneDataCache.DefaultDialImagesTableRow defImgRow = null;
			Exception exception = null;
			
			try
			{

				String defaultImageKey = defImgType.ToString();

				defImgRow = _DefImagesCollection[defaultImageKey];

		        newDataRow = GetPhoneBookMaintenanceTable().AddPhoneBookMaintenanceTableRow(
					defImgRow,
					lastName,
					firstName,
					business1,
					business2,
					mobile,
					privat,
					address1,
					address2,
					company,
					position,
					email,
					groupRow,
					voiceRecognition,
					imageRow,
					Id,
					ExternalID);
			}
			catch (Exception ex)
			{
				exception = ex;
                LoggingHandler.ExceptionLog(exception);
			}
			return newDataRow;
		}

		/// <summary>
		/// This and the next two methods only append an entry object to the caller's list; the data
		/// set is not touched.
		/// </summary>
		public void ImageRowsToBeAddedToDataCache(ArrayList al, string id, string fileLink)
		{
			ImageEntryV e = new ImageEntryV(id, fileLink);
			al.Add(e);
		}

		public void GroupRowsToBeAddedToDataCache(ArrayList al, string id, string fileLink, string uniqueid)
		{
			GroupEntryV e = new GroupEntryV(id, fileLink, uniqueid);
			al.Add(e);
		}

		/// <summary>
		/// Group and image are passed as row ids here, not rows, unlike
		/// AddRowToPhoneBookMaintenanceTable.
		/// </summary>
		public void PBERowsToBeAddedToDataCache(ArrayList al,
		                          string Id,
		                          DefImageType defImgType,
		                          string lastName,
		                          string firstName,
		                          string business1,
		                          string business2,
		                          string mobile,
		                          string privat,
		                          string address1,
		                          string address2,
		                          string company,
		                          string position,
		                          string email,
		                          string groupRowId,
		                          bool voiceRecognition,
		                          string imageRowId,
		                          string ExternalID)
		{
			PhoneBookEntryV e = new  PhoneBookEntryV(
				 Id,
				 defImgType,
				 lastName,
				 firstName,
				 business1,
				 business2,
				 mobile,
				 privat,
				 address1,
				 address2,
				 company,
				 position,
				 email,
				 groupRowId,
				 voiceRecognition,
				 imageRowId,
				 ExternalID);

			al.Add(e);
		}

		/// <summary>
		/// These wrappers cast the result of GetAddedModifiedDeleted to the typed table. They
		/// return null when no row has the requested state.
		/// </summary>
		public PhoneDataCache.ImagesTableDataTable GetAddedToImagesTable()
		{			
			return (PhoneDataCache.ImagesTableDataTable)GetAddedModifiedDeleted(TableType.ImagesTable, ChangedType.Added);
		}

		public PhoneDataCache.ImagesTableDataTable GetDeletedToImagesTable()
		{
			return (PhoneDataCache.ImagesTableDataTable)GetAddedModifiedDeleted(TableType.ImagesTable, ChangedType.Deleted);
		}

		public PhoneDataCache.ImagesTableDataTable GetModifiedToImagesTable()
		{
			return (PhoneDataCache.ImagesTableDataTable)GetAddedModifiedDeleted(TableType.ImagesTable, ChangedType.Modified);
		}

		public PhoneDataCache.GroupTableDataTable GetAddedToGroupTable()
		{
			return (PhoneDataCache.GroupTableDataTable)GetAddedModifiedDeleted(TableType.GroupTable, ChangedType.Added);
		}

		public PhoneDataCache.GroupTableDataTable GetDeletedToGroupTable()
		{
			return (PhoneDataCache.GroupTableDataTable)GetAddedModifiedDeleted(TableType.GroupTable, ChangedType.Deleted);
		}

		public PhoneDataCache.GroupTableDataTable GetModifiedToGroupTable()
		{
			return (PhoneDataCache.GroupTableDataTable)GetAddedModifiedDeleted(TableType.GroupTable, ChangedType.Modified);
		}

		/// <summary>
		/// GetChanges returns a copy holding only the rows in that state, or null when there are
		/// none.
		/// </summary>
		public PhoneDataCache.PhoneBookMaintenanceTableDataTable GetAddedToPhoneBookMaintenanceTable()
		{
			DataTable newTable				= m_DataSet.PhoneBookMaintenanceTable.GetChanges(DataRowState.Added);
			if (newTable != null)
			{
				bool tableHasErrors				= newTable.HasErrors;
			}
			return (PhoneDataCache.PhoneBookMaintenanceTableDataTable) newTable;
		}

		public PhoneDataCache.PhoneBookMaintenanceTableDataTable GetDeletedToPhoneBookMaintenanceTable()
		{
			DataTable deletedTable			= m_DataSet.PhoneBookMaintenanceTable.GetChanges(DataRowState.Deleted);
			if (deletedTable != null)
			{
				bool tableHasErrors				= deletedTable.HasErrors;
			}
			return (PhoneDataCache.PhoneBookMaintenanceTableDataTable) deletedTable;
		}

		public PhoneDataCache.PhoneBookMaintenanceTableDataTable GetModifiedToPhoneBookMaintenanceTable()
		{
			DataTable modifiedTable			= m_DataSet.PhoneBookMaintenanceTable.GetChanges(DataRowState.Modified);
			if (modifiedTable != null)
			{
				bool tableHasErrors				= modifiedTable.HasErrors;
			}
			return (PhoneDataCache.PhoneBookMaintenanceTableDataTable) modifiedTable;
		}

		public String MakeXmlAddedEnbEntriesForSL()
		{
			LoggingHandler.Log("DataCacheFactory::MakeXmlAddedEnbEntriesForSL");

			// The added rows are sent with the entry sheet, which leaves out UniqueID for any row
			// whose Id is empty.
			DataTable newTable = m_DataSet.PhoneBookMaintenanceTable.GetChanges(DataRowState.Added);
			if (newTable != null)
			{
				bool tableHasErrors = newTable.HasErrors;
			}
            PhoneDataCache.PhoneBookMaintenanceTableDataTable newPhoneBookMaintenanceTable = (PhoneDataCache.PhoneBookMaintenanceTableDataTable)(newTable);

            return MakeXmlForSL(newPhoneBookMaintenanceTable, XSL_DS2SL_PBE_ADDED, false);
			
		}
		
		/// <summary>
		/// Passes the builder as a FunctionPointer so MakeXmlForSLXmlDoc can run it and parse its
		/// output.
		/// </summary>
		public XmlDocument MakeXmlAddedEnbEntriesForSLXmlDoc()
		{
			FunctionPointer fnPointer = MakeXmlAddedEnbEntriesForSL;

			return MakeXmlForSLXmlDoc(fnPointer);
		}

		public String MakeXmlModifiedEnbEntriesForSL()
		{
			LoggingHandler.Log("DataCacheFactory::MakeXmlModifiedEnbEntriesForSL");

			DataTable newTable = m_DataSet.PhoneBookMaintenanceTable.GetChanges(DataRowState.Modified);
			if (newTable != null)
			{
				bool tableHasErrors = newTable.HasErrors;
			}
            PhoneDataCache.PhoneBookMaintenanceTableDataTable newPhoneBookMaintenanceTable = (PhoneDataCache.PhoneBookMaintenanceTableDataTable)(newTable);

            // Modified entries use the same sheet as added ones. Their Id, when present, is
            // written as UniqueID.
            return MakeXmlForSL(newPhoneBookMaintenanceTable, XSL_DS2SL_PBE_ADDED, false);
			
		}
		
		public XmlDocument MakeXmlModifiedEnbEntriesForSLXmlDoc()
		{
			FunctionPointer fnPointer = MakeXmlModifiedEnbEntriesForSL;

			return MakeXmlForSLXmlDoc(fnPointer);
		}

		public String MakeXmlDeletedEnbEntriesForSL()
		{
			
			DataTable newTable = m_DataSet.PhoneBookMaintenanceTable.GetChanges(DataRowState.Deleted);
			if (newTable != null)
			{
				bool tableHasErrors = newTable.HasErrors;
			}
            PhoneDataCache.PhoneBookMaintenanceTableDataTable newPhoneBookMaintenanceTable = (PhoneDataCache.PhoneBookMaintenanceTableDataTable)(newTable);

			// Deleted rows go out as a diffgram, because only their original values can be read.
			return MakeXmlForSL(newPhoneBookMaintenanceTable, XSL_DS2SL_PBE_DELETED, true);
		}

		public XmlDocument MakeXmlDeletedEnbEntriesForSLXmlDoc()
		{
			FunctionPointer fnPointer = MakeXmlDeletedEnbEntriesForSL;

			return MakeXmlForSLXmlDoc(fnPointer);
		}
		
		public String MakeXmlWholeGroupsForSL()
		{
            // Uses /data/ringtones as the ringtone folder for the fileinfo directory.
            return MakeXmlWholeGroupsForSL("/data/ringtones");
		}

		/// <summary>
		/// Works on a Copy of the whole group table, so edits here never reach the cache; Copy
		/// keeps each row's state. It returns String.Empty on any exception, which
		/// MakeXmlForSLXmlDoc treats as no result.
		/// </summary>
		public String MakeXmlWholeGroupsForSL(string sPhonePathRingtone)
		{
			PhoneDataCache.GroupTableDataTable groupTable = null;
            PhoneDataCache.GroupTableDataTable newGroupTable = null;
			DataRow workRow = null;
			string uniqueId = null; 
			string id = null;
			string fileLink	= null;

			try
			{
				groupTable = GetGroupTable();
				if (groupTable != null)
				{
					newGroupTable = (PhoneDataCache.GroupTableDataTable)groupTable.Copy();

					try
					{
						for (int i = 0; i < newGroupTable.Rows.Count; i++)
						{
                            if (i < newGroupTable.Rows.Count)
							{
								workRow = newGroupTable.Rows[i];
								// a group deleted in the cache is left out; its slot goes out blank
								if (workRow != null && workRow.RowState != DataRowState.Deleted)
								{
									id = workRow["Id"].ToString();
									uniqueId = workRow["UniqueId"].ToString();
									fileLink = workRow["SourceFile"].ToString();

									// A group with an empty Id goes out without a ringtone file.
									if (id == "")
									{
										workRow["SourceFile"] =  "";
									}

								// The placeholder row that FillTablesWithDefault adds has UniqueId
								// "0". Deleting it in the copy keeps it out of the serialized
								// groups, because WriteXml skips deleted rows.
								if (uniqueId == "0")
								{
									workRow.Delete();
								}
								}
							}
					}
					}
					catch (Exception ex)
					{
						LoggingHandler.ExceptionLog(ex);
						return String.Empty;
					}

				}
			}
			catch (Exception ex)
			{
				LoggingHandler.ExceptionLog(ex);
				return String.Empty;
			}

			// The directory attribute is filled only for groups that have a SourceFile, as the
			// sheet's xsl:choose decides.
			String xslCopy = XSL_DS2SL_GROUP_ADDED.Replace("TEMP_RINGER_DIR_TAG", sPhonePathRingtone);

			return MakeXmlForSL(newGroupTable, xslCopy, false);
		}

		public XmlDocument MakeXmlWholeGroupsForSLXmlDoc()
		{
			FunctionPointer fnPointer = MakeXmlWholeGroupsForSL;

			return MakeXmlForSLXmlDoc(fnPointer);
		}

		public String MakeXmlAddedGroupsForSL()
		{
			// Only the added groups are serialized, and MakeXmlForSL then fills the remaining
			// slots up to 16 around them.
			DataTable newTable = m_DataSet.GroupTable.GetChanges(DataRowState.Added);
			if (newTable != null)
			{
				bool tableHasErrors = newTable.HasErrors;
			}
            PhoneDataCache.GroupTableDataTable newGroupTable = (PhoneDataCache.GroupTableDataTable)(newTable);

            return MakeXmlForSL(newGroupTable, XSL_DS2SL_GROUP_ADDED, false);
		
		}
		
		public XmlDocument MakeXmlAddedGroupsForSLXmlDoc()
		{
			FunctionPointer fnPointer = MakeXmlAddedGroupsForSL;

			return MakeXmlForSLXmlDoc(fnPointer);
		}

		public String MakeXmlModifiedGroupsForSL()
		{
			DataTable newTable = m_DataSet.GroupTable.GetChanges(DataRowState.Modified);
			if (newTable != null)
			{
				bool tableHasErrors = newTable.HasErrors;
			}
            PhoneDataCache.GroupTableDataTable newGroupTable = (PhoneDataCache.GroupTableDataTable)(newTable);

            return MakeXmlForSL(newGroupTable, XSL_DS2SL_GROUP_ADDED, false);
		
		}
		
		public XmlDocument MakeXmlModifiedGroupsForSLXmlDoc()
		{
			FunctionPointer fnPointer = MakeXmlModifiedGroupsForSL;

			return MakeXmlForSLXmlDoc(fnPointer);
		}

		public String MakeXmlDeletedGroupsForSL()
		{
			
			// Deleted groups need diffgram output for the same reason as deleted entries.
			DataTable newTable = m_DataSet.GroupTable.GetChanges(DataRowState.Deleted);
			if (newTable != null)
			{
				bool tableHasErrors = newTable.HasErrors;
			}
            PhoneDataCache.GroupTableDataTable newGroupTable = (PhoneDataCache.GroupTableDataTable)(newTable);

			return MakeXmlForSL(newGroupTable, XSL_DS2SL_GROUP_DELETED, true);
		}

		public XmlDocument MakeXmlDeletedGroupsForSLXmlDoc()
		{
			FunctionPointer fnPointer = MakeXmlDeletedGroupsForSL;

			return MakeXmlForSLXmlDoc(fnPointer);
		}

		/// <summary>
		/// Writes diagnostics to debug output. The group and phonebook tables come from this
		/// instance, while the added, modified and deleted phonebook changes come from _Singelton,
		/// with the deleted ones in diffgram form.
		/// </summary>
		public void TestTableContent()
		{
			StringBuilder sb2 = new StringBuilder();
			StringWriter sw2 = new StringWriter(sb2);
			m_DataSet.GroupTable.WriteXml(sw2);
			sw2.Flush();
			sw2.Close();
			Debug.WriteLine(sb2.ToString());

			StringBuilder sb3 = new StringBuilder();
			StringWriter sw3 = new StringWriter(sb3);
			m_DataSet.PhoneBookMaintenanceTable.WriteXml(sw3);
			sw3.Flush();
			sw3.Close();
			Debug.WriteLine(sb3.ToString());

			StringBuilder sb4;
			StringWriter sw4;

			DataCacheFactory singeltonFactory = _Singelton;

			DataTable newTable;
			DataTable modifiedTable;
			DataTable deletedTable;

			sb4 = new StringBuilder();
			newTable = singeltonFactory.m_DataSet.PhoneBookMaintenanceTable.GetChanges(DataRowState.Added);
			if (newTable != null)
			{
				bool tableHasErrors = newTable.HasErrors;
			}
            PhoneDataCache.PhoneBookMaintenanceTableDataTable newPhoneBookMaintenanceTable = (PhoneDataCache.PhoneBookMaintenanceTableDataTable)(newTable);
			sw4 = new StringWriter(sb4);
			if (newPhoneBookMaintenanceTable != null) newPhoneBookMaintenanceTable.WriteXml(sw4);
			sw4.Flush();
			sw4.Close();
			Debug.WriteLine(sb4.ToString());

			sb4 = new StringBuilder();
			modifiedTable = singeltonFactory.m_DataSet.PhoneBookMaintenanceTable.GetChanges(DataRowState.Modified);
			if (modifiedTable != null)
			{
				bool tableHasErrors = modifiedTable.HasErrors;
			}
            PhoneDataCache.PhoneBookMaintenanceTableDataTable modifiedPhoneBookMaintenanceTable = (PhoneDataCache.PhoneBookMaintenanceTableDataTable)(modifiedTable);
			sw4 = new StringWriter(sb4);
			if (modifiedPhoneBookMaintenanceTable != null) modifiedPhoneBookMaintenanceTable.WriteXml(sw4);
			sw4.Flush();
			sw4.Close();
			Debug.WriteLine(sb4.ToString());

			sb4 = new StringBuilder();
			deletedTable = singeltonFactory.m_DataSet.PhoneBookMaintenanceTable.GetChanges(DataRowState.Deleted);
			if (deletedTable != null)
			{
				bool tableHasErrors = deletedTable.HasErrors;
			}
			PhoneDataCache.PhoneBookMaintenanceTableDataTable deletedPhoneBookMaintenanceTable = (PhoneDataCache.PhoneBookMaintenanceTableDataTable) deletedTable;
			sw4 = new StringWriter(sb4);
			if (deletedPhoneBookMaintenanceTable != null) deletedPhoneBookMaintenanceTable.WriteXml(sw4, XmlWriteMode.DiffGram);
			sw4.Flush();
			sw4.Close();
			Debug.WriteLine(sb4.ToString());
		}
        
		/// <summary>
		/// Called after the cache has been filled, so loaded phonebook and group rows become
		/// Unchanged and are not sent back as added. The images table keeps its row states, and any
		/// failure is logged rather than thrown.
		/// </summary>
		public void SetDataSetLoaded()
		{
			Trace.WriteLine("ENTER SetDataSetLoaded())");
			try
			{
				GetPhoneBookMaintenanceTable().AcceptChanges();
                GetGroupTable().AcceptChanges();
			}
			catch(System.Exception ex)
			{   
				LoggingHandler.ExceptionLog(ex);
				Trace.WriteLine(String.Format("EXCEPTION {0}", ex.ToString()));
			}
			Trace.WriteLine("EXIT SetDataSetLoaded())");
		}

		/// <summary>
		/// Undoes pending phonebook edits: added rows are removed, and modified or deleted rows
		/// return to their original values.
		/// </summary>
		public void Reset()
		{
			m_DataSet.PhoneBookMaintenanceTable.RejectChanges();
		}

        
		/// <summary>
		/// Removes every row from every table, including the default rows that
		/// FillTablesWithDefault added.
		/// </summary>
		public void ClearDataSet()
		{
			m_DataSet.Clear();
		}

		public void ClearPhoneBookMaintananceTable()
		{
			m_DataSet.PhoneBookMaintenanceTable.Clear();
		}

        public void ClearImagesTable()
        {
            m_DataSet.ImagesTable.Clear();
        }

        public void ClearGroupTable()
        {
            m_DataSet.GroupTable.Clear();
        }

		public void ClearDefDialImagesTable()
		{
			m_DataSet.DefaultDialImagesTable.Clear();
		}

		/// <summary>
		/// The lists are static, so this clears them for every instance. An exception is logged
		/// rather than thrown.
		/// </summary>
		public void ClearImagesArrayLists()
		{
			Exception ex = null;

			try
			{
				filesToBeDeleted.Clear();
				insertedImagesLocation.Clear();
				changedImageName.Clear();
				preChangedImageName.Clear();
				oldImageFileNameList.Clear();
				newImageFileNameList.Clear();
			}
			catch(Exception e)
			{                  
				ex = e;
				LoggingHandler.ExceptionLog(ex);
			}
		}
		
		/// <summary>
		/// Deletes entries whose id is an empty string. The loop runs backwards because deleting an
		/// Added row removes it from Rows at once and would shift the rows still to visit.
		/// </summary>
		public void DeleteAddedPBEs()
		{
			DataRow pbRow = null;
 
			PhoneDataCache.PhoneBookMaintenanceTableDataTable pbTable = m_DataSet.PhoneBookMaintenanceTable;
			if (pbTable != null)
			{
				for (int i = (pbTable.Rows.Count - 1); i >= 0; i--)
				{
					pbRow = pbTable.Rows[i];
					Exception ex = null;

					try
					{
						// Reading a current column value of a row already marked Deleted throws,
						// so such rows are skipped.
						if (pbRow.RowState != DataRowState.Deleted)
						{
							// The cast throws for a DBNull id. That exception is logged for this
							// row and the loop continues.
							if ((string)(pbRow["id"]) == String.Empty)
							{
								pbRow.Delete();
							}
						}				 
					}
					catch(Exception e)
					{                  
                        ex = e;
                        LoggingHandler.ExceptionLog(ex);
					}
				}
            }
		}

		/// <summary>
		/// Chooses rows by state rather than by id; each Added row is removed outright, so the loop
		/// also runs backwards.
		/// </summary>
		public void DeleteAllAddedPBEs()
		{
			Trace.WriteLine("ENTER DeleteAllAddedPBEs())");
			DataRow pbRow = null;
 
			PhoneDataCache.PhoneBookMaintenanceTableDataTable pbTable = m_DataSet.PhoneBookMaintenanceTable;
			if (pbTable != null)
			{
				for (int i = (pbTable.Rows.Count - 1); i >= 0; i--)
				{
					pbRow = pbTable.Rows[i];
					try
					{
						if (pbRow.RowState == DataRowState.Added)
						{
							pbRow.Delete();
						}				 
					}
					catch(Exception e)
					{                  
                        LoggingHandler.ExceptionLog(e);
						Trace.WriteLine(String.Format("EXCEPTION {0}", e.ToString()));
					}
				}
				Trace.WriteLine("EXIT DeleteAllAddedPBEs())");
            }
		}
		

		/// <summary>
		/// Despite its name, this method deletes every row whose id equals the given id. It walks
		/// backwards and skips rows already marked Deleted for the same reasons as DeleteAddedPBEs.
		/// </summary>
		public void ModifyPBE(string id)
		{
			int i;
			DataRow pbRow;
			PhoneDataCache.PhoneBookMaintenanceTableDataTable pbTable = m_DataSet.PhoneBookMaintenanceTable;

			for (i = (pbTable.Rows.Count - 1); i >= 0; i--)
			{
				pbRow = pbTable.Rows[i];
				// The id cell is compared as an object with the string argument, so a DBNull id
				// never matches.
				if (pbRow.RowState != DataRowState.Deleted && object.Equals(pbRow["id"], id))
				{
					pbRow.Delete();
				}
			}
		}

		/// <summary>
		/// Queues an entry like PBERowsToBeAddedToDataCache, but records idold as ModifyOldId.
		/// </summary>
		public void PBERowsToBeModifiedToDataCache(string idold,
		                          ArrayList al,
		                          string Id,
                                  DefImageType defImgType,
		                          string lastName,
		                          string firstName,
		                          string business1,
		                          string business2,
		                          string mobile,
		                          string privat,
		                          string address1,
		                          string address2,
		                          string company,
		                          string position,
		                          string email,
		                          string groupRowId,
		                          bool voiceRecognition,
		                          string imageRowId,
		                          string ExternalID)
		{
			PhoneBookEntryV e = new  PhoneBookEntryV(
				 Id,
                 defImgType,
				 lastName,
				 firstName,
				 business1,
				 business2,
				 mobile,
				 privat,
				 address1,
				 address2,
				 company,
				 position,
				 email,
				 groupRowId,
				 voiceRecognition,
				 imageRowId,
				 ExternalID);

			e.ModifyOldId = idold;

			al.Add(e);
		}

		public void ImageRowsToBeModifiedToDataCache(string idold, ArrayList al, string id, string fileLink)
		{
            ImageEntryV e = new ImageEntryV(id, fileLink);
			e.ModifyOldId = idold;
			al.Add(e);
		}

		public void ImageRowToBeDeletedFromDataCache(ArrayList al, string id, string fileLink)
		{
            ImageEntryV e = new ImageEntryV(id, fileLink);
			// Marks the queued image entry as a removal rather than an addition.
			e.Removed = true;
			al.Add(e);
		}
		
		public void GroupRowsToBeModifiedToDataCache(string idold, ArrayList al, string id, string fileLink, string uniqueid)
		{
			GroupEntryV e = new GroupEntryV(id, fileLink, uniqueid);
			e.ModifyOldId = idold;
			al.Add(e);
		}

		public PhoneDataCache.PhoneBookMaintenanceTableRow GetRowFromPhoneBookMaintenanceTableWithId(string id)
		{
			DataRow[] rows = m_DataSet.PhoneBookMaintenanceTable.Select("Id =" + "'" + EscapeFilterValue(id) + "'");

			if (rows.Length > 0)
			{
                return (PhoneDataCache.PhoneBookMaintenanceTableRow)(rows[0]);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside the quoted literal of a Select filter;
		/// for example, O'Brien becomes 'O''Brien'. A null stays null, which string concatenation
		/// turns into an empty literal ''.
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			return (value == null) ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Maps the change kind to a DataRowState and the table kind to a live table, then returns
		/// GetChanges for that state. tableType must be one of the three values handled, or retVal
		/// stays null and the GetChanges call throws.
		/// </summary>
		private DataTable GetAddedModifiedDeleted(TableType tableType, ChangedType changedType)
		{
			DataRowState changes = default(DataRowState);
			DataTable retVal = null;

			switch(changedType)
			{
				case ChangedType.Added:
					changes = DataRowState.Added;
					break;
				case ChangedType.Deleted:
					changes = DataRowState.Deleted;
					break;
				case ChangedType.Modified:
					changes = DataRowState.Modified;
					break;
			}

			switch(tableType)
			{
                case TableType.ImagesTable:
                    retVal = m_DataSet.ImagesTable;
                    break;
                case TableType.GroupTable:
                    retVal = m_DataSet.GroupTable;
                    break;
				case TableType.PhoneBookMaintenanceTable:
					retVal = m_DataSet.PhoneBookMaintenanceTable;
					break;
			}

			DataTable tmpTable	= retVal.GetChanges(changes);

			if (tmpTable != null)
			{
				bool tableHasErrors				= tmpTable.HasErrors;
			}

			return tmpTable;
		}
		

		/// <summary>
		/// Replaces the static dictionary and adds the five default-dial rows to this data set;
		/// NONE, UNDEF and Empty then point at the DF row. It then adds an unassigned image row and
		/// an unassigned group row. All of these rows stay Added until changes are accepted.
		/// </summary>
		private void FillTablesWithDefault()
		{
			_DefImagesCollection = new Dictionary<String, PhoneDataCache.DefaultDialImagesTableRow>();
        
			PhoneDataCache.DefaultDialImagesTableDataTable t;			
			t = m_DataSet.DefaultDialImagesTable;
			_DefImagesCollection.Add(
				DefImageType.P1.ToString(), 
				t.AddDefaultDialImagesTableRow(
				DefImageType.P1.ToString(),
				"0"));
			
			t = m_DataSet.DefaultDialImagesTable;
			_DefImagesCollection.Add(
				DefImageType.B1.ToString(), 
				t.AddDefaultDialImagesTableRow(
				DefImageType.B1.ToString(),
				"1"));
			
			t = m_DataSet.DefaultDialImagesTable;
			_DefImagesCollection.Add(
				DefImageType.B2.ToString(), 
				t.AddDefaultDialImagesTableRow(
				DefImageType.B2.ToString(),
				"2"));
			
			t = m_DataSet.DefaultDialImagesTable;
			_DefImagesCollection.Add(
				DefImageType.M1.ToString(), 
				t.AddDefaultDialImagesTableRow(
				DefImageType.M1.ToString(),
				"3"));
			
			t = m_DataSet.DefaultDialImagesTable;
			_DefImagesCollection.Add(
				DefImageType.DF.ToString(), 
				t.AddDefaultDialImagesTableRow(
				DefImageType.DF.ToString(),
				"4"));
			// no default number (phone's "0"), an unknown one and a not yet chosen one all use the DF row
			_DefImagesCollection.Add(DefImageType.NONE.ToString(), _DefImagesCollection[DefImageType.DF.ToString()]);
			_DefImagesCollection.Add(DefImageType.UNDEF.ToString(), _DefImagesCollection[DefImageType.DF.ToString()]);
			_DefImagesCollection.Add(DefImageType.Empty.ToString(), _DefImagesCollection[DefImageType.DF.ToString()]);
			

			string uniqueid;
			string id;
			string fileLink;

			// add not assigned row with empty id to image table
			id = string.Empty;
			fileLink = string.Empty;
			m_DataSet.ImagesTable.AddImagesTableRow(id, fileLink);
			
			// add not assigned row with unique id 0 to group table
			id = string.Empty;
			fileLink = string.Empty;
			uniqueid = "0";
            // Goes through AddRowToGroupTable, so if a group with UniqueId "0" or an empty
            // UniqueId already exists, no second placeholder is added.
            AddRowToGroupTable(id, fileLink, uniqueid);
		}

		/// <summary>
		/// These static lists are shared by all instances. Init replaces them with new lists, and
		/// ClearImagesArrayLists empties them.
		/// </summary>
		public static ArrayList filesToBeDeleted = new ArrayList();
		public static ArrayList insertedImagesLocation = new ArrayList();
		public static ArrayList changedImageName = new ArrayList();
		public static ArrayList preChangedImageName = new ArrayList();
		public static ArrayList oldImageFileNameList = new ArrayList();
		public static ArrayList newImageFileNameList = new ArrayList();
    }
}
