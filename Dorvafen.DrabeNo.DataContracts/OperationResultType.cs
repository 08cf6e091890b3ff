/*
 * Serializable two-way outcome under the explicit contract namespace; Success is the default 0.
 */
using System.Runtime.Serialization;

namespace Dorvafen.DrabeNo.DataContracts
{
    [DataContract(Namespace = "http://dorvafen.com.au/integration/v1")]
    public enum OperationResultType
    {
        [EnumMember]
        Success,

        [EnumMember]
        Error
    }
}
