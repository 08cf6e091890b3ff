/*
 * Health code identifiers held as string constants rather than numbers, so comparisons are
 * textual.
 */
namespace Dorvafen.DrabeNo.DataContracts.DrabeNoConstants
{
    public static class HealthCodeIdConstant
    {
        public const string Dispenser = "1";
        public const string Prescriber = "2";
        public const string Medchart = "3";
    }
}
