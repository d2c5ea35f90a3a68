/*
 * Validates an XmlDocument against a schema set loaded once, at construction, from the application
 * base directory, then returns the document's markup; validation problems go to a callback.
 */
using System.Xml.Schema;
using System.Xml;
using OperaPhoneManager;

namespace OperaPhoneManager 
{
	/// <summary>
	/// Summary description for XmlConstructor.
	/// </summary>
	public class XmlConstructor
	{
		string strXML;
		private XmlSchemaSet sc;


		public XmlConstructor()
		{
			sc = new XmlSchemaSet();
		
			sc.Add("urn:enbwrite-schema", System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"schemas\enbwrite.xsd"));

		}
		public string CreateXml(XmlDocument docXML)

		{
			docXML.Schemas = sc;

			// Because a handler is supplied, validation problems are reported to
			// ValidationCallBack instead of thrown, and its empty body lets the markup be returned
			// regardless.
			docXML.Validate(new ValidationEventHandler(ValidationCallBack));

			return docXML.OuterXml;
		
		}
        protected static void ValidationCallBack(object sender, ValidationEventArgs e) {
                    }
		
	  }
}
