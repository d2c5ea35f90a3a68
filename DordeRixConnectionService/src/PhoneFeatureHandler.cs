/*
 * Finds out which software type, software version and device type the phone runs, and turns them
 * into per-feature availability flags. ReadPhoneVersionData sends a getData request through
 * PhoneServiceEvent for each value still empty, and each send restarts a 6-second one-shot timer
 * whose expiry resends whatever is still missing. Replies go to ResponsePhone, which fills the
 * three strings; once all three are non-empty it stops the timer and HandlePhoneVersionData
 * compares the version against fixed thresholds. The results go into a static flag array shared by
 * all instances, and an init-done event is raised.
 */
using System;
using System.IO;
using System.Timers;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.CompilerServices;
using Logging;
using ServiceLayer;
using DordeRixConnectionService;

/// <summary>
/// Summary description for PhoneFeatureHandler.
/// </summary>
internal class PhoneFeatureHandler : IDisposable
{
    // PhoneFeatureE - start
    public enum PHONE_FEATURE
    {
        /// <summary>
        /// Each value is an index into the flag array; _INIT_DONE marks that the flags have been
        /// computed, and _LAST only sizes the array, so it never maps to a stored flag.
        /// </summary>
        _INIT_DONE = 0,
        USER_DATA_MANAGEMENT_S1 = 1,
        USER_DATA_MANAGEMENT_S2 = 2,
        MOBILITY_FILE_HANDLING = 3,
        HFA_SECURITY_ENHANCEMENTS = 4,
        _LAST = 5
    }
    // PhoneFeatureE - end
    
    //****************************************************************************
    //
    // Public Methods(s)
    // 
    //****************************************************************************
    #region Public Methods

    public PhoneFeatureHandler()
    {
        InitClass();
    }

    #endregion
    
    //****************************************************************************
    //
    // Public Methods(s)
    // 
    //****************************************************************************
    #region Public Methods

    public string sSoftwareType         = "";
    /// <summary>
    /// These three strings double as progress markers: an empty value means "not yet received", and
    /// SendAllPhoneRequest and ResponsePhone test their lengths.
    /// </summary>
    public string sSoftwareVersion      = "";
    public string sDeviceType           = "";

    /// <summary>
    /// Only values that are still empty are requested, so calling this again after a partial reply
    /// asks only for the missing ones.
    /// </summary>
    public void ReadPhoneVersionData()
    {
        SendAllPhoneRequest();
    }

    /// <summary>
    /// Clearing the strings makes the next ReadPhoneVersionData request all three values again; the
    /// feature flags and the timer are left untouched.
    /// </summary>
    public void ResetPhoneVersionData()
    {
        sSoftwareType           = "";
	    sSoftwareVersion        = "";
	    sDeviceType             = "";
    }

    /// <summary>
    /// The array is allocated in the constructor, so a handler must exist before this is called; an
    /// index at or beyond the array length, such as _LAST (5 against length 5), returns false.
    /// </summary>
    public static bool IsPhoneFeatureAvailable(PHONE_FEATURE PhoneFeature)
    {
        int iPhoneFeature;
	    bool bFeatureAvailable = false;

        // Convert.ToInt32 on the enum yields its underlying value, e.g. MOBILITY_FILE_HANDLING
        // gives 3.
        iPhoneFeature = Convert.ToInt32(PhoneFeature);

        if (iPhoneFeature < arrsFeatureAvailable.Length)
	    {
		    bFeatureAvailable = arrsFeatureAvailable[iPhoneFeature];
	    }

	    return bFeatureAvailable;
    }

    /// <summary>
    /// Out-of-range indices are ignored silently, and because the array is static the change is
    /// seen by every instance.
    /// </summary>
    public void SetPhoneFeatureAvailable(PHONE_FEATURE PhoneFeature, bool bAvailable)
    {
        int iPhoneFeature = Convert.ToInt32(PhoneFeature);

        if (iPhoneFeature < arrsFeatureAvailable.Length)
	    {
            arrsFeatureAvailable[iPhoneFeature] = bAvailable;
	    }
    }

    /// <summary>
    /// Parses one reply: exactly one opera_method whose method attribute equals
    /// IfcCmdName.sGetData, then each "parameter" named manageableData, whose text is itself XML
    /// carrying "document" elements named software-type, software-version or device-type. Values
    /// from separate replies accumulate in the fields.
    /// </summary>
    public void ResponsePhone(string sXmlMsg)
    {
        bool		                bSchemaOk = true;
        string                      sData;
        XmlDocument                 xmlDoc;
        int                         iCount;
        XmlNodeList                 xmlNodeListMethod;
        XmlNodeList                 xmlNodeListDocument = null;
        int                         i;   
        System.Xml.Schema.XmlSchemaSet        oSchema;
        Exception                   ex = null;

        oSchema = new System.Xml.Schema.XmlSchemaSet();
        xmlDoc = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities.
        xmlDoc.XmlResolver = null;
        XmlReader xrSchema = XmlReader.Create(new StringReader(new NewDataSet().GetXmlSchema()));
        try
        {
            // The schema text comes from the NewDataSet type and is registered under the
            // urn:opera_message namespace for both validation passes.
            oSchema.Add("urn:opera_message", xrSchema);

            xmlDoc.LoadXml(sXmlMsg);
            xmlDoc.Schemas = oSchema;
            // Validation problems go only to ValidationCallBack, which logs them, so an invalid
            // message is still processed.
            xmlDoc.Validate(new ValidationEventHandler(ValidationCallBack));

            LoggingHandler.Log("FeatureHandler Phone Response Received  /PhoneFeatureHandler::ResponsePhone()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);

            xmlNodeListMethod = xmlDoc.GetElementsByTagName("opera_method");
            // A message with zero or several opera_method elements is ignored without logging.
            if (xmlNodeListMethod.Count == 1)
            {
                sData = xmlNodeListMethod[0].Attributes.GetNamedItem("method").InnerText.Trim(); //sGetData
                // bSchemaOk is just the constant true, so "x == bSchemaOk" means x is true and "!=
                // bSchemaOk" means x is false.
                if (sData.Equals(IfcCmdName.sGetData) == bSchemaOk)
                {
                    xmlNodeListMethod = xmlDoc.GetElementsByTagName("parameter");
                    for (i = 0; i < xmlNodeListMethod.Count; i++)
                    {
                        sData = xmlNodeListMethod[i].Attributes.GetNamedItem("name").InnerText.Trim(); //sDataFormEvent
                        if (sData.Equals("manageableData") == bSchemaOk)
                        {
                            sData = xmlNodeListMethod[i].InnerText.Trim();
                            // The parameter's text, sent as CDATA, is loaded as a new document
                            // into the same XmlDocument and validated against the same schema.
                            xmlDoc.LoadXml(sData);
                            xmlDoc.Schemas = oSchema;
                            xmlDoc.Validate(new ValidationEventHandler(ValidationCallBack));
                            xmlNodeListDocument = xmlDoc.GetElementsByTagName("document");
                            for (iCount = 0; iCount < xmlNodeListDocument.Count; iCount ++)
                            {
                                sData = xmlNodeListDocument[iCount].Attributes.GetNamedItem("name").InnerText.Trim();
                                if (sData.Equals("software-type") == bSchemaOk)
                                {
                                    sSoftwareType = xmlNodeListDocument[iCount].InnerText;
                                }
                                else if (sData.Equals("software-version") == bSchemaOk)
                                {
                                    sSoftwareVersion = xmlNodeListDocument[iCount].InnerText;
                                }
                                else if (sData.Equals("device-type") == bSchemaOk)
                                {
                                    sDeviceType = xmlNodeListDocument[iCount].InnerText;
                                }
                                else if (sData.Equals("rootId") != bSchemaOk)
                                {
                                    // A document named rootId is the request address the phone
                                    // echoes back and is skipped; any other unexpected name is
                                    // only logged.
                                    LoggingHandler.Log("FeatureHandler Phone Response Error  /PhoneFeatureHandler::ResponsePhone()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);
                                }
                            }

                            // Flags are computed only once all three values are present; a later
                            // reply that arrives while all three are still set recomputes them and
                            // raises init-done again.
                            if (((sSoftwareType.Length > 0)
                                && (sSoftwareVersion.Length > 0)
                                && (sDeviceType.Length > 0)))
                            {
                                // Stopping the timer first means that no further retries are sent,
                                // even if HandlePhoneVersionData then throws, for example on a
                                // version part that is not a number.
                                StopTimeOutTimer();
                                HandlePhoneVersionData();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exResponsePhoneException)
        {
            // Any exception, including a missing name or method attribute or malformed XML, is
            // logged, and the values already stored are kept.
            ex = exResponsePhoneException;
            LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.INFO);
        }
    }

    /// <summary>
    /// Returns the most recent request built by one of the send methods, or an empty string before
    /// the first send.
    /// </summary>
    public string GetXmlPhone()
    {
        return sXmlMsgOutPhone;
    }

    #endregion

    //****************************************************************************
    //
    // Private Methods(s)
    // 
    //****************************************************************************
    #region Private Methods

    private static bool[] arrsFeatureAvailable;
    /// <summary>
    /// Holds the last outbound request XML; it is overwritten on every send.
    /// </summary>
    private String sXmlMsgOutPhone;

    private void InitClass()
    {
        sSoftwareType	= "";
        sSoftwareVersion	= "";
        sDeviceType	= "";

        // The static array is reallocated on every construction, so creating a new handler resets
        // the flags seen by all instances to false.
        arrsFeatureAvailable = new bool[Convert.ToInt32(PHONE_FEATURE._LAST)];

        // Init timer
        TimeOutTimer = new System.Timers.Timer();
        sXmlMsgOutPhone = "";
        // With AutoReset off, the timer fires once per Start; retries continue only because
        // TimeOutEvent sends again, and each send restarts it.
        TimeOutTimer.AutoReset = false;
        TimeOutTimer.Elapsed += new ElapsedEventHandler(TimeOutEvent);
    }

    /// <summary>
    /// Called only from the finalizer path of Dispose(false); it logs and stops the timer.
    /// </summary>
    private void ExitClass()
    {
        LoggingHandler.Log("PhoneFeatureHandler Stop TimeOut   /PhoneFeatureHandler::StopTimeOutTimer()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);
        TimeOutTimer.Stop();
    }

    /// <summary>
    /// Derives the flags from the three strings using substring checks and
    /// IsSWVersionHigherOrEqual. Types are tested in the order SIP, HFA, TDM, so a type string
    /// containing several of these takes the first match; any other type leaves every feature flag
    /// false.
    /// </summary>
    private void HandlePhoneVersionData()
    {
        bool                        bSchemaOk = true;
	    bool	                    bFixRelease = false;

	    if ((sSoftwareType.Length > 0)
            && (sSoftwareVersion.Length > 0)
            && (sDeviceType.Length > 0))
	    {   
		    // SIP: any version containing V0 or V1 stays false; otherwise the flag is set when the
		    // version is at least 2.0.0.0.
		    if (sSoftwareType.Contains("SIP") == bSchemaOk)
		    {
			    if (sSoftwareVersion.Contains("V0") != bSchemaOk)
			    {
				    if (sSoftwareVersion.Contains("V1") == bSchemaOk)
				    {
					    if ((sSoftwareVersion.Contains("R0") != bSchemaOk)
						    && (sSoftwareVersion.Contains("R1") != bSchemaOk)
						    && (sSoftwareVersion.Contains("R2") != bSchemaOk)
						    && (sSoftwareVersion.Contains("R3") != bSchemaOk)
						    && (sSoftwareVersion.Contains("R4") != bSchemaOk))
					    {
						    bFixRelease = false;
					    }
				    }
				    else if (IsSWVersionHigherOrEqual(sSoftwareVersion, 2, 0, 0, 0) == bSchemaOk)
				    {
					    bFixRelease = true;
				    }
			    }
		    }
            else if (sSoftwareType.Contains("HFA") == bSchemaOk)
		    {
			    if (sSoftwareVersion.Contains("V0") != bSchemaOk)
			    {
				    if (sSoftwareVersion.Contains("V1") == bSchemaOk)
				    {
					    if ((sSoftwareVersion.Contains("R0") != bSchemaOk) 
						    && (sSoftwareVersion.Contains("R1") != bSchemaOk)
						    && (IsSWVersionHigherOrEqual(sSoftwareVersion, 1, 2, 0, 212) == bSchemaOk))
					    {
						    bFixRelease = true;
					    }
				    }
				    else if (IsSWVersionHigherOrEqual(sSoftwareVersion, 1, 2, 0, 212) == bSchemaOk)
				    {
					    bFixRelease = true;
				    }
			    }
		    }
		    else if (sSoftwareType.Contains("TDM") == bSchemaOk)
		    {
			    if (sSoftwareVersion.Contains("V0") != bSchemaOk)
			    {
				    if (sSoftwareVersion.Contains("V1") == bSchemaOk)
				    {
					    // TDM with V1 also excludes R2, and the threshold is 1.3.7.0.
					    if ((sSoftwareVersion.Contains("R0") != bSchemaOk) 
						    && (sSoftwareVersion.Contains("R1") != bSchemaOk) 
						    && (sSoftwareVersion.Contains("R2") != bSchemaOk)
						    && (IsSWVersionHigherOrEqual(sSoftwareVersion, 1, 3, 7, 0) == bSchemaOk))
					    {
						    bFixRelease = true;
					    }
				    }
				    else if (IsSWVersionHigherOrEqual(sSoftwareVersion, 1, 3, 7, 0) == bSchemaOk)
				    {
					    bFixRelease = true;
				    }
			    }
		    }
		
		    SetPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.USER_DATA_MANAGEMENT_S1, bFixRelease);
		    // The second user-data stage is never enabled by this method.
		    SetPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.USER_DATA_MANAGEMENT_S2, false);
		
		    // The mobility flag is computed from scratch; in the SIP and TDM branches below every
		    // assignment is false, so only HFA can enable it.
		    bFixRelease = false;
		    if (sSoftwareType.Contains("SIP") == bSchemaOk)
		    {
			    if (sSoftwareVersion.Contains("V0") != bSchemaOk)
			    {
				    if (sSoftwareVersion.Contains("V1") == bSchemaOk)
				    {
					    if ((sSoftwareVersion.Contains("R0") != bSchemaOk) 
						    && (sSoftwareVersion.Contains("R1") != bSchemaOk) 
						    && (sSoftwareVersion.Contains("R2") != bSchemaOk))
					    {
						    bFixRelease = false;
					    }
				    }
			    }
		    }
		    else if (sSoftwareType.Contains("HFA") == bSchemaOk)
		    {
			    if (sSoftwareVersion.Contains("V0") != bSchemaOk)
			    {
				    if (sSoftwareVersion.Contains("V1") == bSchemaOk)
				    {
					    if ((sSoftwareVersion.Contains("R0") != bSchemaOk) 
						    && (sSoftwareVersion.Contains("R1") != bSchemaOk) 
						    && (sSoftwareVersion.Contains("R2") != bSchemaOk)
						    && (IsSWVersionHigherOrEqual(sSoftwareVersion, 1, 3, 3, 0) == bSchemaOk))
					    {
						    bFixRelease = true;
					    }
				    }
				    else if (IsSWVersionHigherOrEqual(sSoftwareVersion, 1, 3, 3, 0) == bSchemaOk)
				    {
					    bFixRelease = true;
				    }
			    }
		    }
		    else if (sSoftwareType.Contains("TDM") == bSchemaOk) 
		    {
			    if (sSoftwareVersion.Contains("V0") != bSchemaOk)
			    {
				    if (sSoftwareVersion.Contains("V1") == bSchemaOk)
				    {
					    if ((sSoftwareVersion.Contains("R0") != bSchemaOk) 
						    && (sSoftwareVersion.Contains("R1") != bSchemaOk) 
						    && (sSoftwareVersion.Contains("R2") != bSchemaOk))
					    {
						    bFixRelease = false;
					    }
				    }
			    }
		    }
		
		    SetPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.MOBILITY_FILE_HANDLING, bFixRelease);
		
		    if (bFixRelease)
		    {
			    bFixRelease = (IsSWVersionHigherOrEqual(sSoftwareVersion, 2, 0, 43, 163) == bSchemaOk);
		    }
		    SetPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE.HFA_SECURITY_ENHANCEMENTS, bFixRelease);
		    // Marks that the flags are now valid, so callers of IsPhoneFeatureAvailable can tell
		    // "computed false" from "not yet computed".
		    SetPhoneFeatureAvailable(PhoneFeatureHandler.PHONE_FEATURE._INIT_DONE, true);
		
            if (PhoneServiceEventHandler != null)
            {
                // The init-done event carries an empty payload; listeners read the results through
                // IsPhoneFeatureAvailable.
                PhoneServiceEventArg e = new PhoneServiceEventArg(EVENTSOURCE.FEATUREHANDLER, EVENTREASON.FEATUREH_INIT_DONE, "");
                PhoneServiceEventHandler(this, e);
            }
	    }
    }

    /// <summary>
    /// The sleeps run whether or not a request was sent, so every call blocks its thread for about
    /// one second; when all values are already present nothing is sent and the timer is not
    /// restarted.
    /// </summary>
    private void SendAllPhoneRequest()
    {
        if (sSoftwareType.Length <= 0) 
	    {
	        SendPhoneSoftwareTypeRequest();
	    }
        // Spaces the requests half a second apart, so the three messages reach the phone as
        // separate events.
        System.Threading.Thread.Sleep(500);
	    if (sSoftwareVersion.Length <= 0) 
	    {
	        SendPhoneSoftwareVersionRequest();
	    }
        System.Threading.Thread.Sleep(500);
        if (sDeviceType.Length <= 0) 
	    {
	        SendPhoneDeviceTypeRequest();
	    }
    }

    /// <summary>
    /// All three send methods differ only in the requested tag and log text: each builds the
    /// request, logs it, restarts the timer, stores the XML, and raises it as a
    /// FEATUREH_PHONE_EVENT.
    /// </summary>
    private void SendPhoneSoftwareTypeRequest()
    {
        string	sXmlData;

        sXmlData = GetXmlParaManageableData("software-type");
	    sXmlData = GetXmlOperaMethod(sXmlData , IfcCmdName.sGetData, "request");

	    LoggingHandler.Log("FeatureHandler Phone Request software-type  /PhoneFeatureHandler::SendPhoneSoftwareTypeRequest()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);
	
        // Restarting here means the 6-second timeout counts from the last request sent, not from
        // the first.
        StartTimeOutTimer(6);

        // The XML is stored and the timer runs even when no listener is attached, so retries
        // continue without a subscriber.
        sXmlMsgOutPhone = sXmlData;
	
        if (PhoneServiceEventHandler != null)
        {
            PhoneServiceEventArg e = new PhoneServiceEventArg(EVENTSOURCE.FEATUREHANDLER, 
                                                            EVENTREASON.FEATUREH_PHONE_EVENT,
                                                            sXmlData);
            PhoneServiceEventHandler(this, e);
        }
    }

    private void SendPhoneSoftwareVersionRequest()
    {
        string	sXmlData;

        sXmlData = GetXmlParaManageableData("software-version");
	    sXmlData = GetXmlOperaMethod(sXmlData , IfcCmdName.sGetData, "request");

	    LoggingHandler.Log("FeatureHandler Phone Request software-version  /PhoneFeatureHandler::SendPhoneSoftwareVersionRequest()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);
	
        StartTimeOutTimer(6);

        sXmlMsgOutPhone = sXmlData;
	
        if (PhoneServiceEventHandler != null)
        {
            PhoneServiceEventArg e = new PhoneServiceEventArg(EVENTSOURCE.FEATUREHANDLER, 
                                                            EVENTREASON.FEATUREH_PHONE_EVENT,
                                                            sXmlData);
            PhoneServiceEventHandler(this, e);
        }
    }

    private void SendPhoneDeviceTypeRequest()
    {
        string	sXmlData;

        sXmlData = GetXmlParaManageableData("device-type");
	    sXmlData = GetXmlOperaMethod(sXmlData , IfcCmdName.sGetData, "request");

	    LoggingHandler.Log("FeatureHandler Phone Request device-type  /PhoneFeatureHandler::SendPhoneDeviceTypeRequest()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);
	
        StartTimeOutTimer(6);

        sXmlMsgOutPhone = sXmlData;
	
        if (PhoneServiceEventHandler != null)
        {
            PhoneServiceEventArg e = new PhoneServiceEventArg(EVENTSOURCE.FEATUREHANDLER, 
                                                            EVENTREASON.FEATUREH_PHONE_EVENT,
                                                            sXmlData);
            PhoneServiceEventHandler(this, e);
        }
    }

    /// <summary>
    /// Wraps a fragment as &lt;opera_method method=".." type=".."&gt; ... &lt;/opera_method&gt; on
    /// one line with no XML declaration; an empty fragment gives an element with attributes only.
    /// </summary>
    private string GetXmlOperaMethod(string sXmlData, string sMethod, string sMethodType)
    {
        XmlWriter   xwXmlMessage;
        XmlWriterSettings xwsXmlSettings = new XmlWriterSettings();
        XmlReaderSettings xrsXmlReaderSettings;
        StringWriter swStringWriter = new StringWriter();

        xrsXmlReaderSettings = new XmlReaderSettings();

        xwsXmlSettings.Indent = false;
        xwsXmlSettings.NewLineChars = "";
        xwsXmlSettings.NewLineOnAttributes = false;
        xwsXmlSettings.OmitXmlDeclaration = true;
        // Fragment conformance allows output with no single root document and without the
        // declaration.
        xwsXmlSettings.ConformanceLevel = ConformanceLevel.Fragment;
        xwXmlMessage = XmlWriter.Create(swStringWriter.GetStringBuilder(), xwsXmlSettings);

        
        // The reader accepts several top-level nodes and does not check characters, so the
        // fragment is copied as given.
        xrsXmlReaderSettings.CheckCharacters = false;
        xrsXmlReaderSettings.ConformanceLevel = ConformanceLevel.Fragment;
        XmlReader xrXmlReader = XmlReader.Create(new StringReader(sXmlData), xrsXmlReaderSettings);

        xwXmlMessage.WriteStartElement("opera_method");
        xwXmlMessage.WriteAttributeString("method", sMethod);
        xwXmlMessage.WriteAttributeString("type", sMethodType);
	    if (sXmlData.Length > 0)
	    {
            // A reader still in its initial state is copied by WriteNode through to its end, so
            // every node of the fragment lands inside opera_method.
            xwXmlMessage.WriteNode(xrXmlReader, false);
	    }
        xwXmlMessage.WriteEndElement();

        xwXmlMessage.Flush();

        return swStringWriter.ToString();
    }

    private string GetXmlParaManageableData(string sTag)
    {
        XmlWriter   xwXmlMessage;
        XmlWriterSettings xwsXmlSettings = new XmlWriterSettings();
        StringWriter swStringWriter = new StringWriter();

        string sXmlManageableData = GetXmlManageableDataAddress(sTag);

        xwsXmlSettings.Indent = false;
        xwsXmlSettings.NewLineChars = "";
        xwsXmlSettings.NewLineOnAttributes = false;
        xwsXmlSettings.OmitXmlDeclaration = true;
        xwsXmlSettings.ConformanceLevel = ConformanceLevel.Fragment;
        xwXmlMessage = XmlWriter.Create(swStringWriter.GetStringBuilder(), xwsXmlSettings);

        xwXmlMessage.WriteStartElement("parameter");
        xwXmlMessage.WriteAttributeString("type", "string");
        xwXmlMessage.WriteAttributeString("name", "manageableData");
        xwXmlMessage.WriteAttributeString("direction", "INOUT");
        // The address XML is embedded as CDATA, so it travels as text; ResponsePhone reverses this
        // by loading the parameter text as a document.
        xwXmlMessage.WriteCData(sXmlManageableData);
        xwXmlMessage.WriteEndElement();

        xwXmlMessage.Flush();

        return swStringWriter.ToString();
    }

    private string GetXmlManageableDataAddress(string sTag)
    {
        XmlWriter   xwXmlMessage;
        XmlWriterSettings xwsXmlSettings = new XmlWriterSettings();
        StringWriter swStringWriter = new StringWriter();

        xwsXmlSettings.Indent = false;
        xwsXmlSettings.NewLineChars = "";
        xwsXmlSettings.NewLineOnAttributes = false;
        xwsXmlSettings.OmitXmlDeclaration = true;
        xwsXmlSettings.ConformanceLevel = ConformanceLevel.Fragment;
        xwXmlMessage = XmlWriter.Create(swStringWriter.GetStringBuilder(), xwsXmlSettings);

        xwXmlMessage.WriteStartElement("ocms");
        xwXmlMessage.WriteStartElement("document");
        xwXmlMessage.WriteAttributeString("name", "rootId");
        xwXmlMessage.WriteStartElement("itemValue");
        xwXmlMessage.WriteString(sTag);
        xwXmlMessage.WriteEndElement();
        xwXmlMessage.WriteEndElement();
        xwXmlMessage.WriteEndElement();

        xwXmlMessage.Flush();

        return swStringWriter.ToString();
    }

    private bool IsSWVersionHigherOrEqual(string sSWCurrentVersion, int iVersion, int iRelease, int iFixRelease, int iHotFixRelease)
    {
        bool    bHigherOrEqual = false;
        int     iCurrentVersion = 0;
        int     iCurrentRelease = 0;
        int     iCurrentFixRelease = 0;
        int     iCurrentHotFixRelease = 0;
        string[] arrN;

        // Anything from the first run of three spaces onward is dropped before parsing.
        int badr = sSWCurrentVersion.IndexOf("   "); // 3 Spaces
        if (badr >= 0)
        {
            sSWCurrentVersion = sSWCurrentVersion.Remove(badr);
        }
        sSWCurrentVersion = sSWCurrentVersion.Replace("V", "");
        sSWCurrentVersion = sSWCurrentVersion.Replace("R", ".");
        sSWCurrentVersion = sSWCurrentVersion.Replace(" ", "");
        char[] cDelimiter = new char[1];
        cDelimiter[0] = '.';
        arrN = sSWCurrentVersion.Split(cDelimiter);
        if (arrN.Length == 4)
        {
            // A part that is not a number makes Convert.ToInt32 throw; the exception propagates to
            // the caller.
            iCurrentVersion     = Convert.ToInt32(arrN[0]);
            iCurrentRelease     = Convert.ToInt32(arrN[1]);
            iCurrentFixRelease  = Convert.ToInt32(arrN[2]);
            iCurrentHotFixRelease  = Convert.ToInt32(arrN[3]);
        }
        
        if (iCurrentVersion > iVersion)
        {
            bHigherOrEqual = true;
        }
        else if (iCurrentVersion == iVersion)
        {
            if (iCurrentRelease > iRelease)
            {
                bHigherOrEqual = true;
            }
            else if (iCurrentRelease == iRelease)
            {
                if (iCurrentFixRelease > iFixRelease)
                {
                    bHigherOrEqual = true;
                }
                else if (iCurrentFixRelease == iFixRelease)
                {
                    if (iCurrentHotFixRelease >= iHotFixRelease)
                    {
                        bHigherOrEqual = true;
                    }
                }
            }
        }

        return bHigherOrEqual;
    }

    /// <summary>
    /// Stopping before setting Interval ensures the countdown restarts in full; for example, 6
    /// seconds becomes 6000 ms.
    /// </summary>
    private void StartTimeOutTimer(int iSec)
    {
        LoggingHandler.Log("PhoneFeatureHandler Start TimeOut (Sec:" + Convert.ToString(iSec) + ")   /PhoneFeatureHandler::StartTimeOutTimer()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);
        TimeOutTimer.Stop();
        TimeOutTimer.Interval = iSec * 1000; 
        TimeOutTimer.Start();
    }

    private void StopTimeOutTimer()
    {
        LoggingHandler.Log("PhoneFeatureHandler Stop TimeOut   /PhoneFeatureHandler::StopTimeOutTimer()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);
        TimeOutTimer.Stop ();
    }

    /// <summary>
    /// Runs on a timer thread once the 6 seconds pass without all three values, and resends only
    /// the missing requests.
    /// </summary>
    private void TimeOutEvent(object source, ElapsedEventArgs e)
    {
        SendAllPhoneRequest();
    }

    /// <summary>
    /// Only logs; it never throws, which is why validation errors do not stop ResponsePhone.
    /// </summary>
    protected static void ValidationCallBack(object sender, ValidationEventArgs e) 
    {
        LoggingHandler.Log("Feature Handler XML Problem (" + e.Message + ")  /PhoneFeatureHandler::ValidationCallBack()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);
    }

    #endregion

    //****************************************************************************
    //
    // Public Events
    // 
    //****************************************************************************
    #region Public Events

    /// <summary>
    /// This event informs that a specific service event was occured
    /// </summary>
    public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent
    {
        // Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe calls
        // do not lose handlers during Combine or Remove.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            PhoneServiceEventHandler = (PhoneServiceEventArg.SupremeEventFunction)System.Delegate.Combine(PhoneServiceEventHandler, value);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            PhoneServiceEventHandler = (PhoneServiceEventArg.SupremeEventFunction)System.Delegate.Remove(PhoneServiceEventHandler, value);
        }
    }

    #endregion

    /// <summary>
    /// Both paths only log and stop the timer; the explicit path does it directly, and the
    /// finalizer path does it through ExitClass.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            LoggingHandler.Log("PhoneFeatureHandler Stop TimeOut   /PhoneFeatureHandler::StopTimeOutTimer()/", LOGCATEGORY.INFO, 0, LOGSEVERITY.MINIMUM);
            TimeOutTimer.Stop();
        }
        else
        {
             ExitClass();
        }
    }

    /// <summary>
    /// Runs only when Dispose() was not called, because Dispose suppresses finalization.
    /// </summary>
    ~PhoneFeatureHandler()
    {
        Dispose(false);
    }

    /// <summary>
    /// A one-shot retry timer created in InitClass and driven by StartTimeOutTimer and
    /// StopTimeOutTimer.
    /// </summary>
    private System.Timers.Timer TimeOutTimer;
    /// <summary>
    /// The combined subscriber list behind PhoneServiceEvent; it is null when nobody is subscribed,
    /// so each raise checks it first.
    /// </summary>
    private PhoneServiceEventArg.SupremeEventFunction PhoneServiceEventHandler;

    /// <summary>
    /// Stops the timer and suppresses the finalizer so that the cleanup runs only once.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
