/*
 * Serializable operation outcomes numbered from SuccessNoChange at 0, so the three success values
 * are 0 to 2 and Unknown is 6.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts.AutoUpdate
{
    [DataContract]
    public enum OperationResponse
    {
        [EnumMember]
        SuccessNoChange = 0,
        [EnumMember]
        SuccessChangeApplied,
        [EnumMember]
        SuccessWithWarning,
        [EnumMember]
        Failed,
        [EnumMember]
        FailedCritical,
        [EnumMember]
        InProgress,
        [EnumMember]
        Unknown
    }
}
