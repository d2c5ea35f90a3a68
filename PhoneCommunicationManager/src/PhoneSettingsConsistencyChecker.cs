/*
 * Downloads and writes phone settings (display contrast, the skin list and the current skin) by
 * exchanging XML messages with the phone through a MessageMultiplexer, keeping the results in the
 * settings data cache. Each download method sends a fixed request and then waits on
 * GetPhoneSettingsResponse with the caller's worker. On a null reply it reports a timeout key at
 * 100 percent; otherwise it walks the reply's parameter elements and passes the whole reply to a
 * Save method when the expected tag appears. Unexpected or failed parameters clear
 * Module1.PhoneSettingsRequestOk, but the walk continues. The write methods build a setData
 * request from cached values and return whether the reply reads SUCCESS. The multiplexer must be
 * supplied through the ref constructor first.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using Logging;

using OperaPhoneManager;
using DordeRixManagerEventArg_EventHandler = SolbeTix.DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler;

using PhoneCommunicationManager;

public class PhoneSettingsConsistencyChecker
{
    // Fields
    private MessageMultiplexer messageMultiplexer;

    // Constructors
    public PhoneSettingsConsistencyChecker(ref MessageMultiplexer Reference) : base()
    {
        // The ref parameter is only read. The field refers to the same multiplexer object the
        // caller passed.
        this.messageMultiplexer = Reference;
    }

    /// <summary>
    /// messageMultiplexer stays null here, so any request method on an instance built this way
    /// throws NullReferenceException when it sends.
    /// </summary>
    public PhoneSettingsConsistencyChecker() : base()
    {
    }

    // Methods
    [return: MarshalAs(UnmanagedType.U1)]
    public bool SendRequestToDownloadDisplayContrast(BackgroundWorker worker, DoWorkEventArgs e)
    {
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadDisplayContrast: Entering.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        XmlDocument document = new XmlDocument();
        XmlDocument document2 = new XmlDocument();
        document2.LoadXml("<opera_method method=\"getData\" type=\"request\"><parameter type=\"string\" name=\"OCMSTag\" direction=\"IN\"><![CDATA[display-contrast]]></parameter></opera_method>");
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadDisplayContrast: Sending ReadDisplayContrast to phone.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        // The request goes out before the wait starts, and the reply is then taken from the
        // multiplexer's settings response.
        this.messageMultiplexer.SendMessageToPhone(document2);
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadDisplayContrast: Waiting for ReadDisplayContrast response from phone.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        new XmlDocument();
        XmlDocument document3 = this.messageMultiplexer.GetPhoneSettingsResponse(worker);
        if (document3 == null)
        {
            // A null reply counts as a timeout. It is reported as 100 percent with a message key,
            // and false is returned without touching PhoneSettingsRequestOk.
            worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
            return false;
        }
        // GetElementsByTagName finds parameter elements at any depth, in document order.
        XmlNodeList list = document3.GetElementsByTagName("parameter");
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadDisplayContrast: Response for ReadDisplayContrast from phone arrived. Parsing...", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        int index = 0;
        while (index < list.Count)
        {
            // Every parameter needs a name attribute. Without one, GetNamedItem returns null and
            // the NullReferenceException propagates to the caller, since nothing here catches it.
            string str = list[index].Attributes.GetNamedItem("name").InnerText;
            if (str == "Acknowledge")
            {
                // The acknowledgement is compared after trimming, so " SUCCESS " passes. The write
                // methods instead need an exact match.
                if (list[index].InnerText.Trim() != "SUCCESS")
                {
                    LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadDisplayContrastt: Receiving ReadDisplayContrast data was not SUCCESSFUL.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.WARNING);
                    // This class only ever clears the shared flag and never sets it back to true.
                    Module1.PhoneSettingsRequestOk = false;
                }
            }
            else if (str == "Value")
            {
                // The value itself is read by SaveDisplayContrast.
            }
            else if (str != "OCMSTag")
            {
                // Any parameter named other than Acknowledge, Value or OCMSTag clears the flag,
                // but the loop goes on to the next parameter.
                Module1.PhoneSettingsRequestOk = false;
            }
            else if (list[index].InnerText.Trim() != "display-contrast")
            {
                Module1.PhoneSettingsRequestOk = false;
            }
            else if (!this.SaveDisplayContrast(worker, e, document3))
            {
                // Only an OCMSTag reading display-contrast triggers the save, and a failed save
                // ends the walk with false.
                return false;
            }
            index++;
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SaveDisplayContrast(BackgroundWorker worker, DoWorkEventArgs e, XmlDocument inputDisplayContrast)
    {
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SaveDisplayContrast: Entering.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        // The third direct parameter under opera_method is taken as the value. For a reply ordered
        // Acknowledge, OCMSTag, Value, with Value " 7 ", Convert.ToInt32 allows surrounding spaces
        // and yields 7. With fewer than three parameters the indexer gives null and the call
        // throws. Non-numeric text throws FormatException. Neither exception is caught.
        int contrast = Convert.ToInt32(inputDisplayContrast.SelectNodes("opera_method/parameter")[2].InnerText);
        // WriteDisplayContrast later reads this number back through GetContrast.
        DataCacheFactorySettings.GetDataCacheFactory().SetContrast(contrast);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool WriteDisplayContrast(BackgroundWorker worker, DoWorkEventArgs e)
    {
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::WriteDisplayContrast: Entering.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        // Three documents are used: the request envelope and two parameter templates. Each
        // parameter gets its CDATA in its own document and is then copied into the envelope.
        XmlDocument xmlDoc = new XmlDocument();
        XmlDocument document2 = new XmlDocument();
        XmlDocument document3 = new XmlDocument();
        try
        {
            xmlDoc.LoadXml("<opera_method method=\"setData\" type=\"request\"></opera_method>");
            document2.LoadXml("<parameter type=\"string\" name=\"OCMSTag\" direction=\"IN\"></parameter>");
            document3.LoadXml("<parameter type=\"string\" name=\"Value\" direction=\"IN\"></parameter>");
            XmlCDataSection section = document2.CreateCDataSection("display-contrast");
            document2.DocumentElement.AppendChild(section);
            XmlDocumentFragment fragment = xmlDoc.CreateDocumentFragment();
            // A node from another document cannot be appended directly. Setting the fragment's
            // InnerXml reparses the serialised parameter, CDATA included, inside xmlDoc.
            fragment.InnerXml = document2.InnerXml;
            xmlDoc.DocumentElement.AppendChild(fragment);
            XmlCDataSection section2 = document3.CreateCDataSection("");
            // The CDATA starts empty and the contrast text is appended. With a cached contrast of
            // 7, the request becomes an opera_method setData envelope holding an OCMSTag parameter
            // with CDATA display-contrast and a Value parameter with CDATA 7.
            section2.AppendData(Convert.ToString(DataCacheFactorySettings.GetDataCacheFactory().GetContrast()));
            document3.DocumentElement.AppendChild(section2);
            XmlDocumentFragment fragment2 = xmlDoc.CreateDocumentFragment();
            fragment2.InnerXml = document3.InnerXml;
            xmlDoc.DocumentElement.AppendChild(fragment2);
            LoggingHandler.Log(xmlDoc.InnerXml.ToString(), LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
            this.messageMultiplexer.SendMessageToPhone(xmlDoc);
            XmlDocument phonebookResponse = new XmlDocument();
            // Unlike the download methods, a timeout here reports no progress to the worker. The
            // caller only sees false.
            phonebookResponse = this.messageMultiplexer.GetPhoneSettingsResponse(worker);
            // The setData reply is read from the settings queue, where it is routed.
            // Success needs the first child of the first child to be exactly "SUCCESS", with no
            // trimming. Any missing node throws and is caught as false.
            if (phonebookResponse.FirstChild.FirstChild.InnerText == "SUCCESS")
            {
                return true;
            }
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SendRequestToDownloadPhoneSkinList(BackgroundWorker worker, DoWorkEventArgs e)
    {
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadPhoneSkinList: Entering.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        XmlDocument document = new XmlDocument();
        XmlDocument document2 = new XmlDocument();
        // No parameters are sent. The request is the bare readSkinList element.
        document2.LoadXml("<opera_method method=\"readSkinList\" type=\"request\"/>");
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadPhoneSkinList: Sending ReadPhoneSkinList to phone.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        this.messageMultiplexer.SendMessageToPhone(document2);
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadPhoneSkinList: Waiting for ReadPhoneSkinList response from phone.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        new XmlDocument();
        XmlDocument document3 = this.messageMultiplexer.GetPhoneSettingsResponse(worker);
        if (document3 == null)
        {
            worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
            return false;
        }
        XmlNodeList list = document3.GetElementsByTagName("parameter");
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadPhoneSkinList: Response for ReadPhoneSkinList from phone arrived. Parsing...", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        int index = 0;
        while (index < list.Count)
        {
            string str = list[index].Attributes.GetNamedItem("name").InnerText;
            if (str == "Acknowledge")
            {
                if (list[index].InnerText.Trim() != "SUCCESS")
                {
                    LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadPhoneSkinList: Receiving ReadPhoneSkinList data was not SUCCESSFUL.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.WARNING);
                    Module1.PhoneSettingsRequestOk = false;
                }
            }
            else if (str != "SkinList")
            {
                // Any parameter other than Acknowledge or SkinList clears the flag, while a
                // SkinList parameter triggers SavePhoneSkinList.
                Module1.PhoneSettingsRequestOk = false;
            }
            else if (!this.SavePhoneSkinList(worker, e, document3))
            {
                return false;
            }
            index++;
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SavePhoneSkinList(BackgroundWorker worker, DoWorkEventArgs e, XmlDocument inputPhoneSkinList)
    {
        // flag becomes true only after every skin is added. Any exception, such as a missing
        // second parameter, embedded text that does not parse, or a skin without attributes, is
        // swallowed and yields false. Skins added before the failure remain in the cache.
        bool flag = false;
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SavePhoneSkinList: Entering.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        try
        {
            // The second direct parameter under opera_method holds the skin list as text, and that
            // text is itself XML, parsed again below.
            XmlNode node = inputPhoneSkinList.SelectNodes("opera_method/parameter")[1];
            XmlParser parser = new XmlParser();
            XmlDocument document = new XmlDocument();
            document = parser.ParseString(node.InnerText);
            // Only skin elements directly under the parsed document's first child are taken.
            XmlNodeList list = document.FirstChild.SelectNodes("skin");
            int index = 0;
            while (index < list.Count)
            {
                // The first attribute is used as the name whatever it is called. For a parsed list
                // element holding skin name="blue" with text data, AddSkin receives "blue" and
                // "data".
                string skinName = list[index].Attributes[0].InnerText;
                string skinXml = list[index].InnerText;
                DataCacheFactorySettings.GetDataCacheFactory().AddSkin(skinName, skinXml);
                index++;
            }
            flag = true;
        }
        catch (Exception)
        {
        }
        return flag;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SendRequestToDownloadPhoneSkin(BackgroundWorker worker, DoWorkEventArgs e)
    {
        LoggingHandler.Log("PhoneSettingsConsistencyChecker:SendRequestToDownloadPhoneSkin: Entering.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        XmlDocument document = new XmlDocument();
        XmlDocument document2 = new XmlDocument();
        // The flow matches the contrast download, except that it asks for display-skin and stores
        // the reply through SavePhoneSkin.
        document2.LoadXml("<opera_method method=\"getData\" type=\"request\"><parameter type=\"string\" name=\"OCMSTag\" direction=\"IN\"><![CDATA[display-skin]]></parameter></opera_method>");
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadPhoneSkinList: Sending ReadPhoneSkin to phone.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        this.messageMultiplexer.SendMessageToPhone(document2);
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadPhoneSkinList: Waiting for ReadPhoneSkin response from phone.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        new XmlDocument();
        XmlDocument document3 = this.messageMultiplexer.GetPhoneSettingsResponse(worker);
        if (document3 == null)
        {
            worker.ReportProgress(100, "GUIActMsgPhoneTimeOut");
            return false;
        }
        XmlNodeList list = document3.GetElementsByTagName("parameter");
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadPhoneSkinList: Response for ReadPhoneSkinList from phone arrived. Parsing...", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        int index = 0;
        while (index < list.Count)
        {
            string str = list[index].Attributes.GetNamedItem("name").InnerText;
            if (str == "Acknowledge")
            {
                if (list[index].InnerText.Trim() != "SUCCESS")
                {
                    LoggingHandler.Log("PhoneSettingsConsistencyChecker::SendRequestToDownloadPhoneSkinList: Receiving ReadPhoneSkinList data was not SUCCESSFUL.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.WARNING);
                    Module1.PhoneSettingsRequestOk = false;
                }
            }
            else if (str == "Value")
            {
                // The value itself is read by SavePhoneSkin.
            }
            else if (str != "OCMSTag")
            {
                Module1.PhoneSettingsRequestOk = false;
            }
            else if (list[index].InnerText.Trim() != "display-skin")
            {
                // Only an OCMSTag reading display-skin saves the skin. A reply with fewer than
                // three parameters makes SavePhoneSkin return false, which ends the walk with
                // false.
                Module1.PhoneSettingsRequestOk = false;
            }
            else if (!this.SavePhoneSkin(worker, e, document3))
            {
                return false;
            }
            index++;
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SavePhoneSkin(BackgroundWorker worker, DoWorkEventArgs e, XmlDocument inputPhoneSkin)
    {
        bool flag = false;
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::SavePhoneSkin: Entering.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        try
        {
            // The third direct parameter's text is stored untrimmed as the current skin id.
            // WritePhoneSkin sends it back unchanged.
            string id = inputPhoneSkin.SelectNodes("opera_method/parameter")[2].InnerText;
            DataCacheFactorySettings.GetDataCacheFactory().SetCurrentSkinId(id);
            flag = true;
        }
        catch (Exception)
        {
        }
        return flag;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool WritePhoneSkin(BackgroundWorker worker, DoWorkEventArgs e)
    {
        LoggingHandler.Log("PhoneSettingsConsistencyChecker::WritePhoneSkin: Entering.", LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
        XmlDocument xmlDoc = new XmlDocument();
        XmlDocument document2 = new XmlDocument();
        XmlDocument document3 = new XmlDocument();
        try
        {
            xmlDoc.LoadXml("<opera_method method=\"setData\" type=\"request\"></opera_method>");
            document2.LoadXml("<parameter type=\"string\" name=\"OCMSTag\" direction=\"IN\"></parameter>");
            document3.LoadXml("<parameter type=\"string\" name=\"Value\" direction=\"IN\"></parameter>");
            XmlCDataSection section = document2.CreateCDataSection("display-skin");
            document2.DocumentElement.AppendChild(section);
            XmlDocumentFragment fragment = xmlDoc.CreateDocumentFragment();
            fragment.InnerXml = document2.InnerXml;
            xmlDoc.DocumentElement.AppendChild(fragment);
            string str = DataCacheFactorySettings.GetDataCacheFactory().GetCurrentSkinId();
            // Unlike the contrast write, the id goes straight into the CDATA section.
            XmlCDataSection section2 = document3.CreateCDataSection(str);
            document3.DocumentElement.AppendChild(section2);
            XmlDocumentFragment fragment2 = xmlDoc.CreateDocumentFragment();
            fragment2.InnerXml = document3.InnerXml;
            xmlDoc.DocumentElement.AppendChild(fragment2);
            LoggingHandler.Log(xmlDoc.InnerXml.ToString(), LOGCATEGORY.SERVICELAYER, 0, LOGSEVERITY.DEBUG);
            this.messageMultiplexer.SendMessageToPhone(xmlDoc);
            XmlDocument phonebookResponse = new XmlDocument();
            phonebookResponse = this.messageMultiplexer.GetPhoneSettingsResponse(worker);
            // Same success rule as WriteDisplayContrast: exact "SUCCESS" in the first grandchild
            // of the settings response.
            if (phonebookResponse.FirstChild.FirstChild.InnerText == "SUCCESS")
            {
                return true;
            }
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    // Events
    public event DordeRixManagerEventArg_EventHandler DordeRixManagerEvent
    {
        // On instance accessors, Synchronized locks on this instance, guarding the
        // read-and-replace of the backing delegate.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.DordeRixManagerEventEvent = (DordeRixManagerEventArg_EventHandler)Delegate.Combine(this.DordeRixManagerEventEvent, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.DordeRixManagerEventEvent = (DordeRixManagerEventArg_EventHandler)Delegate.Remove(this.DordeRixManagerEventEvent, value);
        }
    }

    private DordeRixManagerEventArg_EventHandler DordeRixManagerEventEvent;
}
