/*
 * Builds the store-and-forward providers once, the first time the class is used, from the
 * storeAndForward section of the adapter configuration, and exposes the default one. Each
 * configured provider is created and initialized, and the collection is made read-only. The
 * provider named by the section's default attribute becomes Provider, with
 * StoreAndForwardFileProvider used when the attribute is omitted.
 */
namespace dorvaFen.Adapter.StandardAdapter.StoreAndForward
{
    using System;
    using System.Configuration;
    using dorvaFen.Adapter.Common.Configuration;
    using dorvaFen.Adapter.Common.Helpers;
    using System.Web.Configuration;

    public class StoreAndForwardManager
    {
        private static StoreAndForwardProvider defaultProvider;
        private static StoreAndForwardProviderCollection providers;

        /// <summary>
        /// Any exception thrown in Initialize surfaces as a TypeInitializationException on every
        /// later use of the class.
        /// </summary>
        static StoreAndForwardManager()
        {
            Initialize();
        }

        private static void Initialize()
        {
            const string LogPfx = "[SF] ";
            LogHelper.WriteInfo(LogPfx + "Initializing");
            // init from config
            var config = AdapterConfigLoader.GetConfig(false);
            var storeConfig = (StoreAndForwardConfiguration)config.GetSection("storeAndForward");
            if (storeConfig == null)
            {
                throw new ConfigurationErrorsException(@"StoreAndForward configuration section is not set correctly.");
            }

            providers = new StoreAndForwardProviderCollection();
            ProvidersHelper.InstantiateProviders(storeConfig.Providers, providers, typeof(StoreAndForwardProvider));
            providers.SetReadOnly();

            defaultProvider = providers[storeConfig.Default];
            // A default name that matches no configured provider stops initialization.
            if (defaultProvider == null)
            {
                throw new Exception("defaultProvider");
            }
        }

        public static StoreAndForwardProvider Provider
        {
            get { 
                return defaultProvider; 
            }
        }

        public static StoreAndForwardProviderCollection Providers
        {
            get { 
                return providers; 
            }
        }
    }
}
