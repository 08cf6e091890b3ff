/*
 * Serializable provider credential. DorvafenCredentialStore indexes it by entity number and
 * certificate thumbprint; it also holds name, system details and a disabled flag.
 */
namespace Dorvafen.DrabeNo.DataContracts.Security
{
    using System.Runtime.Serialization;

    [DataContract]
    public class DorvafenCredential
    {

        [DataMember]
        public int ServiceProviderID { get; set; }
        
        [DataMember]
        public string EntityNumber { get; set; }

        [DataMember]
        public string ServiceProviderName { get; set; }

        [DataMember]
        public string CertificateThumbprint { get; set; }

        [DataMember]
        public string SystemType { get; set; }

        [DataMember]
        public bool IsDisabled { get; set; }

        [DataMember]
        public int SystemID { get; set; }
    }
}
