/*
 * Exercises the configuration tool at three levels: its command-line parsing, reached through
 * reflection on the tool's Program class; the XML it writes for service providers, read back
 * through the adapter's own configuration section; and the whole tool, either run under mono or
 * with its form built in-process, against a private copy of the adapter's config.
 * ConfigurationToolTests copies that config into a fresh temporary folder for each test. Each test
 * edits the copy with XmlDocument, runs the tool in that folder and reloads the file to check the
 * result, and the folder is deleted on disposal. Tests in the Adapter collection share one
 * AdapterEnvironment fixture for the config, data files, password and gateway thumbprint.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using dorvaFen.Adapter.Common.Configuration;
using Dorvafen.DrabeNo.DataContracts.ServiceProviderInformation;
using Dorvafen.StandardAdapter.Configuration.UI;
using Xunit;
using ConfigurationSettings = Dorvafen.StandardAdapter.Configuration.UI.ConfigurationSettings;

namespace Dorvafen.Tests
{
    public class StartupOptionsTests
    {
        /// <summary>
        /// The tool's assembly, used both to reach its non-public Program type by name and to
        /// invoke its entry point.
        /// </summary>
        private static readonly Assembly Tool = typeof(StartupOptions).Assembly;

        /// <summary>
        /// Parses and validates as Program does before it picks a mode.
        /// </summary>
        private static StartupOptions Load(params string[] args)
        {
            // LoadStartupOptions fills this instance in place rather than returning one, so the
            // same object is handed back after the call.
            var options = new StartupOptions();
            try
            {
                // The method is private and static, so it is found by name with NonPublic and
                // Static and invoked with a null target; if either name changes, GetType or
                // GetMethod returns null and the call fails with a NullReferenceException.
                Tool.GetType("Dorvafen.StandardAdapter.Configuration.UI.Program")
                    .GetMethod("LoadStartupOptions", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { args, options });
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps any exception from the invoked method in
                // TargetInvocationException; rethrowing the inner one lets Assert.Throws match the
                // parser's own ArgumentException.
                throw ex.InnerException;
            }
            return options;
        }

        [Fact]
        public void SelfServiceOptionsAreParsedFromShortNames()
        {
            // The flags -g and -a take no value: if -g consumed the next argument, Autoclose would
            // stay false.
            var options = Load("-m", "selfservice", "-t", "prescriber", "-e", "X1234", "-g", "-a");

            Assert.Equal(StartupMode.SelfService, options.Mode);
            Assert.Equal(ProviderType.Prescriber, options.Type);
            Assert.Equal("X1234", options.EntityId);
            Assert.True(options.Gateway);
            Assert.True(options.Autoclose);
        }

        [Fact]
        public void OptionsNotGivenTakeTheirDefaultsAndUnknownOnesAreIgnored()
        {
            // -i is not a known option and is skipped without error, and --certificate shows that
            // long names are accepted too. Without -m the mode is Support, and without -t the type
            // is Dispenser.
            var options = Load("-i", "--certificate", "a.pfx");

            Assert.Equal(StartupMode.Support, options.Mode);
            Assert.Equal(ProviderType.Dispenser, options.Type);
            Assert.False(options.Gateway);
            Assert.Null(options.EntityId);
            Assert.Equal("a.pfx", options.CertificateFilePath);
        }

        [Fact]
        public void SelfServiceNeedsCertificatePathAndPasswordTogether()
        {
            // A password without a certificate path is rejected by the parser itself with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Load("-m", "selfservice", "-p", "secret"));
            // Through the real entry point, a certificate path without a password ends with exit
            // code 3 instead of an exception, so Main turns this rule into a return value.
            Assert.Equal(3, Tool.EntryPoint.Invoke(null, new object[] { new[] { "-m", "selfservice", "-c", "a.pfx" } }));
        }
    }

    public class ConfigurationSettingsTests
    {
        [Fact]
        public void WrittenProvidersAreReadBackByTheAdaptersSection()
        {
            var config = new XmlDocument();
            config.Load(AdapterEnvironment.DataFile("../Dorvafen.DrabeNoAdapter.StandardAdapter.exe.config"));
            XmlNode providers = config.SelectSingleNode("//validServiceProviders");
            // An extra empty add element gives RemoveChildren something to clear, so the two
            // providers added next are the only entries.
            providers.AppendChild(config.CreateElement("add"));

            ConfigurationSettings.RemoveChildren(providers);
            // As the assertions show, the arguments are entity ID, default flag as text,
            // thumbprint, health identity code and supported health identity codes.
            ConfigurationSettings.AddUser(providers, config, "11111", "true", "AA11", "3", "1");
            ConfigurationSettings.AddUser(providers, config, "22222", "false", "AA11", "3", "1");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            config.Save(path);

            // The saved file is opened as an exe config, so the adapter's
            // ServiceProviderIdentityConfigurationSection parses what AddUser wrote; this shows
            // the written attribute names match the ones the section reads.
            var section = (ServiceProviderIdentityConfigurationSection)ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None)
                .GetSection("serviceProviderIdentityInformation");
            var read = section.ValidServiceProviders.Cast<ServiceProviderIdentityElement>().ToList();
            // ToList has already copied the elements, so the file is deleted before any assertion
            // can fail and skip the deletion.
            File.Delete(path);

            Assert.Equal(new[] { "11111", "22222" }, read.Select(p => p.EntityID));
            Assert.True(read[0].IsDefault);
            Assert.False(read[1].IsDefault);
            Assert.All(read, p => Assert.Equal("AA11", p.Thumbprint));
            Assert.Equal("3", read[0].HealthIdentityCode);
            // The supported codes are stored as one string and split by
            // ToSupportedHealthIdentityCodes; the value "1" yields a single entry.
            Assert.Equal(new[] { "1" }, read[0].SupportedHealthIdentityCodes.ToSupportedHealthIdentityCodes());
        }
    }

    /// <summary>
    /// The tool as its users run it, in a folder of its own holding the adapter's config (where the
    /// tool looks when no adapter service is registered).
    /// </summary>
    [Collection("Adapter")]
    public class ConfigurationToolTests : IDisposable
    {
        private readonly AdapterEnvironment _environment;
        /// <summary>
        /// A unique folder per test instance, so no test sees another's config copy; Dispose
        /// removes it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dorvafen-tool-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The config copy inside that folder, under the exact file name the tool looks for.
        /// </summary>
        private readonly string _config;

        public ConfigurationToolTests(AdapterEnvironment environment)
        {
            _environment = environment;
            // Checked first because, with no adapter service registered, the tool reads the config
            // from its own folder, and these tests rely on that.
            Assert.True(ServiceController.GetServices().All(s => s.DisplayName != "Dorvafen Standard Adapter Service"), "these tests need the adapter service unregistered");
            Directory.CreateDirectory(_folder);
            _config = Path.Combine(_folder, "Dorvafen.DrabeNoAdapter.StandardAdapter.exe.config");
            // Each test starts from the fixture's config, untouched by earlier tests.
            File.Copy(environment.ConfigPath, _config);
        }

        public void Dispose()
        {
            // The recursive delete also removes any .bak files and subfolders a test created
            // inside.
            Directory.Delete(_folder, true);
        }

        private int RunTool(params string[] args)
        {
            // The tool's executable name contains a space, so it is wrapped in quotes on the
            // command line.
            string tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dorvaFen configuration.exe");
            // The arguments are joined with single spaces and not quoted, so no argument may
            // contain a space. The working directory is the test folder, where the tool finds the
            // config copy.
            var start = new ProcessStartInfo("mono", "\"" + tool + "\" " + string.Join(" ", args)) { UseShellExecute = false, WorkingDirectory = _folder };
            using (var process = Process.Start(start))
            {
                // Waits at most two minutes, so a hang fails the test instead of blocking the run.
                Assert.True(process.WaitForExit(120000), "the tool did not finish");
                return process.ExitCode;
            }
        }

        private XmlDocument Config()
        {
            var config = new XmlDocument();
            // Reloaded from disk each time, so assertions see what the tool last wrote rather than
            // an earlier in-memory copy.
            config.Load(_config);
            return config;
        }

        private static void AddProvider(XmlDocument config, string entityId, string healthIdentityCode)
        {
            // A deep clone of the first provider, so the new entry carries all of that provider's
            // other attributes and differs only in entity ID and health identity code.
            var other = (XmlElement)config.SelectSingleNode("//validServiceProviders/add").CloneNode(true);
            other.SetAttribute("entityID", entityId);
            other.SetAttribute("healthIdentityCode", healthIdentityCode);
            config.SelectSingleNode("//validServiceProviders").AppendChild(other);
        }

        [Fact]
        public void SupportModeListsTheProvidersOfItsTypeAndTheInstalledCertificates()
        {
            var config = Config();
            // 99999 has health code 1 and X1234 has code 2; the assertions below show which of
            // them the form lists.
            AddProvider(config, "99999", "1");
            AddProvider(config, "X1234", "2");
            config.Save(_config);

            string current = Environment.CurrentDirectory;
            // The form is built in this process, so the test folder is made the current directory
            // while it reads the copy there; the finally block restores the directory for later
            // tests.
            Environment.CurrentDirectory = _folder;
            try
            {
                // An entity ID given on the command line is not added again in another letter case.
                using (var form = new ServiceProviderConfigForm(new StartupOptions { EntityId = "x1234" }))
                {
                    var entities = (ListBox)form.Controls.Find("EntityIdListBox", true).Single();
                    var certificates = (ListBox)form.Controls.Find("lbCertificates", true).Single();

                    // Only the fixture's entity and X1234 appear, in that order, while 99999 with
                    // code 1 is left out; the prescriber radio button is the one checked.
                    Assert.Equal(new[] { AdapterEnvironment.EntityId, "X1234" }, entities.Items.Cast<string>());
                    Assert.True(((RadioButton)form.Controls.Find("rdbPrescriber", true).Single()).Checked);
                    // A certificate is preselected, and its text begins with the test provider's
                    // name.
                    Assert.StartsWith("Dorvafen Test Provider - ", (string)certificates.SelectedItem);
                }

                // A prescriber with Medchart keeps health code 3 (supporting 2), so its entries stay listed.
                config.SelectSingleNode("//validServiceProviders/add/@healthIdentityCode").Value = "3";
                // SelectSingleNode picks the first add element, so only the fixture's own provider
                // changes; X1234 keeps code 2 and is no longer listed.
                config.SelectSingleNode("//validServiceProviders/add/@supportedHealthIdentityCodes").Value = "2";
                config.Save(_config);
                using (var form = new ServiceProviderConfigForm(new StartupOptions()))
                {
                    Assert.Equal(new[] { AdapterEnvironment.EntityId }, ((ListBox)form.Controls.Find("EntityIdListBox", true).Single()).Items.Cast<string>());
                    Assert.True(((RadioButton)form.Controls.Find("rdbMedchartPrescriber", true).Single()).Checked);
                }
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
        }

        [Fact]
        public void SelfServiceRollsTheConfigBackWhenTheServicesCannotRestart()
        {
            // Exact text of the config before the run; after rolling back, the tool must leave the
            // file identical.
            string before = File.ReadAllText(_config);

            // The run still exits with 0, with -a setting Autoclose.
            Assert.Equal(0, RunTool("-m", "selfservice", "-t", "dispenser", "-e", "54321", "-a"));

            // The tool's backup stays beside the config even after the original is restored.
            Assert.True(File.Exists(_config + ".bak"));
            Assert.Equal(before, File.ReadAllText(_config));
        }

        [Fact]
        public void InstallModeInstallsThePrivateCertificateAndRecordsItsThumbprint()
        {
            // A test authority shipped beside the tool must not become a trusted root.
            var testAuthority = new X509Certificate2(AdapterEnvironment.DataFile("provider.pfx"), AdapterEnvironment.Password);
            string testAuthorityFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestMedicareRoot.cer");
            File.WriteAllBytes(testAuthorityFile, testAuthority.Export(X509ContentType.Cert));
            var root = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            root.Open(OpenFlags.ReadWrite);
            root.Remove(testAuthority);
            root.Close();

            string certificates = Path.Combine(_folder, @"C:\dorvafen\certificate");
            Directory.CreateDirectory(certificates);
            File.Copy(AdapterEnvironment.DataFile("gateway.pfx"), Path.Combine(certificates, "gateway.pfx"));
            File.WriteAllText(Path.Combine(certificates, "password.txt"), AdapterEnvironment.Password);
            var config = Config();
            // The thumbprint is emptied, so the value found afterwards can only have come from
            // installing the gateway certificate.
            config.SelectSingleNode("//certificateInformation/certificates/add/@thumbprint").Value = "";
            config.Save(_config);

            try
            {
                // Install mode ends with exit code 2 on this path.
                Assert.Equal(2, RunTool("-au"));
            }
            finally
            {
                File.Delete(testAuthorityFile);
            }

            Assert.Equal(_environment.GatewayThumbprint, Config().SelectSingleNode("//certificateInformation/certificates/add/@thumbprint").Value);
            // The password file is deleted once it has been used.
            Assert.False(File.Exists(Path.Combine(certificates, "password.txt")));
            root.Open(OpenFlags.ReadOnly);
            // No match for the authority's thumbprint shows it was not made a trusted root.
            Assert.Empty(root.Certificates.Find(X509FindType.FindByThumbprint, testAuthority.Thumbprint, false));
            root.Close();
        }

        [Fact]
        public void RestartStartsAServiceThatIsStopped()
        {
            const string name = "Dorvafen Standard Adapter Service";
            // The service binaries are copied into the test folder, so the service created next
            // points at an executable there.
            AdapterEnvironment.CopyBinaries(_folder);
            var create = Process.Start(new ProcessStartInfo("mono", "ServiceControl.exe create \"" + name + "\" Dorvafen.DrabeNoAdapter.StandardAdapter.exe") { UseShellExecute = false, WorkingDirectory = _folder });
            create.WaitForExit();
            try
            {
                // RestartService on a service that is stopped must start it.
                ServiceManager.RestartService(name, 30000);

                Assert.Equal("Running", ServiceManager.ServiceStatus(name, 0).ToString());
                ServiceManager.StopService(name, 30000);
            }
            finally
            {
                // Deleting the service's registry key unregisters it, so the constructor check in
                // later tests still passes; false means no error is raised if the key is already
                // gone.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\" + name, false);
            }
        }

        [Fact]
        public void UpgradeModeMigratesTheBackupsSections()
        {
            string backupFolder = Path.Combine(_folder, @"C:\Dorvafen\upgradebk\");
            Directory.CreateDirectory(backupFolder);
            var backup = Config();
            // Three values in the backup differ from the current config, so each can only reach it
            // through migration.
            backup.SelectSingleNode("//validServiceProviders/add/@entityID").Value = "77777";
            // An outdated provider type that migration must rewrite rather than copy.
            backup.SelectSingleNode("//storeAndForward/providers/add/@type").Value = "Old.StoreAndForwardFileProvider, Dorvafen.DrabeNoAdapter";
            backup.SelectSingleNode("//appSettings/add[@key='StoreAndForward.MessageTypeExceptions']/@value").Value = "ADM007";
            string backupFile = Path.Combine(backupFolder, "Dorvafen.DrabeNoAdapter.StandardAdapter.exe.config");
            backup.Save(backupFile);

            // Upgrade mode reads the backup folder and also exits with 2.
            Assert.Equal(2, RunTool("-u"));

            var migrated = Config();
            Assert.Equal("77777", migrated.SelectSingleNode("//validServiceProviders/add/@entityID").Value);
            // The provider type is replaced with the current one instead of being copied from the
            // backup.
            Assert.Equal("dorvaFen.Adapter.StandardAdapter.StoreAndForward.StoreAndForwardFileProvider, Dorvafen.DrabeNoAdapter.StandardAdapter", migrated.SelectSingleNode("//storeAndForward/providers/add/@type").Value);
            Assert.Equal("ADM007", migrated.SelectSingleNode("//appSettings/add[@key='StoreAndForward.MessageTypeExceptions']/@value").Value);
            // After migrating, the backup itself is kept with a .bak suffix.
            Assert.True(File.Exists(backupFile + ".bak"));
        }
    }
}
