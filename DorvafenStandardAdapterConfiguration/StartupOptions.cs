/*
 * Holds the command-line switches that the CommandLine library parses into this object. Each
 * Option attribute gives a short and a long switch name and the value used when the switch is
 * absent: support mode, dispenser type, gateway and autoclose off, and no entity ID or
 * certificate.
 */
using CommandLine;

namespace Dorvafen.StandardAdapter.Configuration.UI
{
    using Dorvafen.DrabeNo.DataContracts;

    public class StartupOptions
    {
        [Option('m', "mode", DefaultValue = StartupMode.Support, Required = false,
            HelpText = "The mode the adapter will execute in. Options are 'support' (default), 'selfservice'")]
        public StartupMode Mode { get; set; }
        
        [Option('g', "gateway", DefaultValue = false, Required = false,
            HelpText = "Update the certificate on dorvaFen Gateway automatically")]
        public bool Gateway { get; set; }

        [Option('a', "autoclose", DefaultValue = false, Required = false,
            HelpText = "Close the utility on completion of the update")]
        public bool Autoclose { get; set; }

        [Option('t', "type", DefaultValue = ProviderType.Dispenser, Required = false,
            HelpText = "Type of service provider. Options are 'dispenser', 'prescriber'")]
        public ProviderType Type { get; set; }

        [Option('e', "entityid", DefaultValue = null, Required = false,
            HelpText = "Entity ID of the service provider")]
        public string EntityId { get; set; }

        /// <summary>
        /// Outside support mode, this path and the password below must be given together, as
        /// StartupOptionsValidator checks.
        /// </summary>
        [Option('c', "certificate", DefaultValue = null, Required = false,
            HelpText = "Full path to the certificate private key to install")]
        public string CertificateFilePath { get; set; }

        [Option('p', "password", DefaultValue = null, Required = false,
            HelpText = "Password for the certificate private key")]
        public string CertificatePassword { get; set; }
    }
}
