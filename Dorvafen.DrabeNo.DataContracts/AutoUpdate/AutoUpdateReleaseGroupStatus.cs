/*
 * Serializable statuses of a release group, implicitly numbered: Pending is 0, Active 1, Inactive
 * 2.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts.AutoUpdate
{
    [DataContract]
    public enum AutoUpdateReleaseGroupStatus
    {
        [EnumMember]
        Pending,
        [EnumMember]
        Active,
        [EnumMember]
        Inactive

    }
}
