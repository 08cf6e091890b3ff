/*
 * Serializable distribution details for one ePrescription: header, prescription id and two consent
 * flags. Every member is required, so deserialization fails when any of them is absent.
 */
namespace Dorvafen.DrabeNo.DataContracts.Message
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://provider.example/integration/v1")]
    public sealed class DistributionMetadata
    {
        [DataMember(IsRequired = true)]
        public DistributionMessageHeader Header { get; set; }

        [DataMember(IsRequired = true)]
        public long EPrescriptionId { get; set; }

        [DataMember(IsRequired = true)]
        public bool MyHRConsented { get; set; }

        [DataMember(IsRequired = true)]
        public bool MedviewConsented { get; set; }
    }
}
