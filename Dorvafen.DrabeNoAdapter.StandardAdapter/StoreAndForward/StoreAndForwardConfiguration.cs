namespace dorvaFen.Adapter.StandardAdapter.StoreAndForward
{
    using System;
    using System.Configuration;

    // Defines a new configuration section derived from ConfigurationSection.
    public class StoreAndForwardConfiguration : ConfigurationSection
    {
        /// <summary>Gets a collection that contains all the providers. </summary>
        /// <returns>The collection of providers.</returns>
        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            // The manager instantiates every entry here at startup.
            get { return (ProviderSettingsCollection)base["providers"]; }
        }

        /// <summary>Gets or sets the default provider. </summary>
        /// <returns>The name of the default provider.</returns>
        [ConfigurationProperty("default", DefaultValue = "StoreAndForwardFileProvider")]
        public String Default
        {
            // Must name one entry under providers. When the attribute is absent,
            // StoreAndForwardFileProvider is used.
            get { return (String)base["default"]; }
            set { base["default"] = value; }
        }
    }
}
