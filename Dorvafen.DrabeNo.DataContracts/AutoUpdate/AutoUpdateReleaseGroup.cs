/*
 * Serializable release group record carrying its release, status, service provider system and site
 * count; Validate runs Enterprise Library validation over this type, including the Description
 * pattern, and GetStatusText turns StatusId into display text.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Dorvafen.DrabeNo.DataContracts.AutoUpdate
{
    [DataContract]
    public sealed class AutoUpdateReleaseGroup : IValidateable
    {
        [DataMember]
        public int Id { get; set; }
        /// <summary>
        /// The pattern accepts 1 to 50 characters with no line break, so an empty description or
        /// one of 51 characters fails validation.
        /// </summary>
        [DataMember]
        [RegexValidator("^.{1,50}$",MessageTemplate = "Description is required and must be no longer than 250 characaters.")]
        public string Description { get; set; }
        [DataMember]
        public int AutoUpdateReleaseId { get; set; }
        [DataMember]
        public string AutoUpdateReleaseText { get; set; }
        [DataMember]
        public DateTime ActiveDate { get; set; }
        [DataMember]
        public AutoUpdateReleaseGroupStatus StatusId { get; set; }
        [DataMember]
        public int ServiceProviderSystemId { get; set; }
        [DataMember]
        public string ServiceProviderSystemText { get; set; }
        [DataMember]
        public int SiteCount { get; set; }

        public ValidationResults Validate()
        {
            return Validation.Validate(this);
        }

        public string GetStatusText()
        {
            switch (StatusId)
            {
                case AutoUpdateReleaseGroupStatus.Pending:
                    return "Pending";
                case AutoUpdateReleaseGroupStatus.Active:
                    return "Active";
                case AutoUpdateReleaseGroupStatus.Inactive:
                    return "Inactive";
                // Reached when StatusId holds an integer outside 0 to 2, for example the value 7
                // cast to the enum.
                default:
                    return "Unknown?";
            }
        }
    }
}
