using System.IO;
using System.Reflection;

namespace ServiceLayer
{
    /// <summary>
    /// Gives the schema of the opera messages (opera_message.xsd, targetNamespace urn:opera_message),
    /// which is embedded in the service's assembly.
    /// </summary>
    public class NewDataSet
    {
        public string GetXmlSchema()
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ServiceLayer.opera_message.xsd"))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
