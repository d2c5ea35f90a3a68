/*
 * Applies XSLT stylesheets to XML, either file to file or string to string, and writes the output
 * as an XML fragment, so it need not have a single root element. The string form also turns
 * OPERACDATA elements into CDATA sections. After a first failure it strips invalid XML characters
 * from the input and tries once more, using the shared static error count to stop after that one
 * retry.
 */
using System;
using System.Text;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml;
using System.IO;
using System.Xml.Serialization;

namespace PhoneCommunicationManager
{
    public class XmlConverter
    {
        /// <summary>
        /// The count is shared by all calls; a value of 1 allows exactly one retry after the input
        /// has been passed to Module1.RemoveInvalidXmlChars.
        /// </summary>
        private static int conversionErrorCount = 0;

        #region XML TO CSV FILE
        public static void MakeFileConversion(string xmlDocFileName, string xslDocFileName, string outFileName)
        {
            XslCompiledTransform trans;

            XmlWriterSettings settings = new XmlWriterSettings();
            // Fragment conformance lets the output hold text or several elements at the top level.
            settings.ConformanceLevel = ConformanceLevel.Fragment;

            XmlWriter writer = XmlWriter.Create(outFileName, settings);
            trans = new XslCompiledTransform();
            trans.Load(xslDocFileName);
            // Exceptions from loading or transforming are not caught here and reach the caller.
            trans.Transform(xmlDocFileName, null, writer);                

            writer.Close();

            return; 
        }
        #endregion

        #region string CONVERSION
        public static string MakeStringConversion(string Doc, string Xsl)
        {
            try
            {
                StringBuilder output = new StringBuilder(203);
                XslCompiledTransform trans;
                XmlWriter writer;
                string returnValue;

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                writer = XmlWriter.Create(output, settings);


                trans = new XslCompiledTransform();
                trans.Load(XmlReader.Create(new StringReader(Xsl)));
                trans.Transform(XmlReader.Create(new StringReader(Doc)), null, writer);
                writer.Close();

                returnValue = string.Copy(output.ToString());
                // For example, <OPERACDATA>x</OPERACDATA> in the output becomes <![CDATA[x]]>.
                returnValue = returnValue.Replace("<OPERACDATA>","<![CDATA[");
                returnValue = returnValue.Replace("</OPERACDATA>","]]>");

                return returnValue;
            }
            catch (System.Exception ex)
            {
                conversionErrorCount = conversionErrorCount + 1;
                Logging.LoggingHandler.ExceptionLog(ex, Logging.EXCEPTIONPOLICY.NOTIFY_USER);
                // The whole input document is written to the log together with the running error
                // count.
                Logging.LoggingHandler.Log("Exception in XmlConverter::MakeStringConversion Doc = \""+ Doc +"\" #" + String.Format("{0}", conversionErrorCount), Logging.LOGCATEGORY.UI, 0, Logging.LOGSEVERITY.ERROR_);
                // On the first failure the count is 1, so Doc is cleaned and converted again. If
                // that retry also fails, the count reaches 2 and no further retry is made. The
                // inner call then resets the count and returns "", and this call returns that ""
                // after resetting the count again.
                if (conversionErrorCount == 1)
                {
                    Module1.RemoveInvalidXmlChars(ref Doc);
                    string generatedReturnValue = XmlConverter.MakeStringConversion(Doc, Xsl);
                    conversionErrorCount = 0;
                    return generatedReturnValue;
                }
            }

            conversionErrorCount = 0;
            return "";
        }
        #endregion

    }
}
