/*
 * Describes one configured service by name together with its list of endpoint locations. The
 * location collection keys each ServiceLocationConfigurationElement by its Url, so within a
 * service the URL itself identifies an instance. Both the name and the location list are required
 * attributes of the element.
 */
namespace Dorvafen.DrabeNo.DataContracts.ServiceInformation
{
    using System.Configuration;

    public class ServiceInformationConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("serviceName", IsRequired = true)]
        public string ServiceName
        {
            get { return (string)this["serviceName"]; }
            set { this["serviceName"] = value; }
        }

        [ConfigurationProperty("instances", IsRequired = true, IsDefaultCollection = true)]
        public ServiceLocationConfigurationElementCollection Instances
        {
            // Returns the collection without a null check, unlike the fallback getters in the
            // other sections.
            get { return ((ServiceLocationConfigurationElementCollection)(this["instances"])); }
            set { this["instances"] = value; }
        }
    }

    public class ServiceLocationConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("url", IsRequired = true)]
        public string Url
        {
            get
            {
                return (string)this["url"];
            }
            set { this["url"] = value; }
        }
    }

    public class ServiceLocationConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceLocationConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Url is the element key, so lookups and removals in this collection go by the URL
            // string.
            return ((ServiceLocationConfigurationElement)element).Url;
        }
    }
}
