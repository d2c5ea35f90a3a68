/*
 * Exchanges XML envelopes with a comms channel and raises PhoneServiceEvent to report what kind of
 * message arrived. ReadReceivedData pulls one message from the CommsChannelHandler into
 * sStoreReceived. It then reads the interface attribute of the first opera_message element and
 * raises a request, reply, error or unknown reason. Only error events carry the message text;
 * subscribers fetch the rest through GetMessage, which also empties the store so the next
 * ReadReceivedData can fetch again. AddHeaderToMessage wraps outgoing content in the opera_message
 * envelope with a size that counts itself, and RemoveMessageHeader unwraps incoming content and
 * its request id.
 */
using System;
using System.Text;
using System.Xml;
using ServiceLayer;
using System.Xml.Schema;
using System.IO;
using Logging;
using DordeRixConnectionService;



	public class MessageDispatcher
	{
		/// <summary>
		/// Source and sink of raw message strings, supplied by the caller or created by the
		/// parameterless constructor.
		/// </summary>
		private CommsChannelHandler commsChannelHandler;
		/// <summary>
		/// Holds one received message until GetMessage takes it. ReadReceivedData fetches only
		/// while this is empty, so an unread message blocks further reads.
		/// </summary>
		private string sStoreReceived;
    
		public event PhoneServiceEventArg.SupremeEventFunction PhoneServiceEvent;

		public MessageDispatcher(CommsChannelHandler commsChannelHandler)
		{
			sStoreReceived = string.Empty;
	  
			try
			{
				this.commsChannelHandler = commsChannelHandler ;	  
			}
			catch (Exception x_Exception)
			{
			}
		}

		public MessageDispatcher()
		{
			sStoreReceived = string.Empty;

			this.commsChannelHandler = new CommsChannelHandler();
				
		}


        /// <summary>
        /// A second call before the next ReadReceivedData returns an empty string. This reset is
        /// what lets ReadReceivedData fetch the next message.
        /// </summary>
        public string GetMessage()
		{
			string sCopyStoreReceived = sStoreReceived;
			sStoreReceived = string.Empty;
			return sCopyStoreReceived;
		}

		/// <summary>
		/// Send failures are logged as warnings and not rethrown, so callers get no sign that the
		/// message was not sent.
		/// </summary>
		public void PutMessage(string sMessage)
		{
			try
			{
				commsChannelHandler.PutMessage(sMessage);
			}
			catch (Exception x_exception)
			{
				LoggingHandler.Log("Sending a message through the comms channel failed: " + x_exception.Message, LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.WARNING);
			}
		}

		/// <summary>
		/// Does nothing while a previous message is still stored. Otherwise it fetches one message,
		/// parses it and raises at most one PhoneServiceEvent. An opera_message gets a reason
		/// chosen by its interface attribute and an opera_error_message root gets MSGDISP_ERROR.
		/// Text that fails to parse or has neither element raises nothing.
		/// </summary>
		public void ReadReceivedData()
		{
			string sProtocol;
			string sServiceInterface;

			System.Xml.Schema.XmlSchemaSet schema= new System.Xml.Schema.XmlSchemaSet(); 
			XmlDocument XMLDOC2 = new XmlDocument();
			// With no resolver, the parser does not fetch external resources such as DTDs while
			// loading.
			XMLDOC2.XmlResolver = null;
            XmlReader schemaReader = XmlReader.Create(new StringReader(new NewDataSet().GetXmlSchema()));


			if (sStoreReceived == string.Empty)
			{    
				
				// If the handler returns null, the store becomes null. Later calls then skip
				// fetching, because null is not string.Empty, until GetMessage resets the store.
				string sNewReceived = commsChannelHandler.GetMessage(); 
				sStoreReceived = sNewReceived;

				if (sStoreReceived != null && sStoreReceived != string.Empty)
				{
					schema.Add("urn:opera_message", schemaReader);
					
					try 
					{ 
						// A parse failure is swallowed and leaves XMLDOC2 empty, so neither
						// element lookup finds anything and no event is raised. The unparsed text
						// stays stored until GetMessage takes it.
						XMLDOC2.LoadXml(sStoreReceived);                        
						XMLDOC2.Schemas = schema;
					}
					catch (XmlException xe) { };

					// GetElementsByTagName searches at any depth, and only the first match is
					// used.
					XmlNodeList operamessagenode = XMLDOC2.GetElementsByTagName("opera_message");

					if (operamessagenode.Count > 0)
					{
						// If the interface attribute is missing, GetNamedItem returns null and the
						// resulting NullReferenceException leaves this method uncaught. In each
						// InterfaceName array, the branches below treat index 0 as the reply name
						// and index 1 as the request name.
						sServiceInterface = operamessagenode[0].Attributes.GetNamedItem("interface").InnerText.Trim();
						// compare with the know ifc 
						if (sServiceInterface.Equals(InterfaceName.sServiceReg[0]) == true)
						{
							LoggingHandler.Log("Received the registration reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_SERVICEREG, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sServiceReg[1]) == true)
						{
							LoggingHandler.Log("Received the registration request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_SERVICEREG, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sDirectorySrv[0]) == true)
						{
							LoggingHandler.Log("Received the IfcDir reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_IFCDIR, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sDirectorySrv[1]) == true)
						{
							LoggingHandler.Log("Received the IfcDir request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_IFCDIR, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sFileSrv[0]) == true)
						{
							LoggingHandler.Log("Received the IfcFile reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_IFCFILE, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sFileSrv[1]) == true)
						{
							LoggingHandler.Log("Received the IfcFile request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_IFCFILE, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sOMCSrv[0]) == true || sServiceInterface.Equals(InterfaceName.sOMCSrv2[0]) == true)
						{
							LoggingHandler.Log("Received the IfcOMC reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_IFCOMC, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sOMCSrv[1]) == true || sServiceInterface.Equals(InterfaceName.sOMCSrv2[1]) == true)
						{
							LoggingHandler.Log("Received the IfcOMC request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_IFCOMC, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sCommExtdSrv[0]) == true)
						{
							LoggingHandler.Log("Received the IfcCommExtd reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_IFCCOMMEXTD, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sCommExtdSrv[1]) == true)
						{
							LoggingHandler.Log("Received the IfcCommExtd request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_IFCCOMMEXTD, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sCommsSrv[0]) == true)
						{
							LoggingHandler.Log("Received the IfcComms reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_IFCCOMMS, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sCommsSrv[1]) == true)
						{
							LoggingHandler.Log("Received the IfcComms request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_IFCCOMMS, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sPhysicSrv[0]) == true)
						{
							LoggingHandler.Log("Received the IfcPhysic reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_IFCPHYSIC, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sPhysicSrv[1]) == true)
						{
							LoggingHandler.Log("Received the IfcPhysic request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_IFCPHYSIC, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sRemoteKeyBSrv[0]) == true)
						{
							LoggingHandler.Log("Received the IfcPhysic reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_IFCREMOTEKEYB, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sRemoteKeyBSrv[1]) == true)
						{
							LoggingHandler.Log("Received the IfcPhysic request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_IFCREMOTEKEYB, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sWebSrv[0]) == true)
						{
							LoggingHandler.Log("Received the IfcWeb reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_WEBSERVICE, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sWebSrv[1]) == true)
						{
							LoggingHandler.Log("Received the IfcWeb request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_WEBSERVICE, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sCSTASrv[0]) == true)
						{
							LoggingHandler.Log("Received the IfcCSTA reply from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RP_CSTASERVICE, ""));
						}
						else if (sServiceInterface.Equals(InterfaceName.sCSTASrv[1]) == true)
						{
							LoggingHandler.Log("Received the IfcCSTA request from the project messageDispatcher", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_RQ_CSTASERVICE, ""));
						}
						else
						{
							// Any other interface name still raises an event, with
							// MSGDISP_XX_UNKOWN, and the message stays stored until GetMessage
							// takes it.
							LoggingHandler.Log("Unkown Interface. Check this out", LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.WARNING);
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_XX_UNKOWN, ""));
						}
					}
					else
					{
						XmlNode ErrorMessage;
						// The XPath is evaluated from the document node, so it matches only a root
						// element named opera_error_message.
						ErrorMessage = XMLDOC2.SelectSingleNode("opera_error_message");
						if (ErrorMessage != null)
						{
							LoggingHandler.Log("Received a message (opera_error_message) with the content \r\n" + ErrorMessage.InnerText, LOGCATEGORY.SoftPhoneServices, 0, LOGSEVERITY.DEBUG);

							// Unlike the other reasons, this event carries the error text itself.
							PhoneServiceEvent?.Invoke(this, new PhoneServiceEventArg(EVENTSOURCE.MSGDISP, EVENTREASON.MSGDISP_ERROR, ErrorMessage.InnerText));
						}
					}
				}
			}
		}


		/**
		 * Adds a header to the message.
		 * @param  msg  Message.
		 * @return  The message wrapped in its header, or null on failure.
		 */
		public string AddHeaderToMessage(string msg, string dest_chan, int unique_req_id, string protocol, string serviceInterface)
		{

			// The output has no declaration and no indentation, so the byte count taken below
			// covers exactly the characters written. CheckCharacters false lets characters through
			// that XML does not allow.
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = false;
			settings.NewLineOnAttributes = false;
			settings.OmitXmlDeclaration = true;
			settings.CheckCharacters = false;
			settings.ConformanceLevel = ConformanceLevel.Fragment;

			StringWriter sw = new StringWriter();
			// The writer appends straight into the StringWriter's buffer, so sw.ToString sees the
			// envelope only after Flush.
			XmlWriter writer = XmlWriter.Create(sw.GetStringBuilder(), settings);

			XmlReader message;
			
			int message_size = 0;
			
			try
			{
				XmlReaderSettings readerSettings = new XmlReaderSettings();
				readerSettings.CheckCharacters = false;
				readerSettings.ConformanceLevel = ConformanceLevel.Fragment;
				
				// Fragment conformance lets msg hold several top-level nodes or bare text, and
				// WriteNode copies all of them into the data element.
				message = XmlReader.Create(new StringReader(msg), readerSettings);
				
			
				//write the opera_message element
				writer.WriteStartElement("opera_message");
				writer.WriteAttributeString("size","000000");	// needed there so that we get the new size in byte. 0 lenght are taken by the real size.
				writer.WriteAttributeString("dest_chan", dest_chan);
				writer.WriteAttributeString("unique_req_id", unique_req_id.ToString());
				writer.WriteAttributeString("protocol", protocol);
				writer.WriteAttributeString("interface", serviceInterface);

				writer.WriteStartElement("data");
				writer.WriteNode(message, false);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.Flush();

				// This is the UTF-8 byte length of the whole envelope, placeholder included. The
				// placeholder is later replaced by a value of the same width, so the count stays
				// correct as long as it fits in that width.
				message_size = Encoding.UTF8.GetBytes(sw.ToString()).Length;
				String leading_zeros = "";
				
				//Create a new XML document.
				XmlDocument tmpDoc = new XmlDocument();
				tmpDoc.XmlResolver = null;
				
				//Load the XML string using the LoadXml method.
				tmpDoc.LoadXml(sw.ToString());

				// Width of the placeholder, which is 6 for "000000".
				int newSizeFormat = tmpDoc.SelectSingleNode("opera_message").Attributes.GetNamedItem("size").Value.Length;
				
				// For example, a 1234-byte envelope gives a 4-digit count, so two zeros are
				// prepended and size becomes "001234", which leaves the envelope at 1234 bytes.
				if (message_size.ToString().Length <= newSizeFormat)
					for (int LeadingZeros = 0; LeadingZeros < (newSizeFormat - message_size.ToString().Length); LeadingZeros++)
					{
						leading_zeros += "0";
					}
				else
				{
					// A count wider than the placeholder lengthens the envelope by the extra
					// digits, so those digits are added to it. For example, 1234567 bytes is one
					// digit too wide and gives 1234568. If that addition gains another digit, one
					// more byte is counted: 9999999 becomes 10000000, eight digits against an
					// expected seven, so the result is 10000001, which equals 9999999 plus the two
					// extra characters.
					int adjustSizeNumber = message_size.ToString().Length - newSizeFormat;
					message_size += adjustSizeNumber;
					newSizeFormat += adjustSizeNumber;
					if (newSizeFormat < message_size.ToString().Length) message_size = message_size + 1;
				}
					
				String sTmpMessage;
				// leading_zeros stays empty in the wider case, so no padding is added there.
				sTmpMessage  = leading_zeros + message_size;
				
				//Access a single node using the
				//SelectSingleNode method and change its innertext.
				tmpDoc.SelectSingleNode("opera_message").Attributes.GetNamedItem("size").Value
					= sTmpMessage;
				
				//output the result
				return tmpDoc.InnerXml;
			}
			catch (Exception e) 
			{
			}
			// Any failure, including msg that is not well-formed XML, ends here with null.
			return null;
		}

		/**
		 * Removes the header from the message and returns its content.
		 * @param  strMessage  Message.
		 * @return  Message content.
		 */
		public string RemoveMessageHeader(string strMessage, ref int unique_req_id)
		{
			//Create a new XML document
			XmlDocument tmpDoc = new XmlDocument();
			tmpDoc.XmlResolver = null;
			
			//Load the XML string using the LoadXml method.
			tmpDoc.LoadXml(strMessage);

			// Only the id extraction is guarded. The LoadXml call above and the data lookup below
			// can throw to the caller.
			try 
			{
				//Access a single node using the SelectSingleNode method.
				XmlNode node = tmpDoc.FirstChild.Attributes.GetNamedItem("unique_req_id");
				
				// FirstChild must be the opera_message element. If it lacks the attribute, holds a
				// non-numeric value, or is an XML declaration with no attributes, the exception is
				// swallowed and unique_req_id keeps the value the caller passed in.
				unique_req_id = Convert.ToInt32(node.InnerText);

			}
			catch(Exception e) {};

			// Returns the markup inside data. For an envelope with unique_req_id 42 whose data
			// holds <x/>, the result is "<x/>" and unique_req_id becomes 42. If the data element
			// is missing, SelectSingleNode returns null and a NullReferenceException is thrown.
			return tmpDoc.SelectSingleNode("opera_message/data").InnerXml;
		}

		/// <summary>
		/// Reports whether the handler has incoming data, regardless of whether a message is
		/// already stored; ReadReceivedData does not fetch while one is.
		/// </summary>
		public Boolean IsAvailableMessage
		{
			get
			{
				return (commsChannelHandler.GetSizeOfIncomingMessageBuffer() > 0);
			}
		}

	}
