// Stand-in for the dorvaFen Gateway (a remote server that can't be had here). It serves the
// gateway contract the adapter calls and does the gateway's work on what it receives: it
// decrypts and keeps each ePrescription by SCID, records adapter versions and checks
// certificate updates (ADM007).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Comms.InterfaceService;
using Dorvafen.DrabeNo.DataContracts;

namespace Dorvafen.Gateway.Stub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class GatewayService : IInterfaceService
    {
        public const string DuplicateScidCode = "GW0001";
        public const string InvalidCertificateCode = "GW0002";
        public const string UnsupportedMessageCode = "GW0003";

        private readonly X509Certificate2 _encryptionCertificate;
        private readonly string _messageStorePath;

        public GatewayService(X509Certificate2 encryptionCertificate, string messageStorePath)
        {
            _encryptionCertificate = encryptionCertificate;
            _messageStorePath = Path.GetFullPath(messageStorePath);
            Directory.CreateDirectory(_messageStorePath);
            AdapterVersions = new Dictionary<string, AdapterVersion>();
            EntityCertificates = new Dictionary<string, string>();
        }

        /// <summary>
        /// The last version each entity reported.
        /// </summary>
        public Dictionary<string, AdapterVersion> AdapterVersions { get; private set; }

        /// <summary>
        /// The certificate thumbprint each entity last registered with ADM007.
        /// </summary>
        public Dictionary<string, string> EntityCertificates { get; private set; }

        public string MessageStorePath
        {
            get { return _messageStorePath; }
        }

        public PingResult[] Ping()
        {
            return new[]
            {
                new PingResult("Gateway InterfaceService", true),
                new PingResult("Gateway MessageStore", IsMessageStoreWritable()),
                new PingResult("Gateway EncryptionCertificate", _encryptionCertificate != null && _encryptionCertificate.HasPrivateKey)
            };
        }

        public OperationResult AdapterVersionAudit(string entityId, AdapterVersion adapterVersionInformation)
        {
            AdapterVersions[entityId] = adapterVersionInformation;
            Console.WriteLine("Adapter version audit: {0} runs {1} {2}", entityId, adapterVersionInformation.AssemblyName, adapterVersionInformation.VersionNo);
            return new OperationResult(OperationResultType.Success);
        }

        public DorvafenAdapterMessage ReceiveDorvafenMessage(DorvafenAdapterMessage requestMessage)
        {
            var header = requestMessage.Header;
            string payload = header.MessageType == "ADM007"
                ? UpdateCertificate(requestMessage.Payload)
                : ReceivePrescription(requestMessage.Payload);

            return new DorvafenAdapterMessage(
                new DorvafenAdapterMessageHeader(header.MessageType, header.Receiver.OrganisationID, header.Sender.OrganisationID, Guid.NewGuid().ToString(), header.ConversationID),
                payload);
        }

        /// <summary>
        /// Decrypts the items with the encryption certificate and keeps the prescription under its
        /// SCID; the reply is the prescription as received, carrying the operation result.
        /// </summary>
        private string ReceivePrescription(string payload)
        {
            var received = new XmlDocument { XmlResolver = null };
            received.LoadXml(payload);
            XmlNode scidNode = received.SelectSingleNode("/*[local-name()='ePrescription']/*[local-name()='SCID']");
            if (scidNode == null)
            {
                return WithResult(received, new OperationResult(OperationResultType.Error, UnsupportedMessageCode, "The message is not an ePrescription with an SCID."));
            }

            string scid = scidNode.InnerText;
            string storedFile = Path.Combine(_messageStorePath, scid + ".xml");
            if (File.Exists(storedFile))
            {
                return WithResult(received, new OperationResult(OperationResultType.Error, DuplicateScidCode, "The SCID " + scid + " has already been received."));
            }

            var decrypted = new XmlDocument { XmlResolver = null };
            decrypted.LoadXml(payload);
            var certificates = new Dictionary<string, X509Certificate2>();
            foreach (XmlNode version in decrypted.SelectNodes("//*[local-name()='SessionKey']/*[local-name()='CertificateVersion']"))
            {
                certificates[version.InnerText] = _encryptionCertificate;
            }
            EncryptionHelper.DecryptMessage(decrypted, certificates);
            decrypted.Save(storedFile);
            Console.WriteLine("Received ePrescription {0}", scid);

            return WithResult(received, new OperationResult(OperationResultType.Success));
        }

        /// <summary>
        /// Records the entity's new certificate when its thumbprint is that of its raw data.
        /// </summary>
        private string UpdateCertificate(string payload)
        {
            var update = Deserialize<ServiceProviderUpdateCertificate>(payload);
            string thumbprint = null;
            try
            {
                thumbprint = new X509Certificate2(Convert.FromBase64String(update.CertificateRawData)).Thumbprint;
            }
            catch (Exception)
            {
            }

            if (thumbprint != null && string.Equals(thumbprint, update.CertificateThumbprint, StringComparison.OrdinalIgnoreCase))
            {
                EntityCertificates[update.EntityId] = thumbprint;
                update.OperationResult = new OperationResult(OperationResultType.Success);
                Console.WriteLine("Certificate of {0} is now {1}", update.EntityId, thumbprint);
            }
            else
            {
                update.OperationResult = new OperationResult(OperationResultType.Error, InvalidCertificateCode, "The certificate thumbprint does not match its raw data.");
            }
            return Serialize(update);
        }

        /// <summary>
        /// Puts the operation result into the ePrescription, replacing any it carries.
        /// </summary>
        private static string WithResult(XmlDocument ePrescription, OperationResult result)
        {
            XmlElement root = ePrescription.DocumentElement;
            var serializer = new DataContractSerializer(typeof(OperationResult), "OperationResult", root.NamespaceURI);
            var fragment = new XmlDocument();
            using (XmlWriter writer = fragment.CreateNavigator().AppendChild())
            {
                serializer.WriteObject(writer, result);
            }
            XmlNode resultNode = ePrescription.ImportNode(fragment.DocumentElement, true);

            XmlNode existing = root.SelectSingleNode("*[local-name()='OperationResult']");
            XmlNode medchart = root.SelectSingleNode("*[local-name()='MedchartMetadata']");
            if (existing != null)
            {
                root.ReplaceChild(resultNode, existing);
            }
            else if (medchart != null)
            {
                root.InsertBefore(resultNode, medchart);
            }
            else
            {
                root.AppendChild(resultNode);
            }
            return ePrescription.OuterXml;
        }

        private bool IsMessageStoreWritable()
        {
            try
            {
                string probe = Path.Combine(_messageStorePath, Guid.NewGuid() + ".probe");
                File.WriteAllText(probe, "ping");
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string Serialize<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var output = new StringWriter())
            {
                using (var writer = XmlWriter.Create(output, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    serializer.WriteObject(writer, value);
                }
                return output.ToString();
            }
        }

        private static T Deserialize<T>(string xml)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (T)serializer.ReadObject(reader);
            }
        }
    }
}
