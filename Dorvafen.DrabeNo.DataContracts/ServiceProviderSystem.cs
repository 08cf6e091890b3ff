/*
 * Serializable vendor system record that validates itself through Enterprise Library attributes.
 * It also serves as an IModifiable, whose ID and Description map onto SystemId and Name and whose
 * Type is a fixed label.
 */
namespace Dorvafen.DrabeNo.DataContracts
{
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
    using System;
    using System.Runtime.Serialization;


    [DataContract]
    public sealed class ServiceProviderSystem : IModifiable, IValidateable
    {
        public ServiceProviderSystem()
        {
            
        }

        public ServiceProviderSystem(int systemId){
            SystemId = systemId;
        }

        public ServiceProviderSystem(int systemId, string name)
        {
            SystemId = systemId;
            Name = name;
        }

        [DataMember]
        public int SystemId { get; set; }


        /// <summary>
        /// The pattern is anchored, so the whole Name must be 1 to 150 characters; a null or empty
        /// Name fails, and so does a longer one.
        /// </summary>
        [DataMember]
        [RegexValidator("^.{1,150}$", MessageTemplate = "Vendor System Name is required and must be no longer than 150 characaters.")]        
        public string Name { get; set; }

        /// <summary>
        /// Same anchored 1-to-150-character rule as Name, applied to the company name.
        /// </summary>
        [DataMember]
        [RegexValidator("^.{1,150}$", MessageTemplate = "Vendor System Company Name is required and must be no longer than 150 characaters.")]        
        public string Company { get; set; }

        /// <summary>
        /// Nullable, so an unset type stays null and fails NotNullValidator rather than reading as
        /// the enum's zero value.
        /// </summary>
        [DataMember]
        [NotNullValidator(MessageTemplate = "Vendor System Type is required.")]
        public ServiceProviderType? ProviderType { get; set; }

        [DataMember]
        public DateTime ModifiedDate { get; set; }

        [DataMember]
        public int NoOfProviders { get; set; }

        #region IModifiable Members

        [DataMember]
        public string ModifiedByUser { get; set; }

        [DataMember]
        public DateTime? DisabledDate { get; set; }

        [DataMember]
        public bool IsDisabled { get; set; }

        [DataMember]
        public bool IsTester { get; set; }

        [DataMember]
        public bool IsPushNotificationRequired { get; set; }

        [DataMember]
        public string NotificationURI { get; set;}

        /// <summary>
        /// Runs every validator attribute on this instance and collects the failures; check IsValid
        /// on the result.
        /// </summary>
        public Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults Validate()
        {
            return Microsoft.Practices.EnterpriseLibrary.Validation.Validation.Validate(this);
        }
        #endregion

        #region IModifiable Members

        /// <summary>
        /// Alias for SystemId: setting ID changes SystemId.
        /// </summary>
        public int ID
        {
            get { return SystemId; }
            set { SystemId = value; }
        }

        public string Type
        {
            get { return "Service Provider System"; }
        }

        public string Description
        {
            // Alias for Name, so Description is held to the same 1-to-150-character rule.
            get { return Name; }
            set { Name = value; }
        }

        public IModifiable Clone()
        {
            // Copies only SystemId, Name and Company; ProviderType, dates, flags and
            // NotificationURI stay at their defaults, so the clone would not pass Validate, whose
            // ProviderType check needs a value.
            return new ServiceProviderSystem { SystemId = SystemId, Name = Name, Company = Company };
        }

        #endregion
    }
}
