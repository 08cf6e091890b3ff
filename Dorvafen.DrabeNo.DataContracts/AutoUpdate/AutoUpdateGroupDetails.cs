/*
 * Carries a release group and the providers added to it as a serializable contract, and validates
 * itself by running the Enterprise Library validator over its own attributes.
 */
namespace Dorvafen.DrabeNo.DataContracts.AutoUpdate
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;


    [DataContract]
    public sealed class AutoUpdateGroupDetails : IValidateable
    {
        [DataMember]
        public AutoUpdateReleaseGroup ReleaseGroup { get; set; }

        [DataMember]
        public List<ServiceProviderExtension> AddedProviders { get; set; }

        public Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults Validate()
        {
            return Microsoft.Practices.EnterpriseLibrary.Validation.Validation.Validate(this);
        }
    }
}
