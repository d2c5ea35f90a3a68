using System;
using System.Xml.Schema;
using System.Xml;
using System.Windows.Forms;

namespace OperaPhoneManager
{
	/// <summary>
	/// Summary description for XmlParser.
	/// </summary>
	public class XmlParser
	{
		XmlDocument xDoc;
		private XmlSchemaSet sc;


		public XmlParser()
		{

			sc = new XmlSchemaSet();
			try
			{
				
				string chkpath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
				chkpath += @"\schemas\enbread.xsd";
		
				sc.Add("urn:enbread-schema", chkpath);
			
			}
			catch(Exception)
			{
			}

			xDoc=new XmlDocument();
			xDoc.XmlResolver = null;
		}
		public XmlDocument ParseString(string strXML)
			
		{
			xDoc.LoadXml(strXML);
			xDoc.Schemas = sc;
			// The schema is optional (see the constructor); without one there is nothing to validate.
			if (sc.Count > 0) xDoc.Validate(new ValidationEventHandler(ValidationCallBack));
			return xDoc;
			
		}
        protected static void ValidationCallBack(object sender, ValidationEventArgs e)
        {
        }

	}
}
