/*
 * Two store kinds; WindowsStore is the default 0 and PKIStore is 1.
 */
namespace Dorvafen.DrabeNo.DataContracts.ServiceProviderInformation
{
    public enum StoreType
    {
        WindowsStore,
        PKIStore
    }
}
