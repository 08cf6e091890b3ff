namespace dorvaFen.Adapter.Comms.Helpers.Validations
{
    using System.Collections.Generic;
    using dorvaFen.Adapter.Common;
    using Dorvafen.DrabeNo.DataContracts;
    using Dorvafen.DrabeNo.DataContracts.DrabeNoConstants;

    public class MedchartScid101Validation
    {
        private List<OperationError> _validationErrors;
        private string _healthIdCode;
        private string _scid;
        private string _entityId;
        private string[] _supportedHealthIdentityCodes;

        public MedchartScid101Validation(List<OperationError> validationErrors, string entityId, string healthIdCode, string[] supportedHealthIdentityCodes, string scid)
        {
            _validationErrors = validationErrors;
            _healthIdCode = healthIdCode;
            _scid = scid;
            _entityId = entityId;
            _supportedHealthIdentityCodes = supportedHealthIdentityCodes;
        }

        public bool Validate()
        {
            bool result = true;
            // extract the healthCode and check that it is 3 and either the entity's or a supported health code.
            string healthCode = _scid.Length > 0 ? _scid.Substring(0, 1) : string.Empty;
            // The health code must be "3", and also either the entity's own code or one of the
            // supported codes. Any other first character is rejected with E99011.
            if (healthCode != HealthCodeIdConstant.Medchart || (healthCode != _healthIdCode && !ValidationHelper.IsSupportedHealthCode(_supportedHealthIdentityCodes, healthCode)))
            {
                _validationErrors.Add(new OperationError(ErrorCodes.E99011, ErrorMessages.E99011));
                result = false;
            }
            else if (_scid.Length < 6 || _scid.Substring(1, 5) != _entityId)
            {
                _validationErrors.Add(new OperationError(ErrorCodes.E99012, ErrorMessages.E99012));
                result = false;
            }

            return result;
        }
    }

}
