/*
 * Reads the "serviceInformation" section as services keyed by name, each with its own instance
 * URLs. Settings is loaded once at type initialization and stays null if the section is missing,
 * so callers must check it.
 */
namespace Dorvafen.DrabeNo.DataContracts.ServiceInformation
{
    using System.Configuration;

    public class ServiceInformationCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceInformationConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ServiceInformationConfigurationElement)element).ServiceName;
        }
    }

    public class ServiceInformationConfiguration : ConfigurationSection
    {
        static ServiceInformationConfiguration settings = ConfigurationManager.GetSection("serviceInformation") as ServiceInformationConfiguration;

        public static ServiceInformationConfiguration Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// The empty property name makes this the section's default collection, so service entries
        /// sit directly inside the section element.
        /// </summary>
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        public ServiceInformationCollection Instances
        {
            get { return ((ServiceInformationCollection)(base[""])); }
            set { base[""] = value; }
        }
    }
}
