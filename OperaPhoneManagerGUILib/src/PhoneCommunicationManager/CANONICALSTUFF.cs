using System;
using System.Xml;
using OperaPhoneManager;

using Logging;

namespace PhoneCommunicationManager
{
    /// <summary>
    /// This structure is meant to hold all of the necessary information 
    /// required to configure the OperaPhoneManager's RemoteMessageBroker
    /// </summary>
    internal partial class CANONICALSTUFF
    {
        #region Member Variables

        // Member with which all of the communication happens
        private ConnectionController cc;

        // The configurations......
        private string _countryCode;
        private string _nationalPrefix;
        private string _areaCode;
        private string _minLocalNumberLength;
        private string _localEnterpriseNode;
        private string _localCallPrefix;
        private string _internationalPrefix;
        private string _operatorCode;
        private string _emergencyNumber;
        private string _extensionInitialDigits;
        private string _dialInternalForm;
        private string _dialExternalForm;
        private string _dialNeedsAccessCode;
        private string _dialNeedsIntGWcode;
        
        // Schema for the XML messages sent to the phone...
        private static string setschema =
@"<opera_method method=""setData"" type=""request"">" +
    @"<parameter type=""string"" name=""manageableData"" direction=""INOUT""><![CDATA[" + 
        @"<ocms>" + 
            @"<schema name=""canonicalDialSettings"">" +
                @"<item name=""countryCode"" type=""string""></item>" +
                @"<item name=""nationalPrefix"" type=""string""></item>" +
                @"<item name=""areaCode"" type=""string""></item>" +
                @"<item name=""minLocalNumberLength"" type=""int""></item>" +
                @"<item name=""localEnterpriseNode"" type=""string""></item>" +
                @"<item name=""localCallPrefix"" type=""string""></item>" +
                @"<item name=""internationalPrefix"" type=""string""></item>" +
                @"<item name=""operatorCode"" type=""string""></item>" +
                @"<item name=""emergencyNumber"" type=""string""></item>" +
                @"<item name=""extensionInitialDigits"" type=""string""></item>" +
                @"<item name=""dialInternalForm"" type=""int""></item>" +
                @"<item name=""dialExternalForm"" type=""int""></item>" +
                @"<item name=""dialNeedsAccessCode"" type=""int""></item>" +
                @"<item name=""dialNeedsIntGWcode"" type=""int""></item>" +
                @"<branch name=""lookUp"" occurrences=""50""></branch>" +
                @"<item name=""localCode"" type=""string"" parent=""/lookUp""></item>" +
                @"<item name=""internationalCode"" type=""string"" parent=""/lookUp""></item>" +
            @"</schema>" +
            @"<document name=""rootId"">" +
                @"<itemValue>canonicalDialSettings</itemValue>" +
            @"</document>" +
            @"<document schema=""canonicalDialSettings"" name=""canonicalDialSettings"">" +
                @"{0}" +
            @"</document>" +
        @"</ocms>]]></parameter>" +
@"</opera_method>";
        private static string getschema = 
@"<opera_method method=""getData"" type=""request"">" +
    @"<parameter type=""string"" name=""manageableData"" direction=""INOUT""><![CDATA[" +
        @"<ocms>" +
            @"<document name=""rootId"">" +
                @"<itemValue>canonicalDialSettings</itemValue>" +
            @"</document>" +
        @"</ocms>]]></parameter>" +
@"</opera_method>";
        
        // Names of the member variables for enumeration...
        private static string s_countryCode                 = "countryCode";
        private static string s_nationalPrefix              = "nationalPrefix";
        private static string s_areaCode                    = "areaCode";
        private static string s_minLocalNumberLength        = "minLocalNumberLength";
        private static string s_localEnterpriseNode         = "localEnterpriseNode";
        private static string s_localCallPrefix             = "localCallPrefix";
        private static string s_internationalPrefix         = "internationalPrefix";
        private static string s_operatorCode                = "operatorCode";
        private static string s_emergencyNumber             = "emergencyNumber";
        private static string s_extensionInitialDigits      = "extensionInitialDigits";
        private static string s_dialInternalForm            = "dialInternalForm";
        private static string s_dialExternalForm            = "dialExternalForm";
        private static string s_dialNeedsAccessCode         = "dialNeedsAccessCode";
        private static string s_dialNeedsIntGWcode          = "dialNeedsIntGWcode";
        private static string[] sd = {  s_countryCode, 
                                        s_nationalPrefix, 
                                        s_areaCode, 
                                        s_minLocalNumberLength, 
                                        s_localEnterpriseNode, 
                                        s_localCallPrefix, 
                                        s_internationalPrefix, 
                                        s_operatorCode, 
                                        s_emergencyNumber, 
                                        s_extensionInitialDigits, 
                                        s_dialInternalForm, 
                                        s_dialExternalForm, 
                                        s_dialNeedsAccessCode, 
                                        s_dialNeedsIntGWcode};
        
        // Format strings use for outputting the XML messages to send
        // to the Opera PhoneServer
        private static string fmt_countryCode                 = @"<countryCode>{0}</countryCode>";
        private static string fmt_nationalPrefix              = @"<nationalPrefix>{0}</nationalPrefix>";
        private static string fmt_areaCode                    = @"<areaCode>{0}</areaCode>";
        private static string fmt_minLocalNumberLength        = @"<minLocalNumberLength>{0}</minLocalNumberLength>";
        private static string fmt_localEnterpriseNode         = @"<localEnterpriseNode>{0}</localEnterpriseNode>";
        private static string fmt_localCallPrefix             = @"<localCallPrefix>{0}</localCallPrefix>";
        private static string fmt_internationalPrefix         = @"<internationalPrefix>{0}</internationalPrefix>";
        private static string fmt_operatorCode                = @"<operatorCode>{0}</operatorCode>";
        private static string fmt_emergencyNumber             = @"<emergencyNumber>{0}</emergencyNumber>";
        private static string fmt_extensionInitialDigits      = @"<extensionInitialDigits>{0}</extensionInitialDigits>";
        private static string fmt_dialInternalForm            = @"<dialInternalForm>{0}</dialInternalForm>";
        private static string fmt_dialExternalForm            = @"<dialExternalForm>{0}</dialExternalForm>";
        private static string fmt_dialNeedsAccessCode         = @"<dialNeedsAccessCode>{0}</dialNeedsAccessCode>";
        private static string fmt_dialNeedsIntGWcode          = @"<dialNeedsIntGWcode>{0}</dialNeedsIntGWcode>";
        private static string fmt_lookUp                        = @"lookUp";
        private static string fmt_localCode                     = @"localCode";
        private static string fmt_internationalCode             = @"internationalCode";
        private static string[] fd = {  fmt_countryCode, 
                                        fmt_nationalPrefix, 
                                        fmt_areaCode, 
                                        fmt_minLocalNumberLength, 
                                        fmt_localEnterpriseNode, 
                                        fmt_localCallPrefix, 
                                        fmt_internationalPrefix, 
                                        fmt_operatorCode, 
                                        fmt_emergencyNumber, 
                                        fmt_extensionInitialDigits, 
                                        fmt_dialInternalForm, 
                                        fmt_dialExternalForm, 
                                        fmt_dialNeedsAccessCode, 
                                        fmt_dialNeedsIntGWcode};

        // Dial
        private static string dialschema =
@"<opera_method method=""setData"" type=""request"">" +
    @"<parameter type=""string"" name=""manageableData"" direction=""INOUT""><![CDATA[" +
        @"<ocms>" + 
            @"<schema name=""canonicalDialSettings"">" +
                @"<branch name=""lookUp"" occurrences=""50""></branch>" +
                @"<item name=""localCode"" type=""string"" parent=""/lookUp""></item>" +
                @"<item name=""internationalCode"" type=""string"" parent=""/lookUp""></item>" +
            @"</schema>" +
            @"<document name=""rootId"">" +
                @"<itemValue>canonicalDialSettings</itemValue>" +
            @"</document>" +
            @"<document schema=""canonicalDialSettings"" name=""canonicalDialSettings"">" +
                @"{0}" +
            @"</document>" +
    @"</ocms>]]></parameter>" +
@"</opera_method>";
        private static string singledialschema =
                        @"<lookUp occurrence=""{0}"">" +
                            @"<localCode>{1}</localCode>" +
                            @"<internationalCode>{2}</internationalCode>" +
                        "</lookUp>";
        private string[] dials;
        private int cdc;
    
        #endregion    
    
        #region CONSTRUCTORS
        
        /// <summary>
        /// Clone the CANONICALSTUFF structure
        /// </summary>
        public CANONICALSTUFF(ref CANONICALSTUFF cs)
        {
            this.cc = cs.cc;
            foreach (String s in sd)
            {                    
                this[s] = cs[s];
            }
            
            this.dials = new string[10];
            for (int i = 0; i < 10; i += 2)
            {
                if (cs.dials == null)
                {
                    this.dials[i]       = "";
                    this.dials[i + 1]   = "";
                    continue;
                }
                this.dials[i]       = cs.dials[i];
                this.dials[i + 1]   = cs.dials[i + 1];
            }
        }
        
        /// <summary>
        /// Initialize the instance with the connection controller
        /// having the remote message broker...
        /// </summary>
        public CANONICALSTUFF(ConnectionController _cc)
        {
            this.cc = _cc;
            this.cdc = 0;
        }
        
        #endregion
    
        #region METHODS
        
        /// <summary>
        /// Updates the Opera Phone Server (through the connection controller
        /// in the object) with the configurations here...
        /// </summary>
        public int set()
        {
            
            if (this.cc == null) 
                return -1;
            
            // temp variables...
            int i;
            string[] tmpdials;
            String message = "";
            
            // creating the basic message with tags
            foreach (string canstuff in fd)
                message += String.Format(canstuff, this[canstuff]);
            message = String.Format(setschema, message);
            
            // loading into the xml object...
            XmlDocument xmlmessage = new XmlDocument();
            xmlmessage.LoadXml(message);
            
            // sending the message: the basic part of the canstuff structure...
            if (this.cc.MessageMultiplexerInstance.SendMessageToPhone(xmlmessage))
            {
                //receive the response (assuming - if the above operation succeeds, so will this one)
                if (this.cc.MessageMultiplexerInstance.GetPhoneSettingsResponse(null) != null)
                {
                    // at this point the canstuff part is once again processed...
                    message = "";
                    for (i = 0, tmpdials = dials ?? new string[0]; i < tmpdials.Length; i += 2)
                    {
                        message += String.Format(singledialschema, i / 2 + 1, tmpdials[i], tmpdials[i + 1]);
                    }
                    message = String.Format(dialschema, message);
                    
                    // load into the xml doc...
                    xmlmessage = new XmlDocument();
                    xmlmessage.LoadXml(message);
                    
                    // send the message and receive the response
                    if (!this.cc.MessageMultiplexerInstance.SendMessageToPhone(xmlmessage) ||
                        this.cc.MessageMultiplexerInstance.GetPhoneSettingsResponse(null) != null)
                    {
                        // this has to leave it in sync!
                        return this.get(); 
                    }
                }
            }
            LoggingHandler.Log("ConnectionController no response at " + message, LOGCATEGORY.PROGRAM, 0, LOGSEVERITY.ERROR);

            return 1;
        }
    
        #endregion

        #region PROPERTIES
        
        public string countryCode
        {
            get { return this._countryCode == null ? @"""""" : this._countryCode; }
            set { this._countryCode = value; }
        }
        
        public string nationalPrefix
        {
            get { return this._nationalPrefix == null ? @"""""" : this._nationalPrefix; }
            set { this._nationalPrefix = value; }
        }
        
        public string areaCode
        {
            get { return this._areaCode == null ? @"""""" : this._areaCode; }
            set { this._areaCode = value; }
        }
        public string minLocalNumberLength
        {
            get { return this._minLocalNumberLength == null ? "" : this._minLocalNumberLength; }
            set { this._minLocalNumberLength = value; }
        }
        
        public string localEnterpriseNode
        {
            get { return this._localEnterpriseNode == null ? @"""""" : this._localEnterpriseNode; }
            set { this._localEnterpriseNode = value; }
        }
        
        public string localCallPrefix
        {
            get { return this._localCallPrefix == null ? @"""""" : this._localCallPrefix; }
            set { this._localCallPrefix = value; }
        }
        
        public string internationalPrefix
        {
            get { return this._internationalPrefix == null ? @"""""" : this._internationalPrefix; }
            set { this._internationalPrefix = value; }
        }
        
        public string operatorCode
        {
            get { return this._operatorCode == null ? @"""""" : this._operatorCode; }
            set { this._operatorCode = value; }
        }
        
        public string emergencyNumber
        {
            get { return this._emergencyNumber == null ? @"""""" : this._emergencyNumber; }
            set { this._emergencyNumber = value; }
        }
        
        public string extensionInitialDigits
        {
            get { return this._extensionInitialDigits == null ? @"""""" : this._extensionInitialDigits; }
            set { this._extensionInitialDigits = value; }
        }
        
        public string dialInternalForm
        {
            get { return this._dialInternalForm == null ? @"""""" : this._dialInternalForm; }
            set { this._dialInternalForm = value; }
        }
        
        public string dialExternalForm
        {
            get { return this._dialExternalForm == null ? @"""""" : this._dialExternalForm; }
            set { this._dialExternalForm = value; }
        }
        
        public string dialNeedsAccessCode
        {
            get { return this._dialNeedsAccessCode == null ? @"""""" : this._dialNeedsAccessCode; }
            set { this._dialNeedsAccessCode = value; }
        }
        
        public string dialNeedsIntGWcode
        {
            get { return this._dialNeedsIntGWcode == null ? @"""""" : this._dialNeedsIntGWcode; }
            set { this._dialNeedsIntGWcode = value; }
        }
        
        public string	this[string tag]
        {   // I know its a stupid way to code it, but its a effecient way,
            // All the time in the bottom gets spent
            // before coming out and returning the value...
            // compare then return...
			get
			{
				if (tag.Equals(fmt_countryCode) || tag.Equals(s_countryCode))
					return this.countryCode;
				else if (tag.Equals(fmt_nationalPrefix) || tag.Equals(s_nationalPrefix))
					return this.nationalPrefix;
				else if (tag.Equals(fmt_areaCode) || tag.Equals(s_areaCode))
                    return this.areaCode;
				else if (tag.Equals(fmt_minLocalNumberLength) || tag.Equals(s_minLocalNumberLength))
                    return this.minLocalNumberLength;
				else if (tag.Equals(fmt_localEnterpriseNode) || tag.Equals(s_localEnterpriseNode))
                    return this.localEnterpriseNode;
				else if (tag.Equals(fmt_localCallPrefix) || tag.Equals(s_localCallPrefix))
                    return this.localCallPrefix;
				else if (tag.Equals(fmt_internationalPrefix) || tag.Equals(s_internationalPrefix))
                    return this.internationalPrefix;
				else if (tag.Equals(fmt_operatorCode) || tag.Equals(s_operatorCode))
                    return this.operatorCode;
				else if (tag.Equals(fmt_emergencyNumber) || tag.Equals(s_emergencyNumber))
                    return this.emergencyNumber;
				else if (tag.Equals(fmt_extensionInitialDigits) || tag.Equals(s_extensionInitialDigits))
                    return this.extensionInitialDigits;
				else if (tag.Equals(fmt_dialInternalForm) || tag.Equals(s_dialInternalForm))
                    return this.dialInternalForm;
				else if (tag.Equals(fmt_dialExternalForm) || tag.Equals(s_dialExternalForm))
                    return this.dialExternalForm;
				else if (tag.Equals(fmt_dialNeedsAccessCode) || tag.Equals(s_dialNeedsAccessCode))
                    return this.dialNeedsAccessCode;
				else if (tag.Equals(fmt_dialNeedsIntGWcode) || tag.Equals(s_dialNeedsIntGWcode))
                    return this.dialNeedsIntGWcode;
                
                return "";
			}
			
			// *** Compare then set ***
			set
			{
				if (tag.Equals(fmt_countryCode) || tag.Equals(s_countryCode))
                    this.countryCode = value;
				else if (tag.Equals(fmt_nationalPrefix) || tag.Equals(s_nationalPrefix))
                    this.nationalPrefix = value;
				else if (tag.Equals(fmt_areaCode) || tag.Equals(s_areaCode))
                    this.areaCode = value;
				else if (tag.Equals(fmt_minLocalNumberLength) || tag.Equals(s_minLocalNumberLength))
                    this.minLocalNumberLength = value;
				else if (tag.Equals(fmt_localEnterpriseNode) || tag.Equals(s_localEnterpriseNode))
                    this.localEnterpriseNode = value;
				else if (tag.Equals(fmt_localCallPrefix) || tag.Equals(s_localCallPrefix))
                    this.localCallPrefix = value;
				else if (tag.Equals(fmt_internationalPrefix) || tag.Equals(s_internationalPrefix))
                    this.internationalPrefix = value;
				else if (tag.Equals(fmt_operatorCode) || tag.Equals(s_operatorCode))
                    this.operatorCode = value;
				else if (tag.Equals(fmt_emergencyNumber) || tag.Equals(s_emergencyNumber))
                    this.emergencyNumber = value;
				else if (tag.Equals(fmt_extensionInitialDigits) || tag.Equals(s_extensionInitialDigits))
                    this.extensionInitialDigits = value;
				else if (tag.Equals(fmt_dialInternalForm) || tag.Equals(s_dialInternalForm))
                    this.dialInternalForm = value;
				else if (tag.Equals(fmt_dialExternalForm) || tag.Equals(s_dialExternalForm))
                    this.dialExternalForm = value;
				else if (tag.Equals(fmt_dialNeedsAccessCode) || tag.Equals(s_dialNeedsAccessCode))
                    this.dialNeedsAccessCode = value;
				else if (tag.Equals(fmt_dialNeedsIntGWcode) || tag.Equals(s_dialNeedsIntGWcode))
                    this.dialNeedsIntGWcode = value;
			}
        }
		
        public string this[int index]
        {
            get
            {
                if (this.dials == null)
                    return null;
                if (index < 0 || index >= this.dials.Length / 2)
                    return null;

                int i = index * 2;
                return this.dials[i] + "|" + this.dials[i + 1];
            }
        }
        
        public int addCanonicalDial(string local, string international)
        {
            if (this.dials == null)
            {
                this.dials = new string[10];
                cdc = 0;
            }
            this.dials[cdc] = local;
            ++cdc;
            this.dials[cdc] = international;
            return ++cdc;
        }
        
        public void clearCanonicalDial()
        {
            this.dials = null;
            this.cdc = 0;
        }
        
        #endregion
        
        // Compare the items in the structure to the incoming structure
        // and get the difference...
        public int Equals(ref CANONICALSTUFF comp)
        {
            string prop;
            
            foreach (String s in sd)                
            {
                prop = s;
                if (this[prop].Equals(comp[prop]) ||
                    (this[prop].Equals(String.Empty) || this[prop].Equals(@"""""")) &&
                    (comp[prop].Equals(String.Empty) || comp[prop].Equals(@"""""")))
                    continue;

                return 0;
            }
           
            for (int i = 0; i < 5; ++i) 
            {    
                if (this[i] != null)
                    if (!this[i].Equals(comp[i])) 
                        return 0; 
                    else continue;
                else    
                    return 1; 
            }
        
            return 1;
        }
    }
}
