using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Logging;

namespace OperaPhoneManager
{
    /// <summary>
    /// The connecting half of the controller: registration with the service layer, waiting for the
    /// phone, and single OCMS data requests.
    /// </summary>
    public partial class ConnectionController
    {
        /// <summary>
        /// How long Connect waits for the service layer to report the phone as RUNNING.
        /// </summary>
        private const int PHONE_CONNECT_TIMEOUT_MS = 60000;

        /// <summary>
        /// Registers this application's response channel with the running service layer.
        /// </summary>
        /// <returns>true when the service layer acknowledged the registration</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ConnectToServiceLayer()
        {
            LoggingHandler.Log("ConnectionController::ConnectToServiceLayer", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
            if (!CheckServiceLayer())
            {
                LastErrorMessage = "PCMMsgStartSLError";
                return false;
            }
            if (!IpcInstance.IsConnected)
            {
                LastErrorMessage = "PCMMsgNoRespCh";
                return false;
            }
            if (!ApplicationAuthenticationInstance.Authenticate())
            {
                LastErrorMessage = "PCMMsgAuthError";
                return false;
            }

            // Same message and channel URL as DisconnectServiceLayer, with register="reg".
            string sizeString = "DordeRixManager_%PROCESSID%_%USERNAME%";
            string channelUrl = "ipc://%SL_RESPONSE_CHANNEL_NAME%/DordeRixManager.ipc";
            string registerMessage =
                "<opera_method method=\"registerApplication\" type=\"request\"><parameter type=\"xml\" name=\"AppReg\" direction=\"IN\"><![CDATA[<application register=\"reg\" name=\"application\" channelurl=\"%CHANNELURL%\" />]]></parameter></opera_method>";
            sizeString = sizeString.Replace("%USERNAME%", Environment.UserName);
            sizeString = sizeString.Replace("%PROCESSID%", Process.GetCurrentProcess().Id.ToString());
            channelUrl = channelUrl.Replace("%SL_RESPONSE_CHANNEL_NAME%", sizeString);
            registerMessage = registerMessage.Replace("%CHANNELURL%", channelUrl);

            XmlDocument xmlMessage = new XmlDocument();
            xmlMessage.LoadXml(registerMessage);
            if (!MessageMultiplexerInstance.SendMessageToPhone(xmlMessage))
            {
                LastErrorMessage = "PCMMsgConnSLError";
                return false;
            }
            XmlDocument response = MessageMultiplexerInstance.GetConnectionControllerResponse();
            if (response == null)
            {
                LastErrorMessage = "PCMMsgRespTimeOut";
                return false;
            }
            if (!IsAcknowledged(response))
            {
                LastErrorMessage = "PCMMsgConnSLError";
                return false;
            }
            this.SLConnected = true;
            return true;
        }

        /// <summary>
        /// Waits until the service layer reports its phone connection as RUNNING.
        /// </summary>
        /// <returns>true when the phone is connected</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ConnectPhone()
        {
            LoggingHandler.Log("ConnectionController::ConnectPhone", LOGCATEGORY.PCM, 0, LOGSEVERITY.INFORMATION);
            string state = RequestServiceLayerState();
            if (state == null)
            {
                LastErrorMessage = "PCMMsgConnPhoneIPCError";
                return false;
            }
            // While the service is still connecting, its changeSrvLayerState RUNNING sets
            // phoneConnectedEvent in MonitorConnection; the state is then read again.
            if (state == "STARTED" || state == "CONNECTING" || state == "RECONNECTING")
            {
                this.phoneConnectedEvent.WaitOne(PHONE_CONNECT_TIMEOUT_MS, false);
                state = RequestServiceLayerState();
            }
            if (state != "RUNNING")
            {
                LoggingHandler.Log("ConnectionController::ConnectPhone: service layer state " + state, LOGCATEGORY.PCM, 0, LOGSEVERITY.WARNING);
                LastErrorMessage = "PCMMsgConnPhoneError";
                return false;
            }
            this.PhoneConnected = true;
            return true;
        }

        /// <summary>
        /// Reads one OCMS item of the phone (getData with an OCMSTag).
        /// </summary>
        /// <param name="tag">OCMS tag, e.g. software-version</param>
        /// <param name="errId">error message id stored when the phone gives no value</param>
        /// <returns>the value, or null when the request failed</returns>
        public string RequestOcms(string tag, string errId)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml("<opera_method method=\"getData\" type=\"request\"><parameter type=\"string\" name=\"OCMSTag\" direction=\"IN\"><![CDATA[" + tag + "]]></parameter></opera_method>");
            if (MessageMultiplexerInstance.SendMessageToPhone(request))
            {
                XmlDocument response = MessageMultiplexerInstance.GetPhoneSettingsResponse(null);
                // The reply carries Acknowledge, OCMSTag and the value, in that order.
                if (response != null && IsAcknowledged(response))
                {
                    XmlNodeList parameters = response.SelectNodes("opera_method/parameter");
                    if (parameters.Count > 2 && parameters[1].InnerText.Trim() == tag)
                    {
                        return parameters[2].InnerText.Trim();
                    }
                }
            }
            LoggingHandler.Log("ConnectionController::RequestOcms: no value for " + tag, LOGCATEGORY.PCM, 0, LOGSEVERITY.WARNING);
            LastErrorMessage = errId;
            return null;
        }

        /// <summary>
        /// Asks the service layer for its state (getSrvLayerState).
        /// </summary>
        /// <returns>the SrvState value, or null when there is no answer</returns>
        private string RequestServiceLayerState()
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml("<opera_method method=\"getSrvLayerState\" type=\"request\" />");
            if (!MessageMultiplexerInstance.SendMessageToPhone(request))
            {
                return null;
            }
            XmlDocument response = MessageMultiplexerInstance.GetConnectionControllerResponse();
            if (response == null)
            {
                return null;
            }
            foreach (XmlNode parameter in response.GetElementsByTagName("parameter"))
            {
                XmlNode name = parameter.Attributes.GetNamedItem("name");
                if (name != null && name.InnerText == "SrvState")
                {
                    return parameter.InnerText.Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// Mono names a process after the runtime (mono-sgen), not after the exe it runs, so a
        /// service started as "mono DordeRixConnectionService.exe" is found by its command line.
        /// </summary>
        private static int CountRuntimeHostedServiceLayers()
        {
            int count = 0;
            if (!Directory.Exists("/proc"))
            {
                return 0;
            }
            foreach (string process in Directory.GetDirectories("/proc"))
            {
                try
                {
                    if (File.ReadAllText(Path.Combine(process, "cmdline")).Contains("DordeRixConnectionService.exe"))
                    {
                        count++;
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            return count;
        }

        /// <summary>
        /// A reply is acknowledged when it is no opera_error_message and its Acknowledge, if it
        /// has one, is SUCCESS.
        /// </summary>
        private static bool IsAcknowledged(XmlDocument response)
        {
            if (response.GetElementsByTagName("opera_error_message").Count != 0)
            {
                return false;
            }
            foreach (XmlNode parameter in response.GetElementsByTagName("parameter"))
            {
                XmlNode name = parameter.Attributes.GetNamedItem("name");
                if (name != null && name.InnerText == "Acknowledge")
                {
                    return parameter.InnerText.Trim() == "SUCCESS";
                }
            }
            return true;
        }
    }
}
