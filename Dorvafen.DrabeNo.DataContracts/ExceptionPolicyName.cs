/*
 * Exception policy names, implicitly numbered from 0 in declaration order; calling ToString on a
 * member yields its exact name text, so renaming a member changes that text.
 */
namespace Dorvafen.DrabeNo.DataContracts
{
    public enum ExceptionPolicyName
    {
        AdapterServiceExceptionPolicy,
        AdministrationServiceExceptionPolicy,
        AdministrationWebsiteExceptionPolicy,
        BusinessServiceExceptionPolicy,
        InterfaceExtensionServiceExceptionPolicy,
        InterfaceServiceExceptionPolicy,
        TrackingServiceExceptionPolicy,
        DistributionServiceExceptionPolicy,
        InteroperabilityServiceExceptionPolicy,
        MedviewDistributionServiceExceptionPolicy
    }
}
