/*
 * Serializable service provider roles numbered 0 to 6 in declaration order; the two Medchart roles
 * come last, at 5 and 6, after Gateway, MDXAdministration and ThirdParty.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts
{
    [DataContract]
    public enum ServiceProviderType
    {
        [EnumMember]
        Dispenser,

        [EnumMember]
        Prescriber,

        [EnumMember]
        Gateway,

        [EnumMember]
        MDXAdministration,

        [EnumMember]
        ThirdParty,

        [EnumMember]
        MedchartDispenser,

        [EnumMember]
        MedchartPrescriber
    }
}
