/*
 * Pairs a raw and an encrypted DorvafenAdapterMessage as private auto-properties; the constructor
 * leaves both null.
 */
using Dorvafen.DrabeNo.DataContracts;

namespace dorvaFen.Adapter.Comms
{
    public class DorvafenAdapterMessageBundle
    {
        private DorvafenAdapterMessage Raw { get; set; }
        private DorvafenAdapterMessage Encrypted { get; set; }

        public DorvafenAdapterMessageBundle()
        {

        }
    }
}
