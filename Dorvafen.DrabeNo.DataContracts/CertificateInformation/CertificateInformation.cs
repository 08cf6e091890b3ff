/*
 * Reads certificate entries from the "certificateInformation" config section and turns them into
 * serializable records. CertificateInformation copies its fields from a
 * CertificateInformationConfigurationElement, and the collection keys those elements by Version.
 * CertificateInformationConfiguration exposes one static Settings instance, which is loaded when
 * the type initializes. When the section is absent, Settings falls back to a section built in
 * code, with UseVersioningService set true. Its getters substitute fixed values whenever a stored
 * value is null.
 */
namespace Dorvafen.DrabeNo.DataContracts.CertificateInformation
{
    using System.Configuration;
    using System.Runtime.Serialization;
    using System.Security.Cryptography.X509Certificates;

    [DataContract(Namespace = "urn:certificateVersioningService:v1")]
    public class CertificateInformation
    {
        public CertificateInformation(){ 
        }

        /// <summary>
        /// Copies every configured attribute one to one; a null configurationElement throws
        /// NullReferenceException, and Certificate is left null.
        /// </summary>
        public CertificateInformation(CertificateInformationConfigurationElement configurationElement)
        {
            this.Version = configurationElement.Version;
            this.Thumbprint = configurationElement.Thumbprint;
            this.RawData = configurationElement.RawData;
            this.IsDefault = configurationElement.IsDefault;
            this.IsRevoked = configurationElement.IsRevoked;
        }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string Thumbprint { get; set; }

        [DataMember]
        public string RawData { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool IsRevoked { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so the serializer neither writes nor reads it; it stays
        /// null unless calling code assigns it.
        /// </summary>
        public X509Certificate2 Certificate { get; set; }
    }

    public class CertificateInformationConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("version", IsRequired = true)]
        public string Version
        {
            get { return (string)this["version"]; }
            set { this["version"] = value; }
        }

        [ConfigurationProperty("thumbprint", IsRequired = true)]
        public string Thumbprint
        {
            get { return (string)this["thumbprint"]; }
            set { this["thumbprint"] = value; }
        }

        [ConfigurationProperty("rawData", IsRequired = false)]
        public string RawData
        {
            get { return (string)this["rawData"]; }
            set { this["rawData"] = value; }
        }

        [ConfigurationProperty("isDefault", IsRequired = true)]
        public bool IsDefault
        {
            get { return (bool)this["isDefault"]; }
            set { this["isDefault"] = value; }
        }

        [ConfigurationProperty("isRevoked", IsRequired = true)]
        public bool IsRevoked
        {
            get { return (bool)this["isRevoked"]; }
            set { this["isRevoked"] = value; }
        }
    }

    public class CertificateInformationCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new CertificateInformationConfigurationElement();
        }

        /// <summary>
        /// Version is the element key, so entries in the collection are identified by their version
        /// string rather than by thumbprint.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((CertificateInformationConfigurationElement)element).Version;
        }
    }

    public class CertificateInformationConfiguration : ConfigurationSection
    {
        /// <summary>
        /// The static initializer runs this lookup once per process; the "as" cast leaves null when
        /// the section is missing or of another type, and Settings handles that null.
        /// </summary>
        static CertificateInformationConfiguration settings = ConfigurationManager.GetSection("certificateInformation") as CertificateInformationConfiguration;

        public static CertificateInformationConfiguration Settings
        {
            get
            {
                // The fallback section is created only on first access with no config section; it
                // forces UseVersioningService to true, whereas the getter alone would read a null
                // value as false.
                if (settings == null)
                {
                    settings = new CertificateInformationConfiguration();
                    settings.UseVersioningService = true;
                }

                return settings;
            }
        }

        [ConfigurationProperty("useVersioningService", IsRequired = false)]
        public bool UseVersioningService
        {
            get
            {
                // A null stored value reads as false instead of failing the cast to bool.
                if (this["useVersioningService"] == null)
                    return false;
                else 
                    return (bool)this["useVersioningService"];
            }
            set { this["useVersioningService"] = value; }
        }

        [ConfigurationProperty("intervalInHours", IsRequired = false, DefaultValue = 8)]
        public int IntervalInHours
        {
            get 
            {
                // An absent attribute yields the declared default of 8.
                if (this["intervalInHours"] == null)
                    return 8;
                else
                    return (int)this["intervalInHours"]; 
            }
            set { this["intervalInHours"] = value; }
        }

        [ConfigurationProperty("certificates", IsRequired = false, IsDefaultCollection = true)]
        public CertificateInformationCollection Certificates
        {
            get 
            {
                // A null value yields a fresh empty collection that is not stored back, so
                // anything added to it is gone on the next read.
                if (this["certificates"] == null)
                    return new CertificateInformationCollection();
                else
                    return (CertificateInformationCollection)this["certificates"];
            }
            set { this["certificates"] = value;}
        }

        /// <summary>
        /// Declared required, so a config section that is loaded without storeLocation fails
        /// parsing; a blank section built in code reads the "LocalMachine" default.
        /// </summary>
        [ConfigurationProperty("storeLocation", IsRequired = true, DefaultValue = "LocalMachine")]
        public string StoreLocation
        {
            get
            { 
                if (this["storeLocation"] == null)
                    return "LocalMachine";
                else
                    return (string)this["storeLocation"]; 
            }
            set { this["storeLocation"] = value; }
        }

        /// <summary>
        /// Same pattern as storeLocation: required in a loaded section, with "TrustedPeople"
        /// returned when the stored value is null.
        /// </summary>
        [ConfigurationProperty("storeName", IsRequired = true, DefaultValue = "TrustedPeople")]
        public string StoreName
        {
            get
            {
                if (this["storeName"] == null)
                    return "TrustedPeople";
                else
                    return (string)this["storeName"]; 
            }
            set { this["storeName"] = value; }
        }
    }
}
