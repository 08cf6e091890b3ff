/*
 * Serializable scope of a cache refresh under an explicit contract namespace; All is the default
 * 0, followed by Credential, EPrescriptionTag and ServiceWindow.
 */
using System.Runtime.Serialization;


namespace Dorvafen.DrabeNo.DataContracts
{
    [DataContract(Namespace = "http://dorvafen.com.au/integration/v1")]
    public enum CacheRefreshLevel
    {
        [EnumMember]
        All,

        [EnumMember]
        Credential,

        [EnumMember]
        EPrescriptionTag,

        [EnumMember]
        ServiceWindow
    }
}
