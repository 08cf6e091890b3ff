/*
 * Checks parsed startup options for a bad combination and throws ArgumentException when it finds
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorvafen.StandardAdapter.Configuration.UI
{
    internal class StartupOptionsValidator
    {
        private readonly StartupOptions _startupOptions;

        internal StartupOptionsValidator(StartupOptions startupOptions)
        {
            _startupOptions = startupOptions;
        }

        internal void Validate()
        {
            // Support mode skips every check.
            if (_startupOptions.Mode == StartupMode.Support)
            {
                return;
            }

            var demandCertValues = new List<string> { _startupOptions.CertificateFilePath, _startupOptions.CertificatePassword };
            // Counts the non-empty certificate values: 0 or 2 pass and 1 throws. For example, a
            // path with an empty password counts 1.
            var supplied = demandCertValues.Count(a => !string.IsNullOrEmpty(a));
            if(supplied == 1)
            {
                throw new ArgumentException("Certificate file path and password are both required when either value is supplied.");
            }
        }
    }
}
