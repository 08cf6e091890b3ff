/*
 * Converts objects to and from XML strings with DataContractSerializer, taking the contract type
 * from the generic argument T rather than from the object.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Dorvafen.StandardAdapter.Configuration.UI
{
    internal static class SerialisationHelper
    {
        /// <summary>
        /// The contract comes from T, not from the runtime type of response, so response must be a
        /// T or a type known to T's contract.
        /// </summary>
        internal static string Serialize<T>(object response)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            StringWriter sw = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(sw);

            serializer.WriteObject(xmlWriter, response);

            return sw.ToString();
        }

        public static T Deserialize<T>(string xmlMessage)
        {
            T request;
                
            using (StringReader reader = new StringReader(xmlMessage))
            {
                XmlTextReader xmlReader = new XmlTextReader(reader);
                // A null resolver keeps the reader from resolving external resources while
                // parsing.
                xmlReader.XmlResolver = null;
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                request = (T)serializer.ReadObject(xmlReader);

                reader.Close();
            }
            return request;
        }
    }
}
