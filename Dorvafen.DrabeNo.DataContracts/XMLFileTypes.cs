/*
 * Serializable prescription XML file kinds numbered 0 to 6 in declaration order;
 * MDDispenseeRxPrescriptionConverted is 6, so it sits apart from MDDispenseeRxPrescription at 3.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts
{
    [DataContract]
    public enum XMLFileTypes
    {
        [EnumMember]
        RetrievedMDPrescription,

        [EnumMember]
        DispensedMDPrescription,

        [EnumMember]
        CancelledMDPrescription,

        [EnumMember]
        MDDispenseeRxPrescription,

        [EnumMember]
        RequestPrescription,

        [EnumMember]
        ResponsePrescription,

        [EnumMember]
        MDDispenseeRxPrescriptionConverted
    }
}
