/*
 * Acknowledges a third-party batch by its token, with an operation result that reads as non-null.
 */
namespace Dorvafen.DrabeNo.DataContracts.Prescription
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://provider.example/integration/v1", Name = "ePrescriptionThirdPartyAck")]
    public class EPrescriptionThirdPartyAck
    {
        [DataMember(Order = 1)]
        public Guid BatchToken { get; set; }

        private OperationResult _operationResult;
        [DataMember(Order = 2)]
        public OperationResult OperationResult
        {
            get 
            {
                // Lazily creates the result on first get; setting null makes the next get return a
                // new empty OperationResult.
                if (_operationResult == null)
                {
                    _operationResult = new OperationResult();
                }
                return _operationResult;
            }

            set { _operationResult = value; }
        }
    }
}
