/*
 * Provider collection whose name indexer returns a StoreAndForwardProvider, or null for an unknown
 * name.
 */
namespace dorvaFen.Adapter.StandardAdapter.StoreAndForward
{
    using System.Configuration.Provider;

    public class StoreAndForwardProviderCollection : ProviderCollection
    {
        public new StoreAndForwardProvider this[string name]
        {
            get
            {
                return (StoreAndForwardProvider)base[name];
            }
        }
    }
}
