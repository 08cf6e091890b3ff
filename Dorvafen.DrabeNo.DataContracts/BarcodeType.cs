/*
 * Serializable barcode kinds, numbered in declaration order; Unrecognised sits at 2, between
 * MediSecure and its variants, so inserting or reordering members shifts every later integer
 * value.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts
{
    [DataContract]
    public enum BarcodeType
    {
        [EnumMember]
        Dorvafen,

        [EnumMember]
        MediSecure,

        [EnumMember]
        Unrecognised,

        [EnumMember]
        MediSecure_HCN,

        [EnumMember]
        MediSecure_MedTech,

        [EnumMember]
        MediSecure_BestPractice,

        [EnumMember]
        MediSecure_Genie,

        [EnumMember]
        MediSecure_ZedMed
    }
}
