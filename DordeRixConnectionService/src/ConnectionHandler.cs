using System;
using System.IO;
using System.Xml;
using Logging;
using DordeRixConnectionService;

/// <summary>
/// The service layer's connection handler (interface InterfaceName.sInternalConnectionHandler). It
/// keeps the state of the service layer and its phone connection as the SrvState value the
/// applications read, answers their getSrvLayerState and changeSrvLayerState requests, and
/// announces every change of state to them with a changeSrvLayerState request.
/// </summary>
public class ConnectionHandler
{
    // SrvState values
    public const string NOT_ACTIVE = "NOT_ACTIVE";          // phone lost and not reachable again
    public const string CONNECTING = "CONNECTING";          // connecting to the phone
    public const string RECONNECTING = "RECONNECTING";      // connecting again after the phone was lost
    public const string RUNNING = "RUNNING";                // phone connected, registry and version read
    public const string EXIT = "EXIT";                      // the service layer ends
    public const string STARTED = "STARTED";                // the service layer is up
    public const string STARTING_ERROR = "STARTING_ERROR";  // the phone could not be reached at the start
    public const string ERROR = "ERROR";

    private string srvState = STARTED;
    private string sXmlMsgOutAppl = "";

    public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent;

    /// <summary>
    /// Raised when an application sets up the automatic synchronisation (signed setupAutoSync).
    /// </summary>
    public event EventHandler<TrayAppliactionEventArg> TrayApplicationEvent;

    public string State
    {
        get { return srvState; }
    }

    /// <summary>
    /// Takes a new state; a change is announced to the applications (CONNECTION_APP_EVENT, the
    /// request in GetXmlAppl).
    /// </summary>
    public void SetState(string sState)
    {
        if (sState == srvState)
        {
            return;
        }
        LoggingHandler.Log("ConnectionHandler state " + srvState + " -> " + sState, LOGCATEGORY.SERVICE_GENERAL, 0, LOGSEVERITY.Information);
        srvState = sState;
        sXmlMsgOutAppl = GetXmlStateRequest(sState);
        PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.CONN, EVENTREASON.CONNECTION_APP_EVENT, sState));
    }

    /// <summary>
    /// The changeSrvLayerState request that tells an application the given state.
    /// </summary>
    public string GetXmlStateRequest(string sState)
    {
        return GetOperaMethod(IfcCmdName.sChangeSLState, "request", GetParameter("SrvState", sState));
    }

    public string GetXmlAppl()
    {
        return sXmlMsgOutAppl;
    }

    /// <summary>
    /// Answers getSrvLayerState with the state and changeSrvLayerState with its acknowledgement
    /// (CONNECTION_APP_RESP_EVENT with the request id). An application may ask for EXIT (the service
    /// ends: CONNECTION_CLOSE) or RECONNECTING (the phone is connected anew: CONNECTION_STARTING);
    /// other states are refused.
    /// </summary>
    public void RequestAppl(string sXmlMsg, int iIdNumber)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(sXmlMsg);
        XmlElement method = (XmlElement)xmlDoc.GetElementsByTagName("opera_method")[0];
        string sMethod = method.GetAttribute("method");
        EVENTREASON followUp = EVENTREASON.UNDEFINED;

        if (sMethod == IfcCmdName.sGetSLState)
        {
            sXmlMsgOutAppl = GetOperaMethod(sMethod, "response", GetParameter("Acknowledge", "SUCCESS") + GetParameter("SrvState", srvState));
        }
        else
        {
            string sRequested = null;
            foreach (XmlElement parameter in method.GetElementsByTagName("parameter"))
            {
                if (parameter.GetAttribute("name") == "SrvState")
                {
                    sRequested = parameter.InnerText.Trim();
                }
            }
            if (sRequested == EXIT)
            {
                followUp = EVENTREASON.CONNECTION_CLOSE;
            }
            else if (sRequested == RECONNECTING)
            {
                followUp = EVENTREASON.CONNECTION_STARTING;
            }
            sXmlMsgOutAppl = GetOperaMethod(sMethod, "response", GetParameter("Acknowledge", followUp != EVENTREASON.UNDEFINED ? "SUCCESS" : "ERROR_General"));
        }
        PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.CONN, EVENTREASON.CONNECTION_APP_RESP_EVENT, Convert.ToString(iIdNumber)));
        if (followUp != EVENTREASON.UNDEFINED)
        {
            PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.CONN, followUp, ""));
        }
    }

    /// <summary>
    /// An application set up the automatic synchronisation: tells the tray application, together
    /// with the state of the connection.
    /// </summary>
    public void AutoSyncSetup()
    {
        MESSAGE_CONN_ERROR connError = MESSAGE_CONN_ERROR.UNCHANGE;
        if (srvState == RUNNING)
        {
            connError = MESSAGE_CONN_ERROR.NO_ERROR;
        }
        else if (srvState == STARTING_ERROR || srvState == NOT_ACTIVE)
        {
            connError = MESSAGE_CONN_ERROR.ERROR_CONNECTION;
        }
        TrayApplicationEvent?.Invoke(this, new TrayAppliactionEventArg(srvState == RUNNING, connError, true));
    }

    private static string GetParameter(string sName, string sValue)
    {
        return "<parameter type=\"string\" name=\"" + sName + "\" direction=\"OUT\"><![CDATA[" + sValue + "]]></parameter>";
    }

    private static string GetOperaMethod(string sMethod, string sType, string sParameters)
    {
        return "<opera_method method=\"" + sMethod + "\" type=\"" + sType + "\">" + sParameters + "</opera_method>";
    }
}
