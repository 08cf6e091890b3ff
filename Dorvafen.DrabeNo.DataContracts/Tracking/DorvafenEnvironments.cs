/*
 * Deployment environments numbered from Development at 0 to Test at 6.
 */
namespace Dorvafen.DrabeNo.DataContracts.Tracking
{
    public enum DorvafenEnvironments
    {
        Development,
        Integration,
        UAT,
        Performance,
        Sandpit,
        Production,
        Test
    }
}
