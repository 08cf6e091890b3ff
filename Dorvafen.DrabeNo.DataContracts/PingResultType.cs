/*
 * Plain ping outcome; Success is the default 0 and Failure is 1.
 */
namespace Dorvafen.DrabeNo.DataContracts
{
    public enum PingResultType
    {
        Success,
        Failure
    }
}
