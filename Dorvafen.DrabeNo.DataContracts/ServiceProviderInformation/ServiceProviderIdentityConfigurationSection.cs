/*
 * Reads the "serviceProviderIdentityInformation" section, which says where provider certificates
 * are stored and which providers are accepted. Settings returns the section loaded once at type
 * initialization. When that section is missing, it returns a section built in code with an empty
 * provider collection. The store getters fall back to StoreType.WindowsStore, LocalMachine and
 * TrustedPeople when a stored value is null. The provider collection keys each
 * ServiceProviderIdentityElement by EntityID, and ToSupportedHealthIdentityCodes splits an
 * element's comma-separated code list into an array.
 */
namespace Dorvafen.DrabeNo.DataContracts.ServiceProviderInformation
{
    using System.Configuration;
    using System.Security.Cryptography.X509Certificates;

    public class ServiceProviderIdentityConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// The static initializer runs this lookup once; the "as" cast leaves null when the section
        /// is absent or of another type.
        /// </summary>
        static ServiceProviderIdentityConfigurationSection settings = ConfigurationManager.GetSection("serviceProviderIdentityInformation") as ServiceProviderIdentityConfigurationSection;

        public static ServiceProviderIdentityConfigurationSection Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new ServiceProviderIdentityConfigurationSection();
                    // The fallback gets an empty provider collection stored in the section, so
                    // later reads return that same instance instead of a new one each time.
                    settings.ValidServiceProviders = new ServiceProviderIdentityElementCollection();
                }
                return settings;
            }
        }

        /// <summary>
        /// Required in a loaded section; a null stored value reads as StoreType.WindowsStore.
        /// </summary>
        [ConfigurationProperty("storeType", IsRequired = true)]
        public StoreType DefaultStoreType
        {
            get
            { 
                if (this["storeType"] == null)
                    return StoreType.WindowsStore;
                else
                    return (StoreType)this["storeType"]; 
            }
            set { this["storeType"] = value; }
        }

        [ConfigurationProperty("storePath", IsRequired = false)]
        public string StorePath
        {
            get { return (string)this["storePath"]; }
            set { this["storePath"] = value; }
        }

        [ConfigurationProperty("storePassword", IsRequired = false)]
        public string StorePassword
        {
            get { return (string)this["storePassword"]; }
            set { this["storePassword"] = value; }
        }

        [ConfigurationProperty("storeLocation", IsRequired = false)]
        public StoreLocation DefaultStoreLocation
        {
            get
            {  
                // A null stored value reads as LocalMachine, so the optional attribute has a
                // working default.
                if(this["storeLocation"] == null)
                    return StoreLocation.LocalMachine;
                else
                    return (StoreLocation)this["storeLocation"]; 
            }
            set { this["storeLocation"] = value; }
        }

        [ConfigurationProperty("storeName", IsRequired = false)]
        public StoreName DefaultStoreName
        {
            get
            {
                // A null stored value reads as TrustedPeople.
                if (this["storeName"] == null)
                    return StoreName.TrustedPeople;
                else
                    return (StoreName)this["storeName"]; 
            }
            set { this["storeName"] = value; }
        }

        [ConfigurationProperty("validServiceProviders", IsRequired = true, IsDefaultCollection = true)]
        public ServiceProviderIdentityElementCollection ValidServiceProviders
        {
            get 
            {
                if (this["validServiceProviders"] == null)
                {
                    // As with the certificate section, this empty collection is not stored back,
                    // so additions to it do not persist.
                    return new ServiceProviderIdentityElementCollection();
                }
                else
                {
                    return (ServiceProviderIdentityElementCollection)this["validServiceProviders"]; 
                }
            }
            set { this["validServiceProviders"] = value; }
        }
    }

    public class ServiceProviderIdentityElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceProviderIdentityElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // EntityID is the key, so providers are told apart by entity id, not by certificate
            // thumbprint.
            return ((ServiceProviderIdentityElement)element).EntityID;
        }
    }

    public class ServiceProviderIdentityElement : ConfigurationElement
    {
        [ConfigurationProperty("entityID", IsRequired = true)]
        public string EntityID
        {
            get { return (string)this["entityID"]; }
            set { this["entityID"] = value; }
        }

        [ConfigurationProperty("certificateThumbprint", IsRequired = true)]
        public string Thumbprint
        {
            get { return (string)this["certificateThumbprint"]; }
            set { this["certificateThumbprint"] = value; }
        }

        [ConfigurationProperty("isDefault", IsRequired = false)]
        public bool IsDefault
        {
            get { return (bool)this["isDefault"]; }
            set { this["isDefault"] = value; }
        }

        [ConfigurationProperty("healthIdentityCode", IsRequired = true)]
        public string HealthIdentityCode
        {
            get { return (string)this["healthIdentityCode"]; }
            set { this["healthIdentityCode"] = value; }
        }

        /// <summary>
        /// Holds a comma-separated list of codes; ToSupportedHealthIdentityCodes turns it into an
        /// array.
        /// </summary>
        [ConfigurationProperty("supportedHealthIdentityCodes", IsRequired = false)]
        public string SupportedHealthIdentityCodes
        {
            get { return (string)this["supportedHealthIdentityCodes"]; }
            set { this["supportedHealthIdentityCodes"] = value; }
        }
    }

    public static class ServiceProviderIdentityExt
    {
        /// <summary>
        /// Splits on commas, trims each part and drops blank ones: " A, ,B ," gives ["A", "B"].
        /// Null or empty input gives an empty array, never null.
        /// </summary>
        public static string[] ToSupportedHealthIdentityCodes(this string codes)
        {
            var retVal = new System.Collections.Generic.List<string>();
            if (!string.IsNullOrEmpty(codes))
            {
                foreach (var code in codes.Split(','))
                {
                    var toadd = code.Trim();
                    if (!string.IsNullOrEmpty(toadd))
                    {
                        retVal.Add(toadd);
                    }
                }
            }
            return retVal.ToArray();
        }
    }
}
