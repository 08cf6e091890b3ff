/*
 * Serializable kinds of auto-update release; Adapter is 0 and Management is 1.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts.AutoUpdate
{
    [DataContract]
    public enum AutoUpdateReleaseType
    {
        [EnumMember]
        Adapter,
        [EnumMember]
        Management
    }
}
