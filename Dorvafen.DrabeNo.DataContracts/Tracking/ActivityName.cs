/*
 * Serializable activity names with a single member, DorvafenLogActivity, at 0.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts.Tracking
{
    [DataContract]
    public enum ActivityName
    {
        [EnumMember]
        DorvafenLogActivity
    }
}
