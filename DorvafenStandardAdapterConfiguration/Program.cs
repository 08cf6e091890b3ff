/*
 * Runs an install-time and interactive configuration tool for a Windows service adapter.
 * Command-line switches are parsed and validated first, and then the first argument chooses a
 * path. "-i" runs reconfiguration (config preparation and migration, then certificate
 * installation) and still opens the form; "-au" runs the same tasks and exits; "-u" migrates a
 * backed-up config and exits. Every step is logged to the Windows event log under one source name.
 * The exit code is 0 after the form, 2 for the two installer-only runs, 3 for an ArgumentException
 * and 1 for any other failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dorvafen.StandardAdapter.Configuration.UI;
using CommandLine;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;

namespace Dorvafen.StandardAdapter.Configuration.UI
{
    using Dorvafen.DrabeNo.DataContracts;

    internal static class Program
    {
        /// <summary>
        /// Event log source for every entry written by this class.
        /// </summary>
        private const string DORVAFEN_ADAPTER_SERVICE = "dorvaFen Standard Adapter Installer";

        /// <summary>
        /// Store identifiers passed to CertificateHelper: the production authorities go to the
        /// root store, the test authorities only to trusted people, where they anchor no chain.
        /// </summary>
        private const int WIN_CERT_STORE_ROOT = 6;
        private const int WIN_CERT_STORE_TRUSTED_PEOPLE = 7;

        [STAThread]
        private static int Main(string[] args)
        {
            // Filled in place by the parser, so switches that are not given keep the defaults from
            // their Option attributes.
            var startupOptions = new StartupOptions();
            try
            {
                // Parsing and validation run before the installer switches are checked, so a
                // half-supplied certificate pair ends any run with exit code 3.
                LoadStartupOptions(args, startupOptions);
                // Only the first argument is matched against the installer switches, after
                // lower-casing.
                if (args.Length > 0)
                {
                    if (args[0].ToLower() == "-i")
                    {
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Attempting RunReconfigurationTasks",
                            EventLogEntryType.Information);
                        // "-i" has no return here, so control falls through to the configuration
                        // form and the exit code becomes 0.
                        RunReconfigurationTasks();
                    }
                    else if (args[0].ToLower() == "-au")
                    {
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Attempting RunReconfigurationTasks in quiet mode",
                            EventLogEntryType.Information);
                        RunReconfigurationTasks();
                        // Exit code 2 marks an installer run that showed no form.
                        return 2;
                    }
                    else if (args[0].ToLower() == "-u")
                    {
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Attempting Config Migration Only, Quiet mode",
                            EventLogEntryType.Information);
                        // Migrates from the backup copy of the service config kept for upgrades;
                        // no certificates are installed on this path.
                        RunUpgradeTasks(Path.Combine(EnumConstants.FC_UPGRADE_BACKUP_FOLDER, EnumConstants.DORVAFEN_SERVICE_CONFIG_FILE));
                        return 2;
                    }
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Loading dorvaFen Configuration", EventLogEntryType.Information);
                // The parsed options are handed to the form and decide how it runs.
                var configForm = new ServiceProviderConfigForm(startupOptions);
                // A self-service run saves, tests and closes the form inside its constructor.
                if (!configForm.IsDisposed)
                {
                    Application.Run(configForm);
                }

                return 0;
            }
            catch (ArgumentException argEx)
            {
                // ArgumentException is caught before the general handler, so argument and
                // validation errors return 3 rather than 1.
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, argEx.Message + " " + argEx.StackTrace, EventLogEntryType.Error);
                return 3;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, ex.Message + " " + ex.StackTrace, EventLogEntryType.Error);
                return 1;
            }
        }

        private static void LoadStartupOptions(string[] args, StartupOptions startupOptions)
        {
            var parser = new Parser(new ParserSettings(false, false, true, null));
            parser.ParseArguments(args, startupOptions);
            // Throws ArgumentException on an invalid option combination, which Main turns into
            // exit code 3.
            var validator = new StartupOptionsValidator(startupOptions);
            validator.Validate();
        }

        private static void RunReconfigurationTasks()
        {
            // The install folder is the executable's own folder, and the certificate files are
            // looked up there.
            var installedPath  = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // This call is outside the try below, so a failure here ends the task and reaches
            // Main's handlers.
            AdapterConfigLoader.PrepareConfigFile(installedPath);
            EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Starting config migration", EventLogEntryType.Information);
            
            // Migration errors are logged and swallowed here so certificate installation still
            // runs, unlike RunUpgradeTasks, which rethrows.
            try
            {
                var cfgFileFound = AdapterConfigLoader.MigrateConfigurationFile();
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, cfgFileFound ? "Config migration complete" : "Config migration skipped. (no files?)",
                                    EventLogEntryType.Information);

            }
            catch (Exception e)
            {
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Error migrating config " + e.Message, EventLogEntryType.Error);                
            }
            // Public authority certificates go in before the private key; each step catches its
            // own errors, so one failure does not stop the next.
            InstallPublicTrustedRootCerts(installedPath);
            InstallPrivateCertificates();
            
            EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Ending RunReconfigurationTasks", EventLogEntryType.Information);
        }

       
        /// <param name="origConfigFile">This is the path to the backup configuration file.</param>
        private static void RunUpgradeTasks(string origConfigFile)
        {
            var installedPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            AdapterConfigLoader.PrepareConfigFile(installedPath);
            EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Starting RunUpgradeTasks", EventLogEntryType.Information);

            try
            {
                // The backup file path is passed in here, unlike the argument-free overload used
                // by reconfiguration.
                var cfgFileFound = AdapterConfigLoader.MigrateConfigurationFile(origConfigFile);
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, cfgFileFound ? "Config migration complete" : "Config migration skipped. (no files?)",
                                    EventLogEntryType.Information);

            }
            catch (Exception e)
            {
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Error migrating config " + e.Message, EventLogEntryType.Error);                
                // Rethrown so Main reports a failure (1, or 3 for an ArgumentException) instead of
                // 2.
                throw;
            }            
            
            EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Ending RunUpgradeTasks", EventLogEntryType.Information);
        }

        private static void InstallPrivateCertificates()
        {
            try
            {
                // Both this fixed folder and its password.txt must exist, or nothing is installed
                // and only an information entry is written.
                const string certificateFolder = @"C:\dorvafen\certificate";
                var password = string.Empty;

                var passwordFilePath = Path.Combine(certificateFolder, "password.txt");

                if (Directory.Exists(certificateFolder) && File.Exists(passwordFilePath))
                {
                    // Files are picked by extension with a case-sensitive match, so a name ending
                    // in ".PFX" is not counted.
                    var pfxFiles = Directory.GetFiles(certificateFolder).Where(s => s.EndsWith(".pfx") || s.EndsWith(".p12"));
                    // The whole file content, including any trailing line break, is used as the
                    // password.
                    password = File.ReadAllText(passwordFilePath);
                    // Exactly one key file is required: with zero or two, nothing is installed.
                    // The query is deferred, so Count and First each enumerate the folder again.
                    if (pfxFiles.Count() == 1)
                    {
                        var certificateThumbprint = CertificateHelper.InstallCertificateToWindowsStore(
                            pfxFiles.First(), password).Thumbprint;

                        // The thumbprint is saved before the password file is deleted; if saving
                        // throws, password.txt stays and the outer catch logs the message.
                        SaveConfigurationEncryptionThumbprint(certificateThumbprint);
                        File.Delete(passwordFilePath);
                    }
                    else
                    {
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Encryption p12/pfx file count is not 1.", EventLogEntryType.Error);
                    }
                }
                else
                {
                    EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Certificate folder and Password file does not exist.  Skipping.", EventLogEntryType.Information);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, ex.Message, EventLogEntryType.Error);
            }
        }

        private static void SaveConfigurationEncryptionThumbprint(string thumbprint)
        {
            var configPath = AdapterConfigLoader.GetConfigFileLocation();
            // When the config file does not exist, the thumbprint is not saved and nothing is
            // logged.
            if (File.Exists(configPath))
            {
                var xmlDoc = new System.Xml.XmlDocument();
                // A null resolver stops external DTDs and entities from being fetched while
                // loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(configPath);

                // Only the first child of the certificates element is changed; it must already
                // carry thumbprint and isDefault attributes, or the null dereference ends up in
                // InstallPrivateCertificates' catch.
                var xmlNode = xmlDoc.SelectSingleNode("//certificateInformation/certificates").ChildNodes[0];
                xmlNode.Attributes["thumbprint"].Value = thumbprint;
                xmlNode.Attributes["isDefault"].Value = "true";

                xmlDoc.Save(configPath);
            }
        }

        private static void InstallPublicTrustedRootCerts(string installedPath)
        {
            // Test authority certificates go to trusted people and production ones to the root
            // store; each install fails on its own.
            InstallCert(Path.Combine(installedPath, "TestMedicareRoot.cer"), WIN_CERT_STORE_TRUSTED_PEOPLE);
            InstallCert(Path.Combine(installedPath, "TestMedicareOrg2.cer"), WIN_CERT_STORE_TRUSTED_PEOPLE);
            
            InstallCert(Path.Combine(installedPath, "MedicareRoot.cer"), WIN_CERT_STORE_ROOT);
            InstallCert(Path.Combine(installedPath, "MedicareOrg1.cer"), WIN_CERT_STORE_ROOT);
            
            EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "InstallPublicTrustedRootCerts done.", 
                EventLogEntryType.Information);
        }

        private static void InstallCert(string fullPath, int store)
        {
            try
            {
                // Any error, such as a missing file, is logged with the path and swallowed, so
                // only that certificate is skipped.
                CertificateHelper.InstallPublicCertificate(store, fullPath);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "error installing cert " + fullPath + "  " + ex.Message,
                    EventLogEntryType.Error);
            }
        }
    }

    
}
