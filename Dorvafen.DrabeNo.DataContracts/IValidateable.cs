/*
 * Single-method contract returning Enterprise Library validation results; both AutoUpdate classes
 * here implement it.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Dorvafen.DrabeNo.DataContracts
{
    public interface IValidateable
    {
        ValidationResults Validate();
    }
}
