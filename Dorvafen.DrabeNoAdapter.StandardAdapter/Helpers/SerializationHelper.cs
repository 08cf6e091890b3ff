/*
 * Converts DorvafenAdapterMessage objects to and from XML strings with DataContractSerializer. The
 * store-and-forward provider writes these strings to message files and reads them back. Each
 * direction builds its serializer on first use and keeps it in a static field for later calls.
 */
namespace dorvaFen.Adapter.StandardAdapter.Helpers
{
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using Dorvafen.DrabeNo.DataContracts;

    /// <summary>
    /// This class provides serialization of big objects optimized memory and speed.
    /// </summary>
    internal static class SerializationHelper
    {
        private static DataContractSerializer _deSerializer;
        private static DataContractSerializer _serializer;

        internal static string SerializeMessage(DorvafenAdapterMessage message)
        {
            if (_serializer == null)
            {
                _serializer = new DataContractSerializer(typeof(DorvafenAdapterMessage));
            }
            using (var output = new StringWriter())
            {
                using (var writer = new XmlTextWriter(output))
                {
                    _serializer.WriteObject(writer, message);
                    return output.ToString();
                }
            }
        }

        internal static DorvafenAdapterMessage DeserializeMessage(string xmlMessage)
        {
            DorvafenAdapterMessage msg;
            using (var sr = new StringReader(xmlMessage))
            {
                if (_deSerializer == null)
                {
                    _deSerializer = new DataContractSerializer(typeof(DorvafenAdapterMessage));
                }
                using (var reader = new XmlTextReader(sr))
                {
                    // A DOCTYPE in the stored text makes reading throw, and with no resolver no
                    // external resource is fetched during parsing.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.XmlResolver = null;
                    // Text that is not a serialized DorvafenAdapterMessage makes ReadObject throw,
                    // which the forwarding loop treats as a retryable failure.
                    msg = (DorvafenAdapterMessage)_deSerializer.ReadObject(reader);
                    reader.Close();
                    sr.Close();
                }
            }
            return msg;
        }
    }
}
