#region Using

using System;
using System.IO;
using System.Timers;
using System.Xml;
using System.Xml.Schema;
using System.Collections;
using System.Collections.Specialized;
using Logging;
using LogHandler = Logging.LoggingHandler;
using ServiceLayer;
using DordeRixConnectionService;

#endregion

public partial class ServiceRegistry : IDisposable
{
    #region Data

    // Values used to synchronize the Service Registry
    private NameValueCollection   PhoneSrvReg;
    private NameValueCollection   OwnIfcReg;
    private NameValueCollection   InvokedIfcForMethod;
    private NameValueCollection   ExtApplSrvIfc;
    private NameValueCollection   ExtApplSrvIfcUniRequId;
    private StringCollection      AllEventApplId;
    private ArrayList             ApplRespMsg;
    private int                   iUniqueRequestId;
    private MessageDispatcher     RefMsgDispatcher;
    private bool                  bDataValid;

    // Values used for the timeout of Response messages
    private System.Timers.Timer   TimeOutTimer;
    private int                   iTimeOutErrorCount;
    private int                   iConnRestartCount;

    // Values used for delayed sending update request
    private System.Timers.Timer   UpdateDelayTimer;

    // Values used for the error done because of wrong own registry data
    private int                   iOwnRegDataError;

    #endregion

    #region Common

    /// <summary>
    /// Class Constructor
    /// </summary>
    /// <param name="Reference"></param>
    public ServiceRegistry(ref MessageDispatcher Reference)
    {
        this.RefMsgDispatcher = Reference;
        InitClass();
    } // End of Constructor


    /// <summary>
    /// Class Constructor
    /// </summary>
    public ServiceRegistry()
    {
        InitClass();
        // The parameterless constructor applies the version-dependent mapping at once. The other
        // constructor leaves it to InitServiceRegistryVersionDepending, and until then keeps the
        // internal-file-handler default from InitInvokedIfc.
        InitInvokedIfcPhoneVersionDepending();
    } // End of Constructor


    /// <summary>
    /// Method: Exit
    /// </summary>
    public void Exit()
    {
        LogHandler.Log("ServiceReg Stop TimeOut   /ServiceRegistry::StopTimeOutTimer()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
        // Stopping both timers keeps pending expiries from calling UpdateEntries or raising events
        // after shutdown.
        TimeOutTimer.Stop();
        LogHandler.Log("ServiceReg Stop Update with Delay   /ServiceRegistry::StopUpdateEntriesDelayTimer()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
        UpdateDelayTimer.Stop();
    } // End of Exit


    public void InitServiceRegistryVersionDepending()
    {
        InitInvokedIfcPhoneVersionDepending();
    } // End of InitServiceRegistryVersionDepending


    /// <summary>
    /// Empty test method
    /// </summary>
    public void TestXmlMsg()
    {
    } // End of TestXmlMsg

    #endregion

    #region Message Functions

    /// <summary>
    /// Method: UpdateEntries
    /// </summary>
    public void UpdateEntries()
    {
        XmlDocument              XmlMsg;
        XmlSchemaSet             XmlSchema;
        string                   sXmlMsgResponse;
        int                      iTimeOutTime;
        int                      iActValue;
        // -------------------------------------------------------------
        // Parse the xsd file from the embedded resource and create a schema set
        // The validation is done based on this schema set.
        XmlSchema = new XmlSchemaSet();
        // -------------------------------------------------------------
        // Create a dataset from the schema based on the embedded xsd file
        ServiceLayer.NewDataSet OperaMessageDataSet = new ServiceLayer.NewDataSet();
        // -------------------------------------------------------------
        // Create an XmlDocument from the string to verify its validity based on the schema.
        XmlMsg = new XmlDocument();
        // -------------------------------------------------------------
        using (TextReader textReader = new StringReader(OperaMessageDataSet.GetXmlSchema()))
        {
            using (XmlReader reader = XmlReader.Create(textReader))
            {
                // -------------------------------------------------------------
                iActValue = this.iUniqueRequestId;
                // Request ids cycle through 10001..15000: after 15000 the next id handed out is
                // 10001.
                this.iUniqueRequestId = iActValue + 1;
                // Set the counter for the message ID
                if (this.iUniqueRequestId > 15000)
                    this.iUniqueRequestId = 10001;
                sXmlMsgResponse = GetRequDetailsMsg(iActValue);
                // -------------------------------------------------------------
                // Add xml data to the schema set
                XmlSchema.Add("urn:opera_message", reader);
                // Load from string and validate it
                XmlMsg.Schemas = XmlSchema;
                XmlMsg.LoadXml(sXmlMsgResponse);
                // Call OnValidationError delegate if the xml schema is not valid
                XmlMsg.Validate(ValidationCallBack);
                // -------------------------------------------------------------
                // Set time out time
                iTimeOutTime = 0;
                // Growing timeout: the sum 1+2+…+(iTimeOutErrorCount+1), times 10 seconds. Error
                // count 0 gives 1 (10 s), count 1 gives 3 (30 s), count 2 gives 6 (60 s).
                // TimeOutEvent never lets the count go past 2 before resetting it.
                for (int j = 0; j <= this.iTimeOutErrorCount; j++)
                {
                    iTimeOutTime = iTimeOutTime + j + 1;
                }
                // Keeps at least one 10-second unit in case the error count is negative.
                if (iTimeOutTime <= 0)
                    iTimeOutTime = 1;
                // The timer is started before the message is sent, so a reply that arrives at once
                // still finds a running timer for ReadResponseMsg to stop.
                StartTimeOutTimer(iTimeOutTime * 10);
                // -------------------------------------------------------------
                // The registry is marked invalid before the request is sent, so a detail-list
                // response parsed at once on another thread is not overwritten; EntriesReady
                // returns false for the whole wait.
                this.bDataValid = false;
                // Write the xml data
                this.RefMsgDispatcher.PutMessage(sXmlMsgResponse);
                // -------------------------------------------------------------
                // Log change in service registry handling
                LogHandler.Log("Service Reg Send Xml Get Details List  /ServiceRegistry::UpdateEntries()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
                // -------------------------------------------------------------
            }
        }
    } // End of UpdateEntries


    /// <summary>
    /// Method: ClearAllData
    /// </summary>
    public void ClearAllData()
    {
        // InvokedIfcForMethod and the queued application replies are kept. The request id and
        // error counters are not reset either.
        this.PhoneSrvReg.Clear();
        this.OwnIfcReg.Clear();
        this.ExtApplSrvIfc.Clear();
        this.ExtApplSrvIfcUniRequId.Clear();
        this.AllEventApplId.Clear();
    } // End of ClearAllData


    /// <summary>
    /// Method: ReadResponseMsg
    /// </summary>
    public void ReadResponseMsg()
    {
        LogHandler.Log("ServiceReg Stop TimeOut   /ServiceRegistry::StopTimeOutTimer()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
        // The pending timeout is stopped before the reply is read. Otherwise the timer could still
        // fire and resend the request while this response is being processed.
        TimeOutTimer.Stop();
        string sMessage = this.RefMsgDispatcher.GetMessage();
        // -------------------------------------------------------------
        this.ResponseMsg(sMessage);
    } // End of ReadResponseMsg


    /// <summary>
    /// Method: ResponseMsg
    /// </summary>
    /// <param name="sXmlMsgResponse"></param>
    public void ResponseMsg(string sXmlMsgResponse)
    {
        int                      i;
        XmlDocument              XmlMsg;
        XmlSchemaSet             XmlSchema;
        // -------------------------------------------------------------
        // Parse the xsd file from the embedded resource and create a schema set
        // The validation is done based on this schema set.
        XmlSchema = new XmlSchemaSet();
        // -------------------------------------------------------------
        // Create a dataset from the schema based on the embedded xsd file
        ServiceLayer.NewDataSet OperaMessageDataSet = new ServiceLayer.NewDataSet();
        // -------------------------------------------------------------
        // Create an XmlDocument from the string to verify its validity based on the schema.
        XmlMsg = new XmlDocument();
        // XmlResolver is cleared so that loading the incoming message resolves no external
        // resources.
        XmlMsg.XmlResolver = null;
        // -------------------------------------------------------------
        using (TextReader textReader = new StringReader(OperaMessageDataSet.GetXmlSchema()))
        {
            using (XmlReader reader = XmlReader.Create(textReader))
            {
                // Log change in service registry handling
                LogHandler.Log("Service Reg Receive Response  /ServiceRegistry::ResponseMsg()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
                // -------------------------------------------------------------
                // Add xml data to the schema set
                XmlSchema.Add("urn:opera_message", reader);
                // Load from string and validate it
                XmlMsg.LoadXml(sXmlMsgResponse);
                // The schema set is attached after LoadXml, so it is used only by the explicit
                // Validate call. Validation errors only reach ValidationCallBack, which logs them.
                // Processing continues either way.
                XmlMsg.Schemas = XmlSchema;
                // Call OnValidationError delegate if the xml schema is not valid
                XmlMsg.Validate(ValidationCallBack);
                // -------------------------------------------------------------
                // Parse the opera_method tag
                XmlNodeList nodes = XmlMsg.GetElementsByTagName("opera_method");
                // A message with zero or several opera_method elements is ignored without any
                // reply.
                if (nodes.Count == 1) // only one entry allowed!
                {
                    string responseMethod = nodes[0].Attributes.GetNamedItem("method").InnerText.Trim();
                    if (responseMethod.Equals(IfcCmdName.sSrvRegGetDetailList) == true)
                    {
                        string sElementData = null;
                        nodes = XmlMsg.GetElementsByTagName("parameter");
                        if (nodes.Count > 0)
                        {
                            i = 0;
                            do
                            {
                                string paramName = nodes[i].Attributes.GetNamedItem("name").InnerText.Trim();
                                // With repeated parameters of the same name, the last one wins.
                                if (paramName.Equals("svcDetailsList") == true)
                                {
                                    sElementData = nodes[i].InnerText.Trim();
                                } // End Name Check
                                i++;
                            } while (i < nodes.Count);
                        } // End Count
                        // sElementData stays null when no "svcDetailsList" parameter is present.
                        // It is handed on as it is.
                        ConvertPhoneData(sElementData);
                        // Marks the data valid and clears both timeout counters before the
                        // own-data check, because that check may start a new update cycle.
                        this.bDataValid = true;
                        this.iTimeOutErrorCount = 0;
                        this.iConnRestartCount = 0;
                        if (CheckOwnRegData() == false)
                        {
                            // We have wrong data in the service registry
                            this.iOwnRegDataError++;
                            // Escalation while own registrations disagree with the phone. Attempts
                            // 1 and 2 re-read the registry after a short delay. Attempt 3
                            // registers the mismatching interfaces again. Attempts 4 and 5 re-read
                            // again. From attempt 6 on, the mismatching entries are dropped and
                            // the counter starts over.
                            if (this.iOwnRegDataError <= 2)
                            {
                                StartUpdateEntriesDelayTimer();
                            }
                            else if (this.iOwnRegDataError <= 3)
                            {
                                // RegService returns "SENT" only for entries still missing, and it
                                // starts its own delayed update in that case. False therefore
                                // means nothing was sent, so the mismatches are dropped now rather
                                // than waiting for a reply that will not come.
                                if (RegServiceWrongOwnRegData() == false)
                                {
                                    // Pruning must come before answering the pending requests, so
                                    // that the answers reflect only entries the phone really
                                    // holds.
                                    RemoveWrongOwnRegData();
                                    CheckExtSvcIfcApplResponses();
                                    this.iOwnRegDataError = 0;
                                } // End ok
                            }
                            else if (this.iOwnRegDataError <= 5)
                            {
                                StartUpdateEntriesDelayTimer();
                            }
                            else
                            {
                                RemoveWrongOwnRegData();
                                CheckExtSvcIfcApplResponses();
                                this.iOwnRegDataError = 0;
                            } // End Do Retry
                        }
                        else
                        {
                            this.iOwnRegDataError = 0;
                            CheckExtSvcIfcApplResponses();
                        }  // End of data checks
                        
                        // Start service registry service event
                        PhoneServiceEventArg mReceived = new PhoneServiceEventArg(EVENTSOURCE.SERVICEREG, EVENTREASON.SRVREG_INIT_DONE, "");
                        if (PhoneServiceEvent != null)
                            PhoneServiceEvent(this, mReceived);
                    } // End get services
                } // End of opera_method
            }
        }
    }// End of ResponseMsg


    /// <summary>
    /// Method: RequestApplMsg
    /// </summary>
    /// <param name="sXmlMsgApplRequest"></param>
    /// <param name="iApplID"></param>
    /// <param name="iUniRequID"></param>
    public void RequestApplMsg(string sXmlMsgApplRequest, int iApplID, int iUniRequID)
    {
        int                      i;
        XmlDocument              XmlMsg;
        XmlSchemaSet             XmlSchema;
        // -------------------------------------------------------------
        // Parse the xsd file from the embedded resource and create a schema set
        // The validation is done based on this schema set.
        XmlSchema = new XmlSchemaSet();
        // -------------------------------------------------------------
        // Create a dataset from the schema based on the embedded xsd file
        ServiceLayer.NewDataSet OperaMessageDataSet = new ServiceLayer.NewDataSet();
        // -------------------------------------------------------------
        // Create an XmlDocument from the string to verify its validity based on the schema.
        XmlMsg = new XmlDocument();
        XmlMsg.XmlResolver = null;
        // -------------------------------------------------------------
        using (TextReader textReader = new StringReader(OperaMessageDataSet.GetXmlSchema()))
        {
            using (XmlReader reader = XmlReader.Create(textReader))
            {
                // Log change in service registry handling
                LogHandler.Log("Service Reg Receive Appl Request  /ServiceRegistry::RequestApplMsg()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
                // -------------------------------------------------------------
                // Add xml data to the schema set
                XmlSchema.Add("urn:opera_message", reader);
                // Load from string and validate it
                XmlMsg.LoadXml(sXmlMsgApplRequest);
                XmlMsg.Schemas = XmlSchema;
                // Call OnValidationError delegate if the xml schema is not valid
                XmlMsg.Validate(ValidationCallBack);
                // -------------------------------------------------------------
                // Parse the opera_method tag
                XmlNodeList nodes = XmlMsg.GetElementsByTagName("opera_method");
                if (nodes.Count == 1) // only one entry allowed!
                {
                    string requestMethod = nodes[0].Attributes.GetNamedItem("method").InnerText.Trim();
                    if (requestMethod.Equals(IfcCmdName.sRegExtSvcIfc) == true)
                    {
                        string sElementData = null;
                        nodes = XmlMsg.GetElementsByTagName("parameter");
                        if (nodes.Count > 0)
                        {
                            i = 0;
                            do
                            {
                                string paramName = nodes[i].Attributes.GetNamedItem("name").InnerText.Trim();
                                if (paramName.Equals("ifc") == true)
                                {
                                    sElementData = nodes[i].InnerText.Trim();
                                } // End Name Check
                                i++;
                            } while (i < nodes.Count);
                        } // End Count
                        if (sElementData != null)
                        {
                            // int.MaxValue means no request id is stored, so this registration is
                            // acknowledged right away and not later by
                            // CheckExtSvcIfcApplResponses.
                            AddApplIdExtEvent(sElementData, iApplID, int.MaxValue);
                            // The acknowledgement is only sent when an "ifc" parameter was found.
                            // A request without one gets no reply.
                            SendApplAckRespMsg(IfcCmdName.sRegExtSvcIfc, "SUCCESS", iUniRequID.ToString());
                        } // End Ifc Name Check

                    } // End register external service interface
                    else if (requestMethod.Equals(IfcCmdName.sRegAllEventIfc) == true)
                    {
                        nodes = XmlMsg.GetElementsByTagName("parameter");
                        if (nodes.Count > 0)
                        {
                            i = 0;
                            do
                            {
                                string paramName = nodes[i].Attributes.GetNamedItem("name").InnerText.Trim();
                                // The switch value is compared case-insensitively as "true" or
                                // "false". Anything else is answered with "ERROR_General".
                                if (paramName.Equals("AllEventsSwitch") == true)
                                {
                                    paramName = nodes[i].InnerText.Trim();
                                    paramName = paramName.ToLower();
                                    if (paramName.Equals("true") == true)
                                    {
                                        AddApplIdAllEvent(iApplID);
                                        SendApplAckRespMsg(IfcCmdName.sRegAllEventIfc, "SUCCESS", iUniRequID.ToString());
                                    }
                                    else if (paramName.Equals("false") == true)
                                    {
                                        // Removing an application id that is not registered does
                                        // nothing, yet it is still acknowledged as success.
                                        AllEventApplId.Remove(iApplID.ToString());
                                        SendApplAckRespMsg(IfcCmdName.sRegAllEventIfc, "SUCCESS", iUniRequID.ToString());
                                    }
                                    else
                                    {
                                        SendApplAckRespMsg(IfcCmdName.sRegAllEventIfc, "ERROR_General", iUniRequID.ToString());
                                    } // end check of true/false flag
                                } // End Name Check
                                i++;
                            } while (i < nodes.Count);
                        } // End Count
                    } // End register external all events interface
                    
                } // End of opera_method
            }
        }
    }// End of RequestApplMsg


    /// <summary>
    /// Returns: Unique request ID, Response message
    ///          Null if no response message exists
    /// </summary>
    public string[] GetResponseApplMsg()
    {
        // Replies are handed out first in, first out. null means the queue is empty.
        if (this.ApplRespMsg.Count > 0)
        {
            string[] value = (string[])this.ApplRespMsg[0];
            this.ApplRespMsg.RemoveAt(0);
            return value;
        }
        return null;
    } // End of GetResponseApplMsg


    /// <summary>
    /// Method: GetServiceChannel
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <returns>Channel name, "NO_ENTRY" if not registered</returns>
    public string GetServiceChannel(string sServiceIfc)
    {
        // NameValueCollection.GetValues returns null for an unknown key, which is reported as
        // "NO_ENTRY".
        string[] values = this.PhoneSrvReg.GetValues(sServiceIfc);
        if (values == null)
            return "NO_ENTRY";
        return values[0];
    } // End of GetServiceChannel


    /// <summary>
    /// Method: GetServiceID
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <returns>Service ID, int.MaxValue if not registered</returns>
    public int GetServiceID(string sServiceIfc)
    {
        string[] values = this.PhoneSrvReg.GetValues(sServiceIfc);
        if (values == null)
            return int.MaxValue;
        // Convert.ToInt32 throws if the stored id is not numeric.
        return Convert.ToInt32(values[1]);
    } // End of GetServiceID


    /// <summary>
    /// Method: GetNextUniqueReqId
    /// </summary>
    /// <returns>Unique request ID</returns>
    public int GetNextUniqueReqId()
    {
        // Returns the current id and advances the shared counter with the same 10001..15000
        // wraparound used by the message builders.
        int iActValue = this.iUniqueRequestId;
        this.iUniqueRequestId = iActValue + 1;
        // Set the counter for the message ID
        if (this.iUniqueRequestId > 15000)
            this.iUniqueRequestId = 10001;
        return iActValue;
    } // End of GetNextUniqueReqId


    /// <summary>
    /// Method: GetInvokedIfc
    /// </summary>
    /// <param name="sOperaMethod"></param>
    /// <returns>Interface name, "NO_ENTRY" if unknown</returns>
    public string GetInvokedIfc(string sOperaMethod)
    {
        string[] values = this.InvokedIfcForMethod.GetValues(sOperaMethod);
        if (values == null)
            return "NO_ENTRY";
        return values[0];
    } // End of GetInvokedIfc


    /// <summary>
    /// Method: GetProtocol
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <returns>Protocol name</returns>
    public string GetProtocol(string sServiceIfc)
    {
        Boolean TrueValue = true;

        // CSTA uses its own protocol name. Every other interface uses the opera service XML
        // protocol.
        if (sServiceIfc.Equals(InterfaceName.sCSTASrv[0]) == TrueValue)
        {
            return "CSTA_XML";
        }
        return "opera_svc_xml";
    } // End of GetProtocol


    /// <summary>
    /// Method: SendApplAck
    /// </summary>
    /// <param name="sMethodName"></param>
    /// <param name="sAck"></param>
    /// <param name="sUniqueId"></param>
    private void SendApplAckRespMsg(string sMethodName, string sAck, string sUniqueId)
    {
        XmlWriter Writer;
        XmlWriterSettings Settings = new XmlWriterSettings();
        // -------------------------------------------------------------
        StringWriter sw = new StringWriter();
        // -------------------------------------------------------------
        Settings.Indent             = false;
        Settings.NewLineChars       = "";
        Settings.NewLineOnAttributes= false;
        Settings.OmitXmlDeclaration = true;
        Settings.ConformanceLevel   = ConformanceLevel.Fragment;
        // -------------------------------------------------------------
        Writer = XmlWriter.Create(sw.GetStringBuilder(), Settings);
        // -------------------------------------------------------------
        Writer.WriteStartElement("opera_method");
        Writer.WriteAttributeString("method", sMethodName);
        Writer.WriteAttributeString("type", "response");
        // -------------------------------------------------------------
        Writer.WriteStartElement("parameter");
        Writer.WriteAttributeString("type", "string");
        Writer.WriteAttributeString("name", "Acknowledge");
        Writer.WriteAttributeString("direction", "OUT");
        // The acknowledgement text is written as CDATA, so it is sent exactly as given.
        Writer.WriteCData(sAck);
        Writer.WriteEndElement(); // End param
        // -------------------------------------------------------------
        Writer.WriteEndElement(); // End opera_method
        // -------------------------------------------------------------
        Writer.Flush();
        // -------------------------------------------------------------
        string sData = sw.ToString();
        string[] result = new string[2];
        result[0] = sUniqueId;
        result[1] = sData;
        // The reply is queued as {unique id, xml} and the event signals that GetResponseApplMsg
        // has something to return.
        this.ApplRespMsg.Add(result);
        // -------------------------------------------------------------
        // Start signal resp events
        PhoneServiceEventArg mReceived = new PhoneServiceEventArg(EVENTSOURCE.SERVICEREG, EVENTREASON.SRVREG_APP_RESP_EVENT, "");
        if (PhoneServiceEvent != null)
            PhoneServiceEvent(this, mReceived);
        // -------------------------------------------------------------
    } // End of SendApplAckRespMsg


    /// <summary>
    /// Method: SetResponseApplMsg
    /// </summary>
    /// <param name="sUniqueId"></param>
    /// <param name="sRespMsg"></param>
    private void SetResponseApplMsg(string sUniqueId, string sRespMsg)
    {
        string[] result = new string[2];
        result[0] = sUniqueId;
        result[1] = sRespMsg;
        this.ApplRespMsg.Add(result);
    } // End of SetResponseApplMsg


    /// <summary>
    /// Method: CheckExtSvcIfcApplResponses
    /// </summary>
    private void CheckExtSvcIfcApplResponses()
    {
        // A snapshot of the keys is taken because entries are removed from the collection while
        // looping.
        string[] SvcKeys = ExtApplSrvIfcUniRequId.AllKeys;
        for (int i = 0; i < SvcKeys.Length; i++)
        {
            string sSvcIfcName = SvcKeys[i];
            // Pending request ids for an interface are answered only while some application still
            // subscribes to it. Otherwise they are discarded without a reply.
            if (GetApplIdExtEvent(sSvcIfcName).Length > 0)
            {
                int[] iUniqueReqID = GetUniRequIdForApplIdExtEvent(sSvcIfcName);
                for (int j = 0; j < iUniqueReqID.Length; j++)
                {
                    int id = iUniqueReqID[j];
                    // Each pending id is removed before it is answered, so each request gets
                    // exactly one acknowledgement.
                    RemoveUniRequIdForApplIdExtEvent(sSvcIfcName, id);
                    string[] entryValuesIfc = this.PhoneSrvReg.GetValues(sSvcIfcName);
                    string sEntryData;
                    if (entryValuesIfc == null)
                    { sEntryData = "NO_ENTRY"; }
                    else
                    { sEntryData = entryValuesIfc[0]; }
                    // Success means the phone now lists the interface under any channel. The
                    // channel itself is not compared.
                    if (sEntryData != "NO_ENTRY")
                    {
                        SendApplAckRespMsg(IfcCmdName.sRegExtSvcIfc, "SUCCESS", id.ToString());
                    }
                    else
                    {
                        SendApplAckRespMsg(IfcCmdName.sRegExtSvcIfc, "ERROR_General", id.ToString());
                    } // End check for entry
                } // End count ID
            }
            else
            {
                ExtApplSrvIfcUniRequId.Remove(sSvcIfcName);
            } // End Remove
        } // End key count

    } // End of CheckExtSvcIfcApplResponses


    /// <summary>
    /// Method: GetAllSvcIfc_ApplIdExtEvent
    /// </summary>
    /// <returns>String array</returns>
    private string[] GetAllSvcIfc_ApplIdExtEvent()
    {
        string[] all = this.ExtApplSrvIfc.AllKeys;
        // -------------------------------------------------------------
        // All keys
        return all;
        // -------------------------------------------------------------
    } // End of GetAllSvcIfc_ApplIdExtEvent
    
    /// <summary>
    /// Method: GetAllSvcIfc_UniRequIdForApplIdExtEvent
    /// </summary>
    /// <returns>String array</returns>
    private string[] GetAllSvcIfc_UniRequIdForApplIdExtEvent()
    {
        string[] all = this.ExtApplSrvIfcUniRequId.AllKeys;
        // -------------------------------------------------------------
        // All keys
        return all;
        // -------------------------------------------------------------
    } // End of GetAllSvcIfc_UniRequIdForApplIdExtEvent


    /// <summary>
    /// Method: SetApplIdExtEvent
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <param name="iApplID"></param>
    /// <param name="iUniRequID"></param>
    private void SetApplIdExtEvent(string sServiceIfc, int iApplID, int iUniRequID)
    {
        // First remove the existing service
        if (GetApplIdExtEvent(sServiceIfc).Length > 0)
        {
            this.ExtApplSrvIfc.Remove(sServiceIfc);
        }
        // Then add the new one
        this.ExtApplSrvIfc.Add(sServiceIfc, iApplID.ToString());
        // -------------------------------------------------------------
        if (iUniRequID != int.MaxValue)
        {
            // First remove the existing request ID
            if (GetUniRequIdForApplIdExtEvent(sServiceIfc).Length > 0)
            {
                this.ExtApplSrvIfcUniRequId.Remove(sServiceIfc);
            }
            // Then add the new one
            this.ExtApplSrvIfcUniRequId.Add(sServiceIfc, iUniRequID.ToString());
        } // End check unique req ID
        // -------------------------------------------------------------
    } // End of SetApplIdExtEvent


    /// <summary>
    /// Method: AddApplIdExtEvent
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <param name="iApplID"></param>
    /// <param name="iUniRequID"></param>
    private void AddApplIdExtEvent(string sServiceIfc, int iApplID, int iUniRequID)
    {
        bool bAdd, bEquals;
        string[] applForSvc;
        // -------------------------------------------------------------
        bAdd = false;
        // Registration is idempotent: an application id, or a request id, already listed for the
        // interface is not added twice.
        applForSvc = this.ExtApplSrvIfc.GetValues(sServiceIfc);
        if (applForSvc != null)
        {
            for (int i = 0; i < applForSvc.Length; i++)
            {
                bEquals = applForSvc[i].Equals(iApplID.ToString());
                if (bEquals == true)
                {
                    bAdd = true;
                }
            }
        }
        if (bAdd == false)
        {
            this.ExtApplSrvIfc.Add(sServiceIfc, iApplID.ToString());
        }
        // -------------------------------------------------------------
        if (iUniRequID != int.MaxValue)
        {
            bAdd = false;
            applForSvc = this.ExtApplSrvIfcUniRequId.GetValues(sServiceIfc);
            if (applForSvc != null)
            {
                for (int i = 0; i < applForSvc.Length; i++)
                {
                    bEquals = applForSvc[i].Equals(iUniRequID.ToString());
                    if (bEquals == true)
                    {
                        bAdd = true;
                    }
                }
            }
            if (bAdd == false)
            {
                this.ExtApplSrvIfcUniRequId.Add(sServiceIfc, iUniRequID.ToString());
            } // End Check for adding
        } // End check unique req ID
        // -------------------------------------------------------------
    } // End of AddApplIdExtEvent


    /// <summary>
    /// Method: GetUniRequIdForApplIdExtEvent
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <returns>Integer array, unique request Id</returns>
    private int[] GetUniRequIdForApplIdExtEvent(string sServiceIfc)
    {
        string[]      values;
        int[]         iValues;
        // -------------------------------------------------------------
        // Get values
        values = this.ExtApplSrvIfcUniRequId.GetValues(sServiceIfc);
        // -------------------------------------------------------------
        // Null check
        if (values == null)
            return new int[0];
        // -------------------------------------------------------------
        // Return converted value
        iValues = new int[values.Length];
        for (int i = 0; i < iValues.Length; i++)
        {
            iValues[i] = Convert.ToInt32(values[i]);
        }
        return iValues;
        // -------------------------------------------------------------
    } // End of GetUniRequIdForApplIdExtEvent


    /// <summary>
    /// Method: RemoveApplIdExtEvent
    /// </summary>
    /// <param name="sServiceIfc"></param>
    private void RemoveApplIdExtEvent(string sServiceIfc)
    {
        // -------------------------------------------------------------
        // Remove this service interface
        this.ExtApplSrvIfc.Remove(sServiceIfc);
        // -------------------------------------------------------------
    } // End of RemoveApplIdExtEvent

    /// <summary>
    /// Method: RemoveApplIdExtEvent
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <param name="iApplID"></param>
    private void RemoveApplIdExtEvent(string sServiceIfc, int iApplID)
    {
        int                  i;
        string[]             applForSvc;
        ArrayList            arrList = new ArrayList();
        // -------------------------------------------------------------
        // Get all entries
        applForSvc = this.ExtApplSrvIfc.GetValues(sServiceIfc);
        // GetValues returns null for an unknown interface, so this overload expects the interface
        // to be present.
        for (i = 0; i < applForSvc.Length; i++)
        {
            string sValue = applForSvc[i];
            if (!sValue.Equals(iApplID.ToString()))
            {
                arrList.Add(sValue);
            }
        }
        // -------------------------------------------------------------
        // Remove this service interface
        this.ExtApplSrvIfc.Remove(sServiceIfc);
        // -------------------------------------------------------------
        // Write back
        if (arrList.Count > 0)
        {
            foreach (object obj in arrList)
            {
                this.ExtApplSrvIfc.Add(sServiceIfc, (string)obj);
            }
        }
        // -------------------------------------------------------------
    } // End of RemoveApplIdExtEvent

    /// <summary>
    /// Method: RemoveApplIdExtEvent
    /// </summary>
    /// <param name="iApplID"></param>
    private void RemoveApplIdExtEvent(int iApplID)
    {
        ArrayList lstRemove = new ArrayList();
        // Matches are collected first and removed afterwards, because removing keys while indexing
        // by position would shift the indices.
        for (int i = 0; i < this.ExtApplSrvIfc.Count; i++)
        {
            string[] applForSvc = this.ExtApplSrvIfc.GetValues(i);
            for (int j = 0; j < applForSvc.Length; j++)
            {
                string item = applForSvc[j];
                if (item.Equals(iApplID.ToString()) == true)
                {
                    string[] arr_value = new string[2];
                    arr_value[0] = this.ExtApplSrvIfc.GetKey(i);
                    arr_value[1] = item;
                    lstRemove.Add(arr_value);
                }
            }
        }
        foreach (string[] item in lstRemove)
        {
            // This item is an array with two values
            // [0] = service name or key
            // [1] = value
            string [] arr_values = ExtApplSrvIfc.GetValues(item[0]);

            // When the application is the only subscriber, the interface key goes away. Its
            // pending request ids are discarded too, since no one would receive their answers.
            if ((arr_values != null) && (arr_values.Length > 1))
            {
                // This key has more than one value
                RemoveApplIdExtEvent(item[0], Convert.ToInt32(item[1]));
            }
            else
            {
                // This key has only one value
                RemoveApplIdExtEvent(item[0]);
                RemoveUniRequIdForApplIdExtEvent(item[0]);
            }
        }
    } // End of RemoveApplIdExtEvent


    /// <summary>
    /// Method: RemoveUniRequIdForApplIdExtEvent
    /// </summary>
    /// <param name="sServiceIfc"></param>
    private void RemoveUniRequIdForApplIdExtEvent(string sServiceIfc)
    {
        // -------------------------------------------------------------
        // Remove this service interface
        this.ExtApplSrvIfcUniRequId.Remove(sServiceIfc);
        // -------------------------------------------------------------
    } // End of RemoveUniRequIdForApplIdExtEvent


    /// <summary>
    /// Method: RemoveUniRequIdForApplIdExtEvent
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <param name="iUniRequID"></param>
    private void RemoveUniRequIdForApplIdExtEvent(string sServiceIfc, int iUniRequID)
    {
        int                  i;
        string[]             applForSvc;
        ArrayList            arrList = new ArrayList();
        // -------------------------------------------------------------
        // Get all entries
        applForSvc = this.ExtApplSrvIfcUniRequId.GetValues(sServiceIfc);
        // Same write-back approach as for application ids: remove the key, then re-add every id
        // except the one answered.
        for (i = 0; i < applForSvc.Length; i++)
        {
            string sValue = applForSvc[i];
            if (!sValue.Equals(iUniRequID.ToString()))
            {
                arrList.Add(sValue);
            }
        }
        // -------------------------------------------------------------
        // Remove this service interface
        this.ExtApplSrvIfcUniRequId.Remove(sServiceIfc);
        // -------------------------------------------------------------
        // Write back
        if (arrList.Count > 0)
        {
            foreach (object obj in arrList)
            {
                this.ExtApplSrvIfcUniRequId.Add(sServiceIfc, (string)obj);
            }
        }
        // -------------------------------------------------------------
    } // End of RemoveUniRequIdForApplIdExtEvent


    /// <summary>
    /// Method: AddApplIdAllEvent
    /// </summary>
    /// <param name="iApplID"></param>
    private void AddApplIdAllEvent(int iApplID)
    {
        // StringCollection allows duplicates, so the id is checked first to keep one entry per
        // application.
        if (this.AllEventApplId.Contains(iApplID.ToString()) == false)
        {
            this.AllEventApplId.Add(iApplID.ToString());
        }
        // -------------------------------------------------------------
    } // End of AddApplIdAllEvent


    /// <summary>
    /// Method: RemoveApplIdAllEvent
    /// </summary>
    /// <param name="iApplID"></param>
    private void RemoveApplIdAllEvent(int iApplID)
    {
        this.AllEventApplId.Remove(iApplID.ToString());
        // -------------------------------------------------------------
    } // End of RemoveApplIdAllEvent


    /// <summary>
    /// Method: GetApplIdExtEvent
    /// </summary>
    /// <param name="sServiceIfc"></param>    
    /// <returns>Integer array, Application ID</returns>
    public int[] GetApplIdExtEvent(string sServiceIfc)
    {
        string[]      values;
        int[]         iValues;
        // -------------------------------------------------------------
        // Get values
        values = this.ExtApplSrvIfc.GetValues(sServiceIfc);
        // -------------------------------------------------------------
        // Null check
        if (values == null)
            return new int[0];
        // -------------------------------------------------------------
        // Return converted value
        iValues = new int[values.Length];
        for (int i = 0; i < iValues.Length; i++)
        {
            iValues[i] = Convert.ToInt32(values[i]);
        }
        return iValues;
        // -------------------------------------------------------------
    } // End of GetApplIdExtEvent


    /// <summary>
    /// Method: GetApplIdAllEvent
    /// </summary>
    /// <returns>Integer array, Application ID</returns>
    public int[] GetApplIdAllEvent()
    {
        // All values
        int[] values = new int[this.AllEventApplId.Count];
        for (int i=0; i<values.Length; i++)
        {
            // Ids are stored as decimal strings and converted back. A non-numeric entry would make
            // Convert.ToInt32 throw.
            values[i] = Convert.ToInt32(this.AllEventApplId[i]);
        }
        return values;
        // -------------------------------------------------------------
    } // End of GetApplIdAllEvent

    #endregion

    #region Registration

    /// <summary>
    /// Method: RegService
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <param name="sServiceChannel"></param>
    /// <returns></returns>
    public string RegService(string sServiceIfc, string sServiceChannel)
    {
        // -------------------------------------------------------------
        if (CheckRegData(sServiceIfc, sServiceChannel) == false)
        {
            // Store the data in own list
            SaveOwnRegData(sServiceIfc, sServiceChannel);
            // Create a XML service regsitry register request message
            int                      iActValue;
            XmlDocument              XmlMsg;
            XmlSchemaSet             XmlSchema;
            string                   sXmlMsgRegister;
            // -------------------------------------------------------------
            // Parse the xsd file from the embedded resource and create a schema set
            // The validation is done based on this schema set.
            XmlSchema = new XmlSchemaSet();
            // -------------------------------------------------------------
            // Create a dataset from the schema based on the embedded xsd file
            ServiceLayer.NewDataSet OperaMessageDataSet = new ServiceLayer.NewDataSet();
            // -------------------------------------------------------------
            // Create an XmlDocument from the string to verify its validity based on the schema.
            XmlMsg = new XmlDocument();
            // -------------------------------------------------------------
            using (TextReader textReader = new StringReader(OperaMessageDataSet.GetXmlSchema()))
            {
                using (XmlReader reader = XmlReader.Create(textReader))
                {
                    // -------------------------------------------------------------
                    iActValue = this.iUniqueRequestId;
                    // Set the counter for the message ID
                    this.iUniqueRequestId = (this.iUniqueRequestId + 1);
                    // Set the counter for the message ID
                    if (this.iUniqueRequestId > 15000)
                        this.iUniqueRequestId = 10001;
                    sXmlMsgRegister = GetRequRegMsg(sServiceIfc, sServiceChannel, iActValue);
                    // -------------------------------------------------------------
                    // Add xml data to the schema set
                    XmlSchema.Add("urn:opera_message", reader);
                    // Load from string and validate it
                    XmlMsg.Schemas = XmlSchema;
                    XmlMsg.LoadXml(sXmlMsgRegister);
                    // Call OnValidationError delegate if the xml schema is not valid
                    XmlMsg.Validate(ValidationCallBack);
                    // -------------------------------------------------------------
                    // Write the xml data
                    RefMsgDispatcher.PutMessage(sXmlMsgRegister);

                    // Log change in service registry handling
                    LogHandler.Log("Service Reg Send Xml Register Service  /ServiceRegistry::RegService()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
                    // -------------------------------------------------------------

                    // Start registry update delay
                    StartUpdateEntriesDelayTimer();
                    // -------------------------------------------------------------
                    return ("SENT");
                    // -------------------------------------------------------------
                }
            }
        }
        else
        {
            // Store the data in own list
            SaveOwnRegData(sServiceIfc, sServiceChannel);
            // Already registered with the same channel: it is only recorded locally and no message
            // is sent.
            return ("EXIST");
        }
    } // End of RegService

    /// <summary>
    /// Method: RegService
    /// This method registers the service to the CCE service channel
    /// </summary>
    /// <param name="sServiceIfc"></param>
    /// <returns></returns>
    public string RegService(string sServiceIfc)
    {
        string sSrvChannel;
        // -------------------------------------------------------------
        string[] expectedValues = this.PhoneSrvReg.GetValues(InterfaceName.sCommExtdSrv[0]);
        if (expectedValues == null)
            sSrvChannel = "NO_ENTRY";
        else
            sSrvChannel = expectedValues[0];

        // -------------------------------------------------------------
        if (sSrvChannel != "NO_ENTRY")  
        {
            return (RegService(sServiceIfc, sSrvChannel));
        }
        else
        {
            return ("ERROR_NO_CCE");
        }
    } // End of RegService

    /// <summary>
    /// Method: EntriesReady
    /// </summary>
    /// <returns>True if the registry data is valid</returns>
    public bool EntriesReady()
    {
        Boolean TrueValue = true;

        // Ready only when at least one service was parsed and the last detail-list response has
        // been processed since the latest request.
        if ((this.PhoneSrvReg.Count > 0) && (this.bDataValid == TrueValue))
        {
            return true;
        }
        return false;
    } // End of EntriesReady


    /// <summary>
    /// Method: GetRequDetailsMsg
    /// </summary>
    /// <param name="iUniRequID"></param>
    /// <returns></returns>
    public string GetRequDetailsMsg(int iUniRequID)
    {
        // -------------------------------------------------------------
        XmlWriter Writer;
        XmlWriterSettings Settings = new XmlWriterSettings();
        // -------------------------------------------------------------
        StringWriter sw = new StringWriter();
        // -------------------------------------------------------------
        Settings.Indent             = false;
        // Compact single-line fragment without an XML declaration. This is the form PutMessage
        // sends and AddXmlSizeCalculation measures.
        Settings.NewLineChars       = "";
        Settings.NewLineOnAttributes= false;
        Settings.OmitXmlDeclaration = true;
        Settings.ConformanceLevel   = ConformanceLevel.Fragment;
        // -------------------------------------------------------------
        Writer = XmlWriter.Create(sw.GetStringBuilder(), Settings);
        // -------------------------------------------------------------
        Writer = AddXmlHeaderStart(Writer, iUniRequID);
        Writer = AddXmlDataGetSrvDetails(Writer);
        Writer = AddXmlHeaderEnd(Writer);
        // -------------------------------------------------------------
        Writer.Flush();
        // -------------------------------------------------------------
        // Close
        return AddXmlSizeCalculation(sw.ToString());
        // -------------------------------------------------------------
    } // End of GetRequDetailsMsg


    /// <summary>
    /// Method: GetRequRegMsg
    /// </summary>
    /// <param name="sIfcName"></param>
    /// <param name="sChName"></param>
    /// <param name="iUniRequID"></param>
    /// <returns>String</returns>
    public string GetRequRegMsg(string sIfcName, string sChName, int iUniRequID)
    {
        // -------------------------------------------------------------
        XmlWriter Writer;
        XmlWriterSettings Settings = new XmlWriterSettings();
        // -------------------------------------------------------------
        StringWriter sw = new StringWriter();
        // -------------------------------------------------------------
        Settings.Indent = false;
        Settings.NewLineChars = "";
        Settings.NewLineOnAttributes = false;
        Settings.OmitXmlDeclaration = true;
        Settings.ConformanceLevel = ConformanceLevel.Fragment;
        // -------------------------------------------------------------
        Writer = XmlWriter.Create(sw.GetStringBuilder(), Settings);
        // -------------------------------------------------------------
        Writer = AddXmlHeaderStart(Writer, iUniRequID);
        Writer = AddXmlDataGetSrvReg(Writer, sIfcName, sChName);
        Writer = AddXmlHeaderEnd(Writer);
        // -------------------------------------------------------------
        Writer.Flush();
        // -------------------------------------------------------------
        // Close
        return AddXmlSizeCalculation(sw.ToString());
        // -------------------------------------------------------------
    } // End of GetRequRegMsg

    #endregion

    #region Private Functions

    /// <summary>
    /// Method: InitClass
    /// </summary>
    private void InitClass()
    {
        // -------------------------------------------------------------
        // Generate array and lists
        this.PhoneSrvReg = new NameValueCollection();
        this.OwnIfcReg   = new NameValueCollection();
        this.InvokedIfcForMethod = new NameValueCollection();
        this.ExtApplSrvIfc = new NameValueCollection();
        this.ExtApplSrvIfcUniRequId = new NameValueCollection();
        this.AllEventApplId = new StringCollection();
        this.ApplRespMsg = new ArrayList();
        this.TimeOutTimer = new System.Timers.Timer();
        this.UpdateDelayTimer = new System.Timers.Timer();
        // -------------------------------------------------------------
        // Set the default values
        InitInvokedIfc();
        // First request id. Together with the wrap checks this keeps ids within 10001..15000.
        this.iUniqueRequestId   = 10001;
        this.bDataValid         = false;
        this.iTimeOutErrorCount = 0;
        this.iConnRestartCount  = 0;
        this.iOwnRegDataError   = 0;
        // -------------------------------------------------------------
        this.TimeOutTimer.AutoReset = false;
        // Elapsed is raised on a thread-pool thread, so TimeOutEvent and UpdateEntriesDelayEvent
        // run concurrently with callers of this class.
        this.TimeOutTimer.Elapsed += new System.Timers.ElapsedEventHandler(TimeOutEvent);
        // -------------------------------------------------------------
        this.UpdateDelayTimer.AutoReset = false;
        this.UpdateDelayTimer.Elapsed += new System.Timers.ElapsedEventHandler(UpdateEntriesDelayEvent);
        // -------------------------------------------------------------
    } // End of InitClass


    /// <summary>
    /// Method: InitClassVersionDepending
    /// </summary>
    private void InitClassVersionDepending()
    {
        InitInvokedIfcPhoneVersionDepending();
    } // End of InitClassVersionDepending


    /// <summary>
    /// Method: InitInvokedIfc
    /// </summary>
    private void InitInvokedIfc()
    {
        // Fixed map from opera method name to the interface that serves it. Internal handlers are
        // looked up at index [1] of their name arrays, phone services at [0].
        InvokedIfcForMethod.Add(IfcCmdName.sSrvRegGetDetailList         , InterfaceName.sServiceReg[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sSrvRegRegister              , InterfaceName.sServiceReg[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetPbDimension              , InterfaceName.sDirectorySrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetPbFieldSize              , InterfaceName.sDirectorySrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sReadPbData                  , InterfaceName.sDirectorySrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sWritePbData                 , InterfaceName.sDirectorySrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sDeletePbData                , InterfaceName.sDirectorySrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetGroupDimension           , InterfaceName.sDirectorySrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sReadGroupData               , InterfaceName.sDirectorySrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sWriteGroupData              , InterfaceName.sDirectorySrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetPhoneInfo                , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetFirmwareInfo             , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetFileTypeList             , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetFileTypeMetadata         , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sSetExtLanguage              , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetData                     , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sSetData                     , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sReadSkinList                , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetPathFromType             , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sValidateFile                , InterfaceName.sOMCSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sReadFPKData                 , InterfaceName.sOMCSrv2[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sWriteFPKData                , InterfaceName.sOMCSrv2[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sReadFPKFunction             , InterfaceName.sOMCSrv2[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sDeleteFile                  , InterfaceName.sFileSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sMoveFile                    , InterfaceName.sFileSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sRenameFile                  , InterfaceName.sFileSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sReadDir                     , InterfaceName.sFileSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sReadDirTree                 , InterfaceName.sFileSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sReadDirInfo                 , InterfaceName.sFileSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetHttpToken                , InterfaceName.sWebSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sStartHttpToken              , InterfaceName.sWebSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sStopHttpToken               , InterfaceName.sWebSrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sWriteCSTA                   , InterfaceName.sCSTASrv[0]);
        InvokedIfcForMethod.Add(IfcCmdName.sReadSLFile                  , InterfaceName.sInternalFileHandler[1]);
        InvokedIfcForMethod.Add(IfcCmdName.sWriteSLFile                 , InterfaceName.sInternalFileHandler[1]);
        InvokedIfcForMethod.Add(IfcCmdName.sChangeSLFileProgress        , InterfaceName.sInternalFileHandler[1]);
        InvokedIfcForMethod.Add(IfcCmdName.sChangeSLFileState           , InterfaceName.sInternalFileHandler[1]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetSLState                  , InterfaceName.sInternalConnectionHandler[1]);
        InvokedIfcForMethod.Add(IfcCmdName.sChangeSLState               , InterfaceName.sInternalConnectionHandler[1]);
        InvokedIfcForMethod.Add(IfcCmdName.sRegExtSvcIfc                , InterfaceName.sInternalServReg[1]);
        InvokedIfcForMethod.Add(IfcCmdName.sRegAllEventIfc              , InterfaceName.sInternalServReg[1]);
        InvokedIfcForMethod.Add(IfcCmdName.sGetUserDataSpaceInfo        , InterfaceName.sInternalFileHandler[1]);
    } // End of InitInvokedIfc


    /// <summary>
    /// Method: InitInvokedIfcPhoneVersionDepending
    /// </summary>
    private void InitInvokedIfcPhoneVersionDepending()
    {
        Boolean TrueValue = true;
        Boolean FalseValue = false;
        Boolean bServiceAvailable = FalseValue;

        // The user-data space query goes to the phone's own service only when feature detection is
        // finished and the phone reports USER_DATA_MANAGEMENT_S1. Otherwise it stays with the
        // internal file handler.
        if ((PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE._INIT_DONE) == TrueValue) && (PhoneFeatureHandler.IsPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.USER_DATA_MANAGEMENT_S1) == TrueValue))
        {
            bServiceAvailable = TrueValue;
        }

        // The entry is removed first so that each call leaves exactly one mapping. Add alone would
        // append a second value, and GetInvokedIfc reads only the first.
        InvokedIfcForMethod.Remove(IfcCmdName.sGetUserDataSpaceInfo);
        if (bServiceAvailable == TrueValue)
        {        
            InvokedIfcForMethod.Add(IfcCmdName.sGetUserDataSpaceInfo, InterfaceName.sOMCSrv[0]);
        }
        else
        {        
            InvokedIfcForMethod.Add(IfcCmdName.sGetUserDataSpaceInfo, InterfaceName.sInternalFileHandler[1]);
        }
    } // End of InitInvokedIfcPhoneVersionDepending


    /// <summary>
    /// Method: ConvertPhoneSubData
    /// </summary>
    /// <param name="sSrvPhoneData"></param>
    private void ConvertPhoneSubData(string sSrvPhoneData)
    {
        int i, k, m;
        string infData, devData, idData;
        Boolean TrueValue = true;
        // -------------------------------------------------------------
        // Array:
        //  * E-Tel,CcsSingleStepTransferRequest,CTI/102/CcsSingleStepTransferRequest,CCE/Connected/ClientConnected:CTI/102/CcsSingleStepTransferRequest,
        //  * ReliableConnectionService,Managed/200/ReliableChannelRequest,CTI/101/ReliableServiceRegistry/Response,
        // -------------------------------------------------------------
        if (sSrvPhoneData.Contains(",") == TrueValue)
        {
            // Entry format is "interface,id,channel": text before the first comma is the
            // interface, the next field is the id, and everything after the second comma is the
            // channel. The channel may itself contain commas. Any missing part throws
            // FormatException.
            i = sSrvPhoneData.IndexOf(",");
            infData = sSrvPhoneData.Substring(0, i);
            k = i + 1;
            // Substring(k) with k equal to Length yields an empty string rather than throwing. The
            // "no second comma" branch then rejects it.
            if (k <= sSrvPhoneData.Length)
            {
                sSrvPhoneData = sSrvPhoneData.Substring(k);
                if (sSrvPhoneData.Contains(",") == TrueValue)
                {
                    m = sSrvPhoneData.IndexOf(",");
                    idData = sSrvPhoneData.Substring(0, m);
                    if (m + 1 <= sSrvPhoneData.Length)
                    {
                        sSrvPhoneData = sSrvPhoneData.Substring(m + 1);
                        // An empty channel after the second comma is rejected as an invalid entry.
                        if (sSrvPhoneData.Length > 0)
                        {
                            devData = sSrvPhoneData.Substring(0, sSrvPhoneData.Length);
                            // devData takes the rest of the string after the second comma, so a
                            // channel containing commas is kept whole.
                            AddDataCollection(infData, devData, idData);
                        }
                        else
                        {
                            throw new FormatException("Invalid service registry entry");
                        } // End char count
                    }
                    else
                    {
                        throw new FormatException("Invalid service registry entry");
                    } // End char count
                }
                else
                {
                    throw new FormatException("Invalid service registry entry");
                } // End char count
            }
            else
            {
                throw new FormatException("Invalid service registry entry");
            } // End char count
        }
        else
        {
            throw new FormatException("Invalid service registry entry");
        } // End char count
    } // End of ConvertPhoneSubData


    /// <summary>
    /// Method: AddDataCollection
    /// </summary>
    /// <param name="sInterface"></param>
    /// <param name="sChannel"></param>
    /// <param name="sID"></param>
    public void AddDataCollection(string sInterface, string sChannel, string sID)
    {
        // -------------------------------------------------------------
        // Store data
        this.PhoneSrvReg.Add(sInterface, sChannel);
        // Values per interface are kept in order: [0] is the channel and [1] is the id.
        // GetServiceChannel and GetServiceID rely on this order. A repeated interface appends
        // further pairs, and the lookups keep returning the first pair.
        this.PhoneSrvReg.Add(sInterface, sID);
        // -------------------------------------------------------------
    } // End of AddDataCollection


    /// <summary>
    /// Method: SaveOwnRegData
    /// </summary>
    /// <param name="sInterface"></param>
    /// <param name="sChannel"></param>
    public void SaveOwnRegData(string sInterface, string sChannel)
    {
        // -------------------------------------------------------------
        // Add if not yet present, otherwise overwrite
        if (this.OwnIfcReg.GetValues(sInterface) == null)
        {
            this.OwnIfcReg.Add(sInterface, sChannel);
        }
        else
        {
            this.OwnIfcReg.Set(sInterface, sChannel);
        }
        // -------------------------------------------------------------
    } // End of SaveOwnRegData


    /// <summary>
    /// Method: RegServiceWrongOwnRegData
    /// </summary>
    /// <returns>bool</returns>
    public bool RegServiceWrongOwnRegData()
    {
        int      i;
        string   sIfcName, sChName;
        bool     bCalled = false;
        string   sResp;
        Boolean FalseValue = false;
        // -------------------------------------------------------------
        string[] allKeys = this.OwnIfcReg.AllKeys;
        for (i = 0; i < allKeys.Length; i++)
        {
            // Get Entries
            sIfcName = allKeys[i];
            // Get returns values joined by commas. Because SaveOwnRegData keeps one value per key,
            // this is the single stored channel.
            sChName  = this.OwnIfcReg.Get(sIfcName);
            // Check entries
            if (CheckRegData(sIfcName, sChName) == FalseValue)
            {
                sResp = RegService(sIfcName, sChName);
                if (sResp == "SENT")
                    bCalled = true;
            }
        } // End search key
        return bCalled;
        // -------------------------------------------------------------
    } // End of RegServiceWrongOwnRegData


    /// <summary>
    /// Method: RemoveWrongOwnRegData
    /// </summary>
    public void RemoveWrongOwnRegData()
    {
        int      i;
        string   Ifc, Ch1, Ch2;
        Boolean TrueValue = true;
        // -------------------------------------------------------------
        string[] allKeys = this.OwnIfcReg.AllKeys;
        for (i = 0; i < allKeys.Length; i++)
        {
            // Get Entries
            Ifc = allKeys[i];
            Ch1 = this.OwnIfcReg.Get(Ifc);
            string[] phoneRegSvc = PhoneSrvReg.GetValues(Ifc);
            if (phoneRegSvc == null)
            { Ch2 = "NO_ENTRY"; }
            else
            { Ch2 = phoneRegSvc[0]; } // End phone reg stack
            // Check entries
            if (Ch2.Equals(Ch1) != TrueValue)
            {
                // Removing a key is safe here because the loop walks a copy of the keys taken
                // beforehand.
                this.OwnIfcReg.Remove(Ifc);
            }
        } // End search key
        // -------------------------------------------------------------
    } // End of RemoveWrongOwnRegData


    /// <summary>
    /// Method: CheckOwnRegData
    /// </summary>
    /// <returns>bool</returns>
    public bool CheckOwnRegData()
    {
        int      i;
        string   sIfcName, sChName;
        Boolean TrueValue = true;
        // -------------------------------------------------------------
        for (i = 0; i < this.OwnIfcReg.Count; i++)
        {
            // Get Entries
            sChName = this.OwnIfcReg.Get(i);
            sIfcName = this.OwnIfcReg.GetKey(i);

            // Set data
            string[] phoneRegSvc = PhoneSrvReg.GetValues(sIfcName);
            // The phone's channel is written into sIfcName, which is reused to hold it. An
            // interface the phone does not list compares as "NO_ENTRY".
            if (phoneRegSvc == null)
            { sIfcName = "NO_ENTRY"; }
            else
            { sIfcName = phoneRegSvc[0]; } // End phone reg stack

            if (sIfcName.Equals(sChName) != TrueValue)
            {
                // Returns at the first mismatch. An empty own registry counts as consistent.
                return false;
            }
        } // End search key
        return true;
        // -------------------------------------------------------------
    } // End of CheckOwnRegData



    /// <summary>
    /// Method: CheckRegData
    /// </summary>
    /// <param name="sInterface"></param>
    /// <param name="sChannel"></param>
    /// <returns></returns>
    public bool CheckRegData(string sInterface, string sChannel)
    {
        Boolean TrueValue = true;

        string[] entryValuesIfc = this.PhoneSrvReg.GetValues(sInterface);
        string sEntryData;
        if (entryValuesIfc == null)
        { sEntryData = "NO_ENTRY"; }
        else
        { sEntryData = entryValuesIfc[0]; }

        // An interface the phone does not list yields "NO_ENTRY", so this returns true only if the
        // caller passed that same text as the channel.
        if (sEntryData.Equals(sChannel) == TrueValue)
        {
            return true;
        }
        return false;
    } // End of CheckRegData

    
    /// <summary>
    /// Method: StartTimeOutTimer
    /// </summary>
    private void StartTimeOutTimer(int iSec)
    {
        LogHandler.Log("ServiceReg Start TimeOut (Sec:" + Convert.ToString(iSec) + ")   /ServiceRegistry::StartTimeOutTimer()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
        TimeOutTimer.Stop();
        // Interval is in milliseconds, so iSec seconds are multiplied by 1000. Restarting resets
        // the countdown.
        TimeOutTimer.Interval = iSec * 1000;
        TimeOutTimer.Start();
    } // End of StartTimeOutTimer

    /// <summary>
    /// Method: StopTimeOutTimer
    /// </summary>
    private void StopTimeOutTimer()
    {
        LogHandler.Log("ServiceReg Stop TimeOut   /ServiceRegistry::StopTimeOutTimer()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
        TimeOutTimer.Stop();
    } // End of StopTimeOutTimer

    /// <summary>
    /// Method: CalculateTimeOutTimer
    /// </summary>
    /// <param name="iSec"></param>
    /// <returns>int</returns>
    private int CalculateTimeOutTimer(int iSec)
    {
        int iTimeOutTime = 0;
        for (int i = 0; i <= this.iTimeOutErrorCount; i++)
        {
            iTimeOutTime = iTimeOutTime + i + 1;
        }
        if (iTimeOutTime <= 0)
            iTimeOutTime = 1;
        return iTimeOutTime * iSec;
    } // End of CalculateTimeOutTimer


    /// <summary>
    /// Method: TimeOutEvent
    /// </summary>
    /// <param name="source"></param>
    /// <param name="e"></param>
    private void TimeOutEvent(Object source, ElapsedEventArgs e)
    {
        LogHandler.Log("ServiceReg TimeOut Event   /ServiceRegistry::TimeOutEvent()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
        // -------------------------------------------------------------
        this.iTimeOutErrorCount = this.iTimeOutErrorCount + 1;
        if (this.iTimeOutErrorCount <= 2)
        {
            UpdateEntries();
        }
        else
        {
            this.iTimeOutErrorCount = 0;
            this.iConnRestartCount  = this.iConnRestartCount + 1;
            // Only the first exhausted round asks for a restart. iConnRestartCount is cleared only
            // by a successful response in ResponseMsg.
            if (this.iConnRestartCount <= 1)
            {
                // Fire event: Restart
                PhoneServiceEventArg mRestart = new PhoneServiceEventArg(EVENTSOURCE.SERVICEREG, EVENTREASON.SRVREG_ERROR_RESP, "Restart");
                if (PhoneServiceEvent != null)
                    PhoneServiceEvent(this, mRestart);
                // -------------------------------------------------------------
            }
            else
            {
                // Fire event: Disable
                PhoneServiceEventArg mDisable = new PhoneServiceEventArg(EVENTSOURCE.SERVICEREG, EVENTREASON.SRVREG_ERROR_RESP, "Disable");
                if (PhoneServiceEvent != null)
                    PhoneServiceEvent(this, mDisable);
                // -------------------------------------------------------------
            }
        }
        // -------------------------------------------------------------
    } // End of TimeOutEvent


    /// <summary>
    /// Method: StartUpdateEntriesDelayTimer
    /// </summary>
    private void StartUpdateEntriesDelayTimer()
    {
        LogHandler.Log("ServiceReg Start Update with Delay   /ServiceRegistry::StartUpdateEntriesDelayTimer()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
        UpdateDelayTimer.Stop();
        // A 200 ms delay before re-reading the registry. Restarting the timer merges several
        // triggers into a single update.
        UpdateDelayTimer.Interval = 200;
        UpdateDelayTimer.Start();
    } // End of StartUpdateEntriesDelayTimer


    /// <summary>
    /// Method: StopUpdateEntriesDelayTimer
    /// </summary>
    private void StopUpdateEntriesDelayTimer()
    {
        LogHandler.Log("ServiceReg Stop Update with Delay   /ServiceRegistry::StopUpdateEntriesDelayTimer()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
        UpdateDelayTimer.Stop();
    } // End of StopUpdateEntriesDelayTimer


    /// <summary>
    /// Method: UpdateEntriesDelayEvent
    /// </summary>
    /// <param name="source"></param>
    /// <param name="e"></param>
    private void UpdateEntriesDelayEvent(Object source, ElapsedEventArgs e)
    {
        UpdateEntries();
    } // End of UpdateEntriesDelayEvent




    /// <summary>
    /// Method: AddXmlSizeCalculation
    /// </summary>
    /// <param name="sXmlData"></param>
    /// <returns></returns>
    private string AddXmlSizeCalculation(string sXmlData)
    {
        Boolean TrueValue = true;
        XmlDocument XmlMsg;
        // -------------------------------------------------------------
        // Parse the xsd file from the embedded resource and create a schema set
        // The validation is done based on this schema set.
        XmlSchemaSet XmlSchema = new XmlSchemaSet();
        // -------------------------------------------------------------
        // Create an XmlDocument from the string to verify its validity based on the schema.
        XmlMsg = new XmlDocument();
        // -------------------------------------------------------------
        // Create a dataset from the schema based on the embedded xsd file
        ServiceLayer.NewDataSet OperaMessageDataSet = new ServiceLayer.NewDataSet();
        // -------------------------------------------------------------
        System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(OperaMessageDataSet.GetXmlSchema()));
        // Add xml data to the schema set
        XmlSchema.Add("urn:opera_message", reader);
        // Load from string and validate it
        XmlMsg.LoadXml(sXmlData);
        XmlMsg.Schemas = XmlSchema;
        // Call OnValidationError delegate if the xml schema is not valid
        XmlMsg.Validate(ValidationCallBack);
        // -------------------------------------------------------------
        // Fill in attribute size
        // File in size read from the data stream, except the start part
        if (XmlMsg.DocumentElement.Name.Equals("opera_message") == TrueValue)
        {
            // The size is the length of the message as built, written as six zero-padded digits: a
            // 245-character message gets "000245". The placeholder written by AddXmlHeaderStart is
            // also six characters, so filling it in keeps the attribute the same width.
            XmlMsg.DocumentElement.Attributes.GetNamedItem("size").InnerText = String.Format("{0:D6}", sXmlData.Length);
        }
        return XmlMsg.InnerXml;
        // -------------------------------------------------------------
    } // End of AddXmlSizeCalculation


    /// <summary>
    /// Method: AddXmlHeaderStart
    /// </summary>
    /// <param name="xData"></param>
    /// <param name="iUniRequID"></param>
    /// <returns></returns>
    private XmlWriter AddXmlHeaderStart(XmlWriter xData, int iUniRequID)
    {
        Boolean TrueValue = true;
        string sProtocol;
        // -------------------------------------------------------------
        xData.WriteStartElement("opera_message");
        xData.WriteAttributeString("size", "000000");
        // All requests built here go to the service registry channel.
        xData.WriteAttributeString("dest_chan", "/opera/serviceregistry");
        // -------------------------------------------------------------
        // Serial number
        xData.WriteAttributeString("unique_req_id", Convert.ToString(iUniqueRequestId));
        iUniqueRequestId = iUniqueRequestId + 1;
        // Set the counter for the message ID
        if (iUniqueRequestId > 15000)
            iUniqueRequestId = 10001;
        // -------------------------------------------------------------
        if (InterfaceName.sServiceReg[0].Equals(InterfaceName.sCSTASrv[0]) == TrueValue)
        {
            sProtocol = "CSTA_XML";
        }
        else
        {
            sProtocol = "opera_svc_xml";
        }
        xData.WriteAttributeString("protocol", sProtocol);
        xData.WriteAttributeString("interface", InterfaceName.sServiceReg[0]);
        // -------------------------------------------------------------
        xData.WriteStartElement("data");
        // -------------------------------------------------------------
        return xData;
        // -------------------------------------------------------------
    } // End of AddXmlHeaderStart

    /// <summary>
    /// Method: AddXmlHeaderEnd
    /// </summary>
    /// <param name="xData"></param>
    /// <returns></returns>
    private XmlWriter AddXmlHeaderEnd(XmlWriter xData)
    {
        xData.WriteEndElement(); // End of data element
        xData.WriteEndElement(); // End of opera_message element
        return xData;
        // -------------------------------------------------------------
    } // End of AddXmlHeaderEnd

    /// <summary>
    /// Method: AddXmlDataGetSrvDetails
    /// </summary>
    /// <param name="xData"></param>
    /// <returns></returns>
    private XmlWriter AddXmlDataGetSrvDetails(XmlWriter xData)
    {
        // -------------------------------------------------------------
        xData.WriteStartElement("opera_method");
        xData.WriteAttributeString("method", IfcCmdName.sSrvRegGetDetailList);
        xData.WriteAttributeString("type", "request");
        xData.WriteEndElement(); // End opera_method
        // -------------------------------------------------------------
        return xData;
        // -------------------------------------------------------------
    } // End of AddXmlDataGetSrvDetails


    /// <summary>
    /// Method: AddXmlDataGetSrvReg
    /// </summary>
    /// <param name="xData"></param>
    /// <param name="sIfcName"></param>
    /// <param name="sChName"></param>
    /// <returns></returns>
    private XmlWriter AddXmlDataGetSrvReg(XmlWriter xData, string sIfcName, string sChName)
    {
        // -------------------------------------------------------------
        xData.WriteStartElement("opera_method");
        xData.WriteAttributeString("method", IfcCmdName.sSrvRegRegister);
        xData.WriteAttributeString("type", "request");
        // -------------------------------------------------------------
        xData.WriteStartElement("parameter");
        xData.WriteAttributeString("type", "string");
        xData.WriteAttributeString("name", "ifc");
        xData.WriteAttributeString("direction", "IN");
        // Interface and channel names are written as CDATA, so characters such as '/' or '&' need
        // no escaping.
        xData.WriteCData(sIfcName);
        xData.WriteEndElement(); // End param
        // -------------------------------------------------------------
        xData.WriteStartElement("parameter");
        xData.WriteAttributeString("type", "string");
        xData.WriteAttributeString("name", "chanName");
        xData.WriteAttributeString("direction", "IN");
        xData.WriteCData(sChName);
        xData.WriteEndElement(); // End param
        // -------------------------------------------------------------
        xData.WriteEndElement(); // End opera_method
        // -------------------------------------------------------------
        return xData;
        // -------------------------------------------------------------
    } // End of AddXmlDataGetSrvReg


    /// <summary>
    /// Validation callback function
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected static void ValidationCallBack(object sender, ValidationEventArgs e)
    {
        // Log xml error
        LogHandler.Log("Service Reg XML Problem (" + e.Message + ")  /ServiceRegistry::ValidationCallBack()/", LOGCATEGORY.INTERNAL_INFO, 0, LOGSEVERITY.DEBUG);
    } //End of ValidationCallBack

    #endregion

    #region Events

    /// <summary>
    /// Event: OnPhoneServiceEvent
    /// </summary>
    public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent;

    #endregion

    #region IDisposable Members

    protected virtual void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            // Both branches only stop the two timers. The managed collections are left to the
            // garbage collector.
            Exit();
        }
        else
        {
            Exit();
        }
    }


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    } // End of IDisposable Members

    #endregion
}
