// Stand-in for the phone (a device these machines don't have): the data half.
// It keeps what a phone keeps - phone book, call groups, programmable keys (FPKs), display
// settings, canonical dial settings and the calls it was asked to make - in one XML file
// (phone.xml) in its folder, and answers the opera_method requests the service relays to the
// phone. Fixed device facts (software type/version, device type, number, phone book capacity)
// are written into that file on first start and read from it afterwards, so a test may
// prepare the file to play another phone. The FPK function list, the key set and the skin list
// are the phone's fixed capability.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace PhoneStub
{
    public class PhoneData
    {
        const string Success = "SUCCESS";
        const string MemoryFull = "ERROR_MemoryFull";
        const string Failed = "ERROR_General";
        const int GroupSlots = 16;
        const int GroupNameSize = 16;
        const int KeptCalls = 100;

        static readonly string[] EntryFields = { "UniqueID", "Surname", "Firstname", "Office", "Office2", "Mobile",
            "Private", "Email", "Group", "DefaultNumber", "Company", "Address", "Address2", "JobFunction",
            "VoiceDial", "Picture", "ExternalID" };

        static readonly string[] CanonicalItems = { "countryCode", "nationalPrefix", "areaCode", "minLocalNumberLength",
            "localEnterpriseNode", "localCallPrefix", "internationalPrefix", "operatorCode", "emergencyNumber",
            "extensionInitialDigits", "dialInternalForm", "dialExternalForm", "dialNeedsAccessCode", "dialNeedsIntGWcode" };

        // Keys of the phone: 100-108 on the normal layer, 200-208 on the shift layer.
        static readonly string[] Keys = { "100", "101", "102", "103", "104", "105", "106", "107", "108",
            "200", "201", "202", "203", "204", "205", "206", "207", "208" };

        const string SkinList = "<skinlist><skin name=\"Classic\">1</skin><skin name=\"Ocean\">2</skin><skin name=\"Graphite\">3</skin></skinlist>";

        static string Attr(string pos, string value) { return "<fctattribute position=\"" + pos + "\" value=\"" + value + "\" readonly=\"false\"/>"; }
        static string Fct(string id, string name, bool shift, string inner)
        {
            return "<fpkfunction><functionid>" + id + "</functionid><functionname>NAME_CF_" + name + "_TAG</functionname><defaultlabel>LABEL_CF_" + name
                + "_TAG</defaultlabel><shiftallow>" + (shift ? "true" : "false") + "</shiftallow><userallow>true</userallow>" + inner + "</fpkfunction>";
        }
        static string Sub(string id, string name)
        {
            return "<subfunction><subfunctionid>" + id + "</subfunctionid><subfunctionname>NAME_CF_" + name + "_TAG</subfunctionname><subdefaultlabel>LABEL_CF_"
                + name + "_TAG</subdefaultlabel><fctattributelist>" + Attr("0", "") + "</fctattributelist></subfunction>";
        }

        static readonly string FunctionList = "<fpkfunctionlist>"
            + Fct("0", "CLEAR", true, "")
            + Fct("1", "SELECTED_DIAL", true, "<fctattributelist>" + Attr("0", "") + "</fctattributelist>")
            + Fct("2", "DO_NOT_DISTURB", true, "")
            + Fct("6", "FORWARDING", true, Sub("0", "FWD_ALL") + Sub("1", "FWD_BUSY") + Sub("2", "FWD_NO_REPLY"))
            + Fct("18", "SHIFT", false, "")
            + Fct("30", "SEND_URL", true, "<fctattributelist><fctattribute position=\"0\" value=\"http\" readonly=\"false\"><item>http</item><item>https</item></fctattribute>"
                + Attr("1", "") + "</fctattributelist>")
            + "</fpkfunctionlist>";

        readonly object sync = new object();
        readonly string file;
        readonly XmlDocument state = new XmlDocument();
        readonly Dictionary<string, bool> functionShiftAllowed = new Dictionary<string, bool>();

        public PhoneData(string folder)
        {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "phone.xml");
            if (File.Exists(file))
                state.Load(file);
            else
                state.LoadXml("<phone/>");
            XmlElement device = Section("device");
            Default(device, "softwareType", "SIP");
            Default(device, "softwareVersion", "V2 R0.43.163");
            Default(device, "deviceType", "DordeRix 60");
            Default(device, "phoneNumber", "3001");
            Default(device, "phonebookCapacity", "500");
            XmlElement settings = Section("settings");
            Default(settings, "contrast", "3");
            Default(settings, "skin", "1");
            Section("canonical");
            Default(Section("phonebook"), "nextId", "1");
            Section("groups");
            Section("calls");
            XmlElement fpks = Section("fpks");
            if (fpks.ChildNodes.Count == 0)
                foreach (string key in Keys)
                    fpks.AppendChild(EmptyKey(key));
            XmlDocument functions = new XmlDocument();
            functions.LoadXml(FunctionList);
            foreach (XmlNode f in functions.DocumentElement.SelectNodes("fpkfunction"))
                functionShiftAllowed[f["functionid"].InnerText] = f["shiftallow"].InnerText == "true";
            Save();
        }

        /// <summary>
        /// Answers one request (the opera_method the phone receives inside &lt;data&gt;), or a CSTA
        /// MakeCall as the service sends it for protocol CSTA_XML (answered by MakeCallResponse).
        /// Returns null for a method the phone data does not know.
        /// </summary>
        public string Handle(string request)
        {
            if (request == null)
                return null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try { doc.LoadXml(request.Trim()); }
            catch (XmlException) { return null; }

            lock (sync)
            {
                if (doc.DocumentElement.LocalName == "MakeCall")
                {
                    try { return MakeCall(doc.DocumentElement); }
                    catch (Exception) { return null; }
                }

                XmlElement method = doc.DocumentElement.Name == "opera_method"
                    ? doc.DocumentElement : (XmlElement)doc.GetElementsByTagName("opera_method")[0];
                if (method == null)
                    return null;
                string name = method.GetAttribute("method");
                try
                {
                    switch (name)
                    {
                        case "getData": return GetData(method);
                        case "setData": return SetData(method);
                        case "readSkinList": return Reply(name, Success, P("xml", "SkinList", SkinList));
                        case "getPbDimensions": return GetPbDimensions();
                        case "readPbData": return ReadPbData(method);
                        case "writePbData": return WritePbData(method);
                        case "deletePbData": return DeletePbData(method);
                        case "getGroupDimensions": return GetGroupDimensions();
                        case "readGroupData": return ReadGroupData();
                        case "writeGroupData": return WriteGroupData(method);
                        case "readFPKFunctionList": return Reply(name, Success, P("xml", "FPKFunctionList", FunctionList));
                        case "readFPKData": return Reply(name, Success, P("xml", "FPKData", "<fpklist>" + Section("fpks").InnerXml + "</fpklist>"));
                        case "writeFPKData": return WriteFPKData(method);
                        case "writeCSTAData": return WriteCSTAData(method);
                        default: return null;
                    }
                }
                catch (Exception)
                {
                    // A request whose parameters cannot be read changes nothing and is refused.
                    return Reply(name, Failed);
                }
            }
        }

        #region OCMS documents

        string GetData(XmlElement method)
        {
            string tag = Param(method, "OCMSTag");
            if (tag != null)
            {
                tag = tag.Trim();
                string value = Ocms(tag);
                if (value == null)
                    return Reply("getData", Failed, P("string", "OCMSTag", tag));
                return Reply("getData", Success, P("string", "OCMSTag", tag), P("string", "Value", value));
            }

            // manageableData form: <ocms><document name="rootId"><itemValue>tag</itemValue>...</document></ocms>
            XmlDocument query = ParamDoc(method, "manageableData");
            StringBuilder answer = new StringBuilder("<ocms>");
            bool known = true;
            foreach (XmlNode item in query.SelectNodes("//document[@name='rootId']/itemValue"))
            {
                string itemTag = item.InnerText.Trim();
                string value = Ocms(itemTag);
                if (value == null)
                {
                    known = false;
                    continue;
                }
                if (itemTag == "canonicalDialSettings")
                    answer.Append("<document schema=\"canonicalDialSettings\" name=\"canonicalDialSettings\">").Append(value).Append("</document>");
                else
                    answer.Append("<document name=\"").Append(Esc(itemTag)).Append("\">").Append(Esc(value)).Append("</document>");
            }
            answer.Append("</ocms>");
            return Reply("getData", known ? Success : Failed, P("string", "manageableData", answer.ToString(), "INOUT"));
        }

        string SetData(XmlElement method)
        {
            string tag = Param(method, "OCMSTag");
            if (tag != null)
            {
                string value = Param(method, "Value");
                bool done = value != null && SetOcms(tag.Trim(), value.Trim(), null);
                return Reply("setData", done ? Success : Failed);
            }

            XmlDocument data = ParamDoc(method, "manageableData");
            bool ok = true;
            foreach (XmlElement document in data.SelectNodes("//document[@name!='rootId']"))
                ok &= SetOcms(document.GetAttribute("name"), document.InnerText.Trim(), document);
            return Reply("setData", ok ? Success : Failed);
        }

        /// <summary>Current value of an OCMS document; null for a document the phone has not.</summary>
        string Ocms(string tag)
        {
            XmlElement device = Section("device");
            switch (tag)
            {
                case "software-type": return device.GetAttribute("softwareType");
                case "software-version": return device.GetAttribute("softwareVersion");
                case "device-type": return device.GetAttribute("deviceType");
                case "currentPhoneNumber": return device.GetAttribute("phoneNumber");
                case "phone-busy-status": return "false";
                case "display-contrast": return Section("settings").GetAttribute("contrast");
                case "display-skin": return Section("settings").GetAttribute("skin");
                case "default-ringtone": return Section("settings").GetAttribute("ringtone");
                case "canonicalDialSettings":
                    XmlElement canonical = Section("canonical");
                    StringBuilder sb = new StringBuilder();
                    foreach (string item in CanonicalItems)
                    {
                        XmlElement stored = canonical[item];
                        sb.Append('<').Append(item).Append('>').Append(stored == null ? "" : Esc(stored.InnerText)).Append("</").Append(item).Append('>');
                    }
                    foreach (XmlNode lookUp in canonical.SelectNodes("lookUp"))
                        sb.Append(lookUp.OuterXml);
                    return sb.ToString();
                default: return null;
            }
        }

        /// <summary>Writes a settable document; false for read-only or unknown ones and bad values.</summary>
        bool SetOcms(string tag, string value, XmlElement document)
        {
            XmlElement settings = Section("settings");
            int contrast;
            switch (tag)
            {
                case "display-contrast":
                    if (!int.TryParse(value, out contrast) || contrast < 0 || contrast > 6)
                        return false;
                    settings.SetAttribute("contrast", contrast.ToString());
                    break;
                case "display-skin":
                    XmlDocument skins = new XmlDocument();
                    skins.LoadXml(SkinList);
                    if (skins.SelectSingleNode("skinlist/skin[.='" + value.Replace("'", "") + "']") == null)
                        return false;
                    settings.SetAttribute("skin", value);
                    break;
                case "canonicalDialSettings":
                    if (document == null)
                        return false;
                    XmlElement canonical = Section("canonical");
                    foreach (XmlElement item in document.SelectNodes("*"))
                        if (item.Name != "lookUp" && Array.IndexOf(CanonicalItems, item.Name) < 0)
                            return false;
                    foreach (XmlElement item in document.SelectNodes("*"))
                    {
                        XmlNode old = item.Name == "lookUp"
                            ? canonical.SelectSingleNode("lookUp[@occurrence='" + item.GetAttribute("occurrence").Replace("'", "") + "']")
                            : canonical[item.Name];
                        XmlNode copy = state.ImportNode(item, true);
                        if (old != null)
                            canonical.ReplaceChild(copy, old);
                        else
                            canonical.AppendChild(copy);
                    }
                    break;
                default:
                    return false;
            }
            Save();
            return true;
        }

        #endregion

        #region Phone book and groups

        string GetPbDimensions()
        {
            string dims = "<dimensions><numEntries>" + Section("phonebook").SelectNodes("Entry").Count + "</numEntries><maxEntries>"
                + Capacity() + "</maxEntries></dimensions>";
            return Reply("getPbDimensions", Success, P("xml", "PhonebookDimensions", dims));
        }

        string ReadPbData(XmlElement method)
        {
            StringBuilder sb = new StringBuilder("<phonebook>");
            foreach (XmlElement entry in Select(ParamDoc(method, "Selection")))
                sb.Append(entry.OuterXml);
            return Reply("readPbData", Success, P("xml", "PhonebookData", sb.Append("</phonebook>").ToString()));
        }

        /// <summary>
        /// Entries with a UniqueID the phone holds replace it; the others are new and get the next
        /// free id (or keep the one given). A chunk that would overfill the store is refused whole.
        /// </summary>
        string WritePbData(XmlElement method)
        {
            XmlElement book = Section("phonebook");
            XmlNodeList incoming = ParamDoc(method, "PhonebookData").SelectNodes("//Entry");
            int added = 0;
            foreach (XmlElement entry in incoming)
                if (FindEntry(Field(entry, "UniqueID")) == null)
                    added++;
            if (book.SelectNodes("Entry").Count + added > Capacity())
                return Reply("writePbData", MemoryFull);

            int nextId = int.Parse(book.GetAttribute("nextId"));
            StringBuilder written = new StringBuilder("<phonebook>");
            foreach (XmlElement entry in incoming)
            {
                string id = Field(entry, "UniqueID");
                int given;
                if (id.Length == 0)
                    id = (nextId++).ToString();
                else if (int.TryParse(id, out given) && given >= nextId)
                    nextId = given + 1;
                XmlElement stored = state.CreateElement("Entry");
                foreach (string field in EntryFields)
                {
                    string value = field == "UniqueID" ? id : Field(entry, field);
                    if (value.Length == 0 && (field == "Group" || field == "DefaultNumber"))
                        value = "0";
                    if (field == "VoiceDial")
                        value = value.ToLowerInvariant() == "true" ? "true" : "false";
                    stored.AppendChild(state.CreateElement(field)).InnerText = value;
                }
                XmlElement old = FindEntry(id);
                if (old != null)
                    book.ReplaceChild(stored, old);
                else
                    book.AppendChild(stored);
                written.Append(stored.OuterXml);
            }
            book.SetAttribute("nextId", nextId.ToString());
            Save();
            return Reply("writePbData", Success, P("xml", "PhonebookData", written.Append("</phonebook>").ToString()));
        }

        string DeletePbData(XmlElement method)
        {
            XmlElement book = Section("phonebook");
            foreach (XmlElement entry in Select(ParamDoc(method, "Selection")))
                book.RemoveChild(entry);
            Save();
            return Reply("deletePbData", Success);
        }

        /// <summary>
        /// The entries a selection names: &lt;sel id="ID5"/&gt; (or id="5") one entry, otherwise
        /// number = offset and amount = count or ALL, in the order of the UniqueIDs.
        /// </summary>
        List<XmlElement> Select(XmlDocument selection)
        {
            List<XmlElement> all = new List<XmlElement>();
            foreach (XmlElement entry in Section("phonebook").SelectNodes("Entry"))
                all.Add(entry);
            all.Sort((a, b) => IdNumber(a).CompareTo(IdNumber(b)));
            List<XmlElement> chosen = new List<XmlElement>();
            foreach (XmlElement sel in selection.SelectNodes("//sel"))
            {
                string id = sel.GetAttribute("id").Trim();
                if (id.Length > 0)
                {
                    XmlElement entry = FindEntry(id.StartsWith("ID") ? id.Substring(2) : id);
                    if (entry != null && !chosen.Contains(entry))
                        chosen.Add(entry);
                    continue;
                }
                int start, amount;
                if (!int.TryParse(sel.GetAttribute("number").Trim(), out start))
                    start = 0;
                string amountText = sel.GetAttribute("amount").Trim();
                if (amountText == "ALL" || amountText.Length == 0 || !int.TryParse(amountText, out amount))
                    amount = all.Count;
                for (int i = Math.Max(start, 0); i < all.Count && i < start + amount; i++)
                    if (!chosen.Contains(all[i]))
                        chosen.Add(all[i]);
            }
            return chosen;
        }

        string GetGroupDimensions()
        {
            string dims = "<dimensions><numEntries>" + Section("groups").SelectNodes("Entry").Count + "</numEntries><maxEntries>"
                + GroupSlots + "</maxEntries><fieldSize>" + GroupNameSize + "</fieldSize></dimensions>";
            return Reply("getGroupDimensions", Success, P("xml", "GroupDimensions", dims));
        }

        string ReadGroupData()
        {
            return Reply("readGroupData", Success, P("xml", "GroupData", "<group>" + Section("groups").InnerXml + "</group>"));
        }

        /// <summary>Each Entry sets slot CallGroup (1..16); an empty name clears the slot.</summary>
        string WriteGroupData(XmlElement method)
        {
            XmlElement groups = Section("groups");
            XmlNodeList incoming = ParamDoc(method, "GroupData").SelectNodes("//Entry");
            foreach (XmlElement entry in incoming)
            {
                int slot;
                if (!int.TryParse(Field(entry, "CallGroup"), out slot) || slot < 1 || slot > GroupSlots)
                    return Reply("writeGroupData", Failed);
            }
            foreach (XmlElement entry in incoming)
            {
                string slot = Field(entry, "CallGroup");
                XmlNode old = groups.SelectSingleNode("Entry[CallGroup='" + slot + "']");
                if (old != null)
                    groups.RemoveChild(old);
                string groupName = Field(entry, "CallGroupName");
                if (groupName.Length == 0)
                    continue;
                XmlElement fileInfo = entry["fileinfo"];
                XmlElement stored = state.CreateElement("Entry");
                stored.AppendChild(state.CreateElement("CallGroup")).InnerText = slot;
                stored.AppendChild(state.CreateElement("CallGroupName")).InnerText = groupName;
                XmlElement file = (XmlElement)stored.AppendChild(state.CreateElement("fileinfo"));
                file.SetAttribute("directory", fileInfo == null ? "" : fileInfo.GetAttribute("directory"));
                file.SetAttribute("name", fileInfo == null ? "" : fileInfo.GetAttribute("name"));
                XmlNode after = null;
                foreach (XmlElement g in groups.SelectNodes("Entry"))
                    if (int.Parse(g["CallGroup"].InnerText) < int.Parse(slot))
                        after = g;
                groups.InsertAfter(stored, after);
            }
            Save();
            return Reply("writeGroupData", Success);
        }

        XmlElement FindEntry(string id)
        {
            if (id.Length == 0)
                return null;
            foreach (XmlElement entry in Section("phonebook").SelectNodes("Entry"))
                if (entry["UniqueID"].InnerText == id)
                    return entry;
            return null;
        }

        static long IdNumber(XmlElement entry)
        {
            long n;
            return long.TryParse(entry["UniqueID"].InnerText, out n) ? n : long.MaxValue;
        }

        int Capacity()
        {
            return int.Parse(Section("device").GetAttribute("phonebookCapacity"));
        }

        #endregion

        #region Programmable keys

        /// <summary>
        /// Sets the keys given; function 0 clears a key. A key the phone has not, or a function it
        /// does not offer (on that layer), refuses the whole write and lists the keys at fault.
        /// </summary>
        string WriteFPKData(XmlElement method)
        {
            XmlElement fpks = Section("fpks");
            XmlNodeList incoming = ParamDoc(method, "FPKData").SelectNodes("//fpk");
            StringBuilder errors = new StringBuilder();
            foreach (XmlElement fpk in incoming)
            {
                string key = Field(fpk, "key");
                bool shiftAllowed;
                if (FindKey(key) == null || !functionShiftAllowed.TryGetValue(Field(fpk, "functionid"), out shiftAllowed)
                    || (key.StartsWith("2") && !shiftAllowed))
                    errors.Append("<key>").Append(Esc(key)).Append("</key>");
            }
            if (errors.Length > 0)
                return Reply("writeFPKData", Failed, P("xml", "FPKErrorKeyList", "<errorfpkkeylist>" + errors + "</errorfpkkeylist>"));

            foreach (XmlElement fpk in incoming)
            {
                XmlElement old = FindKey(Field(fpk, "key"));
                XmlElement stored = EmptyKey(Field(fpk, "key"));
                stored["locked"].InnerText = old["locked"].InnerText;
                string function = Field(fpk, "functionid");
                if (function != "0")
                {
                    stored["label"].InnerText = Field(fpk, "label");
                    stored["functionid"].InnerText = function;
                    foreach (XmlNode child in fpk.ChildNodes)
                        if (child.Name == "subfunction" || child.Name == "fctattributelist")
                            stored.AppendChild(state.ImportNode(child, true));
                }
                fpks.ReplaceChild(stored, old);
            }
            Save();
            return Reply("writeFPKData", Success);
        }

        XmlElement FindKey(string key)
        {
            foreach (XmlElement fpk in Section("fpks").SelectNodes("fpk"))
                if (fpk["key"].InnerText == key)
                    return fpk;
            return null;
        }

        XmlElement EmptyKey(string key)
        {
            XmlElement fpk = state.CreateElement("fpk");
            fpk.AppendChild(state.CreateElement("key")).InnerText = key;
            fpk.AppendChild(state.CreateElement("locked")).InnerText = "false";
            fpk.AppendChild(state.CreateElement("label"));
            fpk.AppendChild(state.CreateElement("functionid")).InnerText = "0";
            return fpk;
        }

        #endregion

        #region Dialling

        string WriteCSTAData(XmlElement method)
        {
            XmlDocument csta = ParamDoc(method, "CSTAData");
            string response = MakeCall(csta.DocumentElement);
            bool refused = response.StartsWith("<CSTAErrorCode");
            return Reply("writeCSTAData", refused ? Failed : Success, P("xml", "CSTAData", response));
        }

        /// <summary>
        /// The phone is idle, so it places the call: records it and answers MakeCallResponse with
        /// the new call id (ECMA-323); an empty number is refused.
        /// </summary>
        string MakeCall(XmlElement makeCall)
        {
            const string Ns = "http://www.ecma-international.org/standards/ecma-323/csta/ed3";
            string calling = "", called = "";
            foreach (XmlNode child in makeCall.ChildNodes)
            {
                if (child.LocalName == "callingDevice") calling = child.InnerText.Trim();
                if (child.LocalName == "calledDirectoryNumber") called = child.InnerText.Trim();
            }
            if (called.Length == 0)
                return "<CSTAErrorCode xmlns=\"" + Ns + "\"><operation>invalidCalledDevice</operation></CSTAErrorCode>";
            if (calling.Length == 0)
                calling = Section("device").GetAttribute("phoneNumber");

            XmlElement calls = Section("calls");
            int callId = 1;
            foreach (XmlElement c in calls.SelectNodes("call"))
                callId = Math.Max(callId, int.Parse(c.GetAttribute("id")) + 1);
            XmlElement call = (XmlElement)calls.AppendChild(state.CreateElement("call"));
            call.SetAttribute("id", callId.ToString());
            call.SetAttribute("time", DateTime.UtcNow.ToString("s") + "Z");
            call.SetAttribute("callingDevice", calling);
            call.SetAttribute("calledDirectoryNumber", called);
            while (calls.ChildNodes.Count > KeptCalls)
                calls.RemoveChild(calls.FirstChild);
            Save();
            return "<MakeCallResponse xmlns=\"" + Ns + "\"><callingDevice><callID>" + callId + "</callID><deviceID>"
                + Esc(calling) + "</deviceID></callingDevice></MakeCallResponse>";
        }

        #endregion

        #region Helpers

        /// <summary>Text of the named request parameter (CDATA or escaped text); null when absent.</summary>
        static string Param(XmlElement method, string name)
        {
            foreach (XmlNode p in method.SelectNodes("parameter"))
                if (((XmlElement)p).GetAttribute("name") == name)
                    return p.SelectSingleNode("*") != null ? p.InnerXml : p.InnerText;
            return null;
        }

        /// <summary>The named parameter parsed as XML; throws when it is missing or not XML.</summary>
        static XmlDocument ParamDoc(XmlElement method, string name)
        {
            string text = Param(method, name);
            if (text == null)
                throw new ArgumentException("parameter " + name + " missing");
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(text.Trim());
            return doc;
        }

        static string Field(XmlElement element, string name)
        {
            XmlElement child = element[name];
            return child == null ? "" : child.InnerText.Trim();
        }

        static string[] P(string type, string name, string value, string direction = "OUT")
        {
            return new[] { type, name, value, direction };
        }

        /// <summary>The response: opera_method with Acknowledge first, then the given parameters, values in CDATA.</summary>
        static string Reply(string method, string acknowledge, params string[][] parameters)
        {
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.OmitXmlDeclaration = true;
            ws.ConformanceLevel = ConformanceLevel.Fragment;
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, ws))
            {
                w.WriteStartElement("opera_method");
                w.WriteAttributeString("method", method);
                w.WriteAttributeString("type", "response");
                List<string[]> all = new List<string[]>();
                all.Add(P("string", "Acknowledge", acknowledge));
                all.AddRange(parameters);
                foreach (string[] p in all)
                {
                    w.WriteStartElement("parameter");
                    w.WriteAttributeString("type", p[0]);
                    w.WriteAttributeString("name", p[1]);
                    w.WriteAttributeString("direction", p[3]);
                    w.WriteCData(p[2]);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        static string Esc(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        XmlElement Section(string name)
        {
            XmlElement section = state.DocumentElement[name];
            if (section == null)
                section = (XmlElement)state.DocumentElement.AppendChild(state.CreateElement(name));
            return section;
        }

        static void Default(XmlElement element, string attribute, string value)
        {
            if (!element.HasAttribute(attribute))
                element.SetAttribute(attribute, value);
        }

        /// <summary>Writes the state beside the file first, so a broken write never loses the old one.</summary>
        void Save()
        {
            string temp = file + ".tmp";
            state.Save(temp);
            if (File.Exists(file))
                File.Delete(file);
            File.Move(temp, file);
        }

        #endregion
    }
}
