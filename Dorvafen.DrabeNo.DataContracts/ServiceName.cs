/*
 * Service identifiers implicitly numbered 0 through 10 in declaration order, so adding a member
 * anywhere but the end shifts later values.
 */
namespace Dorvafen.DrabeNo.DataContracts
{
    public enum ServiceName
    {
        AdapterService,
        AdministrationService,
        BusinessService,
        InterfaceService,
        InterfaceExtensionService,
        TrackingService,
        DistributionHelper,
        DistributionService,
        InteropService,
        SSAdatper,
        DrabeNoAdapter
    }
}
