/*
 * Serializable paging depth choice; Default is 0 and Full is 1.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts
{
    [DataContract]
    public enum PagingDepth
    {
        [EnumMember]
        Default,

        [EnumMember]
        Full
    }
}
