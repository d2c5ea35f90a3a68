/*
 * Converts XML message text between two envelope formats. Requests arriving as an opera_method
 * element have their CSTAData parameter extracted and wrapped in a CDATA section. Responses and
 * events arriving as an opera_message element have their data payload unwrapped and rewrapped as
 * parameter elements inside a new opera_method element. ConvertMsgHeader chooses the steps from
 * the conversion type and passes the request id and interface name read from the header out
 * through ref parameters. Each helper catches its own exceptions and returns its input unchanged,
 * so a malformed message still goes through the following steps.
 */
using System;
using System.IO;
using System.Xml;

public class MsgHeaderConv
{
    /// <summary>
    /// Selects the steps run by ConvertMsgHeader; UNKNOWN, like any unlisted value, returns the
    /// message untouched.
    /// </summary>
    public enum MSG_HEADER_CONVTYPE
    {
        CSTA_APPL_REQUEST = 0,
        CSTA_APPL_RESPONSE = 1,
        EXT_APPL_SRV_EVENT = 2,
        UNKNOWN = 3,
    }

    public MsgHeaderConv()
    {

    }

    public String ConvertMsgHeader(MSG_HEADER_CONVTYPE ConvType, String sData, ref int lRequId)
    {
        String sReturn;
        // Filled only by RemoveOperaMessageHeader, so it stays null for requests and for events
        // whose interface attribute could not be read.
        String sIfcName = null;

        switch (ConvType)
        {
            case MSG_HEADER_CONVTYPE.CSTA_APPL_REQUEST:
                sReturn = this.RemoveCSTAApplRequestHeader(sData);
                sReturn = this.AddCDATAHeader(sReturn);
                break;
            case MSG_HEADER_CONVTYPE.CSTA_APPL_RESPONSE:
                sReturn = this.RemoveOperaMessageHeader(sData, ref lRequId, ref sIfcName);
                sReturn = this.BuildUpCSTAApplResponseHeader(sReturn);
                break;
            case MSG_HEADER_CONVTYPE.EXT_APPL_SRV_EVENT:
                sReturn = this.RemoveOperaMessageHeader(sData, ref lRequId, ref sIfcName);
                sReturn = this.BuildUpExtApplSrvEvent(sReturn, sIfcName);
                break;
            default:
                sReturn = sData;
                break;
        }
        return sReturn;
    }

    /**
     * Convert message header for compatibilities with OXE Message Broker and Opera message designs.
     *
     * @param sData The message as in String format.
     * @return a String with converted message.
     */
    public String ConvertMsgHeader(MSG_HEADER_CONVTYPE ConvType, String sData)
    {
        // The request id read from the header is thrown away here; callers that need it use the
        // ref overload.
        Int32 lRequId = 0;

        return this.ConvertMsgHeader(ConvType, sData, ref lRequId);
    }

    private String RemoveOperaMessageHeader(String sData, ref Int32 lRequId, ref String sIfcName)
    {
        XmlDocument xmlDoc = new XmlDocument();
        XmlNode xmlNode;
        String sReturn;

        // Stops LoadXml from fetching external DTDs or entities referenced by the message.
        xmlDoc.XmlResolver = null;
        sReturn = sData;
        try
        {
            xmlDoc.LoadXml(sData);
            // FirstChild is the XML declaration when one is present, so such input fails the name
            // check and is returned unchanged.
            xmlNode = xmlDoc.FirstChild;
            if (xmlNode.Name.Equals("opera_message") == true)
            {
                // lRequId is assigned before the interface attribute is read, so a missing
                // interface attribute leaves the id set while the original text is returned. A
                // non-numeric id throws and leaves lRequId unchanged.
                lRequId = Convert.ToInt32(xmlNode.Attributes.GetNamedItem("unique_req_id").InnerText.Trim());
                sIfcName = xmlNode.Attributes.GetNamedItem("interface").InnerText.Trim();

                // A missing data child makes xmlNode null; the resulting exception is caught and
                // the original text is returned.
                xmlNode = xmlDoc.SelectSingleNode("opera_message/data");
                // A CDATA payload is returned as its unescaped text, while element content keeps
                // its markup through InnerXml.
                if (xmlNode.InnerXml.Trim().StartsWith("<![CDATA[") == true)
                {
                    sReturn = xmlNode.InnerText.Trim();
                }
                else
                {
                    sReturn = xmlNode.InnerXml.Trim();
                }
            }
        }
        catch (Exception)
        {
            sReturn = sData;
        }

        return sReturn;
    }

    private String RemoveCSTAApplRequestHeader(String sData)
    {
        XmlDocument xmlDoc = new XmlDocument();
        String sReturn;

        xmlDoc.XmlResolver = null;
        sReturn = sData;
        try
        {
            xmlDoc.LoadXml(sData);
            if (xmlDoc.FirstChild.Name.Equals("opera_method") == true)
            {
                // Searches the whole document and takes the first parameter named CSTAData. A
                // parameter without a name attribute met earlier throws, which returns the whole
                // input.
                foreach (XmlNode xmlNode in xmlDoc.GetElementsByTagName("parameter"))
                {
                    if (xmlNode.Attributes.GetNamedItem("name").InnerText.Trim().Equals("CSTAData") == true)
                    {
                        sReturn = xmlNode.InnerText.Trim();
                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
            sReturn = sData;
        }

        return sReturn;
    }


    private String BuildUpCSTAApplResponseHeader(String sData)
    {
        String sReturn = sData;

        try
        {
            sReturn = this.BuildUpParameterHeader(sData, "CSTAData", "xml", "OUT");
            sReturn = this.BuildUpOperaMethodHeader(sReturn, "writeCSTAData", "response");
        }
        catch (Exception)
        {
            sReturn = sData;
        }

        return sReturn;
    }

    private String BuildUpExtApplSrvEvent(String sData, String sIfcName)
    {
        String sReturn = sData;

        try
        {
            // With a null interface name, sData.Length throws inside BuildUpParameterHeader and
            // null comes back. The concatenation below then leaves only the ifcEvent parameter.
            sReturn = this.BuildUpParameterHeader(sIfcName, "ifc", "string", "IN");
            // Two sibling parameter elements form a fragment; BuildUpOperaMethodHeader reads it
            // with fragment conformance.
            sReturn += this.BuildUpParameterHeader(sData, "ifcEvent", "xml", "IN");
            sReturn = this.BuildUpOperaMethodHeader(sReturn, "SvcInterfaceEventSL", "request");
        }
        catch (Exception)
        {
            sReturn = sData;
        }

        return sReturn;
    }

    private String BuildUpOperaMethodHeader(String sData, String sMethod, String sType)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        String sReturn;
        XmlReaderSettings settings2;
        XmlWriter writer;
        XmlReader reader;
        StringWriter sw = new StringWriter();

        settings2 = new XmlReaderSettings();
        settings.Indent = false;
        settings.NewLineChars = "";
        settings.NewLineOnAttributes = false;
        settings.OmitXmlDeclaration = true;
        // Fragment conformance lets the wrapped content hold several top-level elements.
        settings.ConformanceLevel = ConformanceLevel.Fragment;
        writer = XmlWriter.Create(sw.GetStringBuilder(), settings);

        settings2.CheckCharacters = false;
        settings2.ConformanceLevel = ConformanceLevel.Fragment;
        reader = XmlReader.Create(new StringReader(sData), settings2);


        sReturn = sData;
        try
        {
            writer.WriteStartElement("opera_method");
            writer.WriteAttributeString("method", sMethod);
            writer.WriteAttributeString("type", sType);
            // Empty data produces an opera_method element with no children.
            if (sData.Length > 0)
            {
                // With the reader in its initial state, WriteNode copies every node of the
                // fragment through to the end.
                writer.WriteNode(reader, false);
            }
            writer.WriteEndElement();
            writer.Flush();
            sReturn = sw.ToString();
        }
        catch (Exception)
        {
            sReturn = sData;
        }

        return sReturn;
    }

    private String BuildUpParameterHeader(String sData, String sName, String sType, String sDirection)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        String sReturn;
        XmlWriter writer;
        StringWriter sw = new StringWriter();

        settings.Indent = false;
        settings.NewLineChars = "";
        settings.NewLineOnAttributes = false;
        settings.OmitXmlDeclaration = true;
        settings.ConformanceLevel = ConformanceLevel.Fragment;
        writer = XmlWriter.Create(sw.GetStringBuilder(), settings);

        sReturn = sData;
            try
            {
                // Empty data is returned as an empty string without a parameter element.
                if (sData.Length > 0)
                {
                    writer.WriteStartElement("parameter");
                    writer.WriteAttributeString("type", sType);
                    writer.WriteAttributeString("name", sName);
                    writer.WriteAttributeString("direction", sDirection);
                    // The payload, which may itself be XML, is kept as CDATA text so it is not
                    // escaped or parsed.
                    writer.WriteCData(sData);
                    writer.WriteEndElement();
                    writer.Flush();
                    sReturn = sw.ToString();
                }
            }
            catch (Exception)
            {
                sReturn = sData;
            }
        return sReturn;
        }

        private String AddCDATAHeader(String sData)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            String sReturn;
            XmlWriter writer;
            StringWriter sw = new StringWriter();

            settings.Indent = false;
            settings.NewLineChars = "";
            settings.NewLineOnAttributes = false;
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            writer = XmlWriter.Create(sw.GetStringBuilder(), settings);

            sReturn = sData;
            try
            {
                // An empty message is returned as is instead of as an empty CDATA section.
                if (sData.Length > 0)
                {
                    // Wraps the extracted CSTA text so it can be carried as character data in the
                    // outgoing message.
                    writer.WriteCData(sData);
                    writer.Flush();
                    sReturn = sw.ToString();
                }
            }
            catch (Exception)
            {
                sReturn = sData;
            }

            return sReturn;
        }

    }
