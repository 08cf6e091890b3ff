/*
 * Serializable cache state under the same explicit contract namespace; Unavailable is the default
 * 0 value.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts
{
    [DataContract(Namespace="http://dorvafen.com.au/integration/v1")]
    public enum CacheStatus
    {
        [EnumMember]
        Unavailable, 

        [EnumMember]
        Current,

        [EnumMember]
        OutDated
    }
}
