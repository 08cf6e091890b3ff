/*
 * Envelope pairing an ePrescription payload with its distribution metadata and creation time. It
 * also carries an optional sender number, message type, prescription id and duplicate flag.
 */
namespace Dorvafen.DrabeNo.DataContracts.Message
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://provider.example/integration/v1", Name = "DorvafenMessage")]
    public sealed class DorvafenMessage
    {
        /// <summary>
        /// Stamps the local time with its offset at construction; the data contract serializer does
        /// not run constructors, so a received message keeps the CreatedDateTimeOffset it was sent
        /// with.
        /// </summary>
        public DorvafenMessage()
        {
            CreatedDateTimeOffset = DateTimeOffset.Now;
        }

        [DataMember(IsRequired = true)]
        public EPrescription EPrescriptionPayload { get; set; }

        [DataMember(IsRequired = true)]
        public DistributionMetadata DistributionMetadata { get; set; }


        [DataMember(IsRequired = true)]
        public DateTimeOffset CreatedDateTimeOffset { get; set; }

        [DataMember(IsRequired = false)]
        public string SenderNo { get; set; }


        [DataMember(IsRequired = false)]
        public string DorvaFenMessageType { get; set; }

		[DataMember(IsRequired = false)]
		public string PrescriptionId { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsPrescriptionDuplicate { get; set; }
    }
}
