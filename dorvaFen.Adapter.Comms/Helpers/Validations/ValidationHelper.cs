using System.Collections.Generic;
using System.Linq;
using Dorvafen.DrabeNo.DataContracts.DrabeNoConstants;

namespace dorvaFen.Adapter.Comms.Helpers.Validations
{
    public static class ValidationHelper
    {
        // for DORVAFEN001, combines the supported health codes with the given health code, excluding 3.
        public static string[] CombineAllowedDorvafen001HealthCode(this string[] supportedHealthIdentityCodes, string healthIdCode)
        {
            var healthCodes = new List<string>();
            if(supportedHealthIdentityCodes != null)
            {
                healthCodes.AddRange(supportedHealthIdentityCodes);
            }

            healthCodes.Add(healthIdCode);
            // "3" is always removed, even when it is the entity's own code, because it belongs
            // only to DORVAFEN101. A null healthIdCode is still added to the list.
            return healthCodes.Where(c=>c != HealthCodeIdConstant.Medchart).ToArray();
        }

        public static bool IsSupportedHealthCode(this List<string> supportedHealthIdentityCodes, string healthIdCode)
        {
            return IsSupportedHealthCode(supportedHealthIdentityCodes.ToArray(), healthIdCode);
        }

        public static bool IsSupportedHealthCode(this string[] supportedHealthIdentityCodes, string healthIdCode)
        {
            bool result = false;
            // A null or empty list supports no code.
            if (supportedHealthIdentityCodes != null && supportedHealthIdentityCodes.Length > 0)
            {
                foreach (var code in supportedHealthIdentityCodes)
                {
                    if (code == healthIdCode)
                    {
                        return true;
                    }
                }
            }

            return result;
        }
    }
}
