/*
 * Serializable pairing of one release group with its available service providers; Validate runs
 * Enterprise Library validation for this type and returns the results.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Dorvafen.DrabeNo.DataContracts.AutoUpdate
{
    [DataContract]
    public sealed class AutoUpdateGroupSiteInfo : IValidateable
    {
        [DataMember]
        public AutoUpdateReleaseGroup ReleaseGroup { get; set; }

        [DataMember]
        public List<ServiceProvider> AvailableProviders { get; set; }    

        public ValidationResults Validate()
        {
            return Validation.Validate(this);
        }
    }
}
