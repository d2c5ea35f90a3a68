using System;
using System.Xml;
using OperaPhoneManager;

using Logging;

// The phone settings panel of the GUI library works with CANONICALSTUFF.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("OperaPhoneManagerGUILib")]

namespace PhoneCommunicationManager
{
    internal partial class CANONICALSTUFF
    {
        /// <summary>
        /// Reads the canonical dial settings from the Opera Phone Server (through the connection
        /// controller in the object) into this structure: the items named in sd and up to five
        /// lookUp pairs of local and international code.
        /// </summary>
        /// <returns>1 when read, 0 when the phone did not answer or refused, -1 without connection</returns>
        public int get()
        {
            if (this.cc == null)
                return -1;

            XmlDocument xmlmessage = new XmlDocument();
            xmlmessage.LoadXml(getschema);
            XmlDocument response = null;
            if (this.cc.MessageMultiplexerInstance.SendMessageToPhone(xmlmessage))
                response = this.cc.MessageMultiplexerInstance.GetPhoneSettingsResponse(null);
            if (response == null)
            {
                LoggingHandler.Log("ConnectionController no response at " + getschema, LOGCATEGORY.PROGRAM, 0, LOGSEVERITY.ERROR);
                return 0;
            }

            // The reply carries the Acknowledge and, in manageableData, the ocms document
            bool acknowledged = false;
            string data = null;
            foreach (XmlNode parameter in response.GetElementsByTagName("parameter"))
            {
                XmlNode name = parameter.Attributes.GetNamedItem("name");
                if (name == null)
                    continue;
                if (name.InnerText == "Acknowledge")
                    acknowledged = parameter.InnerText.Trim() == "SUCCESS";
                else if (name.InnerText == "manageableData")
                    data = parameter.InnerText.Trim();
            }
            if (!acknowledged || data == null)
            {
                LoggingHandler.Log("CANONICALSTUFF::get: the phone refused the canonical dial settings.", LOGCATEGORY.PROGRAM, 0, LOGSEVERITY.ERROR);
                return 0;
            }

            XmlDocument ocms = new XmlDocument();
            ocms.LoadXml(data);
            XmlNode document = ocms.SelectSingleNode("//document[@name='canonicalDialSettings']");
            if (document == null)
                return 0;

            foreach (string s in sd)
            {
                XmlNode item = document[s];
                this[s] = item == null ? "" : item.InnerText;
            }

            clearCanonicalDial();
            foreach (XmlNode lookUp in document.SelectNodes(fmt_lookUp))
            {
                // the structure holds five pairs
                if (this.cdc >= 10)
                    break;
                XmlNode local = lookUp[fmt_localCode];
                XmlNode international = lookUp[fmt_internationalCode];
                addCanonicalDial(local == null ? "" : local.InnerText, international == null ? "" : international.InnerText);
            }
            return 1;
        }
    }
}
