/*
 * Serializable response message kinds numbered from 1, so General is 1, ManagementUpdate is 4, and
 * no member has 0.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts.AutoUpdate
{
    [DataContract]
    public enum ResponseMessageType
    {
        [EnumMember]
        General = 1,
        [EnumMember]
        AdapterPerfResponse,
        [EnumMember]
        AdapterUpdate,
        [EnumMember]
        ManagementUpdate
    }
}
