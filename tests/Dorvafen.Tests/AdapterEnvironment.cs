using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;
using Dorvafen.Gateway.Stub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorvafen.Tests
{
    /// <summary>
    /// The name must match the Collection attribute on the test classes; xUnit then builds
    /// AdapterEnvironment once and passes the same instance to each of their constructors.
    /// </summary>
    [CollectionDefinition("Adapter")]
    public class AdapterCollection : ICollectionFixture<AdapterEnvironment>
    {
    }

    /// <summary>
    /// One adapter installation for the whole run: the test certificates in LocalMachine with
    /// their keys, the adapter's shipped config with this run's values, and the gateway stand-in.
    /// </summary>
    public sealed class AdapterEnvironment : IDisposable
    {
        public const string EntityId = "12345";
        public const string HealthIdCode = "2";
        public const string Password = "test";

        public AdapterEnvironment()
        {
            // The "N" format gives 32 hex digits without dashes, so each run gets its own folder,
            // and config, message stores and debug files of earlier runs cannot collide with this
            // one.
            Root = Path.Combine(Path.GetTempPath(), "dorvafen-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // The certificates are installed before the config is written because their
            // thumbprints go into it.
            GatewayThumbprint = InstallCertificate("gateway.pfx");
            ProviderThumbprint = InstallCertificate("provider.pfx");

            ConfigPath = Path.Combine(Root, "Dorvafen.DrabeNoAdapter.StandardAdapter.exe.config");
            var config = new XmlDocument();
            // DataFile resolves names under the data folder of the binaries, so "../" reads the
            // shipped config that sits beside the test binaries themselves.
            config.Load(DataFile("../Dorvafen.DrabeNoAdapter.StandardAdapter.exe.config"));
            // Only the first certificates/add entry receives the gateway thumbprint; if the
            // shipped config lacks that attribute, SelectSingleNode gives null and setting Value
            // throws.
            config.SelectSingleNode("//certificateInformation/certificates/add/@thumbprint").Value = GatewayThumbprint;
            var providers = config.SelectSingleNode("//validServiceProviders");
            var provider = config.CreateElement("add");
            provider.SetAttribute("entityID", EntityId);
            provider.SetAttribute("certificateThumbprint", ProviderThumbprint);
            provider.SetAttribute("isDefault", "true");
            // The provider's own health code is "2" and "1" is the only other supported one; the
            // SCID test relies on this pair, expecting "3" to give null.
            provider.SetAttribute("healthIdentityCode", HealthIdCode);
            provider.SetAttribute("supportedHealthIdentityCodes", "1");
            providers.AppendChild(provider);
            config.SelectSingleNode("//storeAndForward/providers/add/@messageStorePath").Value = Path.Combine(Root, "StoreAndForward");
            config.SelectSingleNode("//storeAndForward/providers/add/@intervalInSeconds").Value = "1";
            // The file must be on disk before SetAppSetting, which loads ConfigPath from disk and
            // then reloads it into the adapter.
            config.Save(ConfigPath);
            SetAppSetting("MessageDebug.Location", Path.Combine(Root, "MessageDebug"));

            // The gateway opens last because Program.Open looks up its encryption certificate by
            // the thumbprint installed above.
            StartGateway();
        }

        public string Root { get; private set; }
        public string ConfigPath { get; private set; }
        public string GatewayThumbprint { get; private set; }
        public string ProviderThumbprint { get; private set; }
        public GatewayService Gateway { get; private set; }
        private ServiceHost _gatewayHost;

        public static string DataFile(string name)
        {
            // Paths are built from the binaries' folder, not from the current directory, which one
            // test changes while it runs.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        /// <summary>
        /// Copies the adapter's and the tool's binaries into a folder, as an install does.
        /// </summary>
        public static void CopyBinaries(string folder)
        {
            // EndsWith is case-sensitive, so a file with an upper-case extension is not copied;
            // the overwrite flag lets repeated calls replace earlier copies.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || f.EndsWith(".so") || f.EndsWith(".exe")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }
        }

        public void StartGateway()
        {
            if (_gatewayHost == null)
            {
                // After StopGateway this creates a new GatewayService with empty dictionaries, but
                // it reuses the same Gateway folder, so SCIDs stored earlier still count as
                // duplicates.
                _gatewayHost = Program.Open(GatewayThumbprint, Path.Combine(Root, "Gateway"));
                // SingletonInstance is the object passed to the ServiceHost, which lets tests read
                // the gateway's dictionaries and store path directly.
                Gateway = (GatewayService)_gatewayHost.SingletonInstance;
            }
        }

        /// <summary>
        /// Starts the store-and-forward service host once for the run, as its service does.
        /// </summary>
        public void StartStoreAndForward()
        {
            if (_storeAndForwardHost == null)
            {
                _storeAndForwardHost = new dorvaFen.Adapter.StandardAdapter.StoreAndForwardServiceHost();
                _storeAndForwardHost.StartDebug();
            }
        }

        private dorvaFen.Adapter.StandardAdapter.StoreAndForwardServiceHost _storeAndForwardHost;

        public void StopGateway()
        {
            if (_gatewayHost != null)
            {
                _gatewayHost.Close();
                // Clearing the field is what lets the next StartGateway open a fresh host.
                _gatewayHost = null;
            }
        }

        /// <summary>
        /// Sets (or, with null, removes) an appSetting in the adapter's config and reloads it.
        /// </summary>
        public void SetAppSetting(string key, string value)
        {
            var config = new XmlDocument();
            config.Load(ConfigPath);
            // The key is placed in the XPath as is, so a key containing a single quote would break
            // the query.
            var node = (XmlElement)config.SelectSingleNode("//appSettings/add[@key='" + key + "']");
            if (value == null)
            {
                node?.ParentNode.RemoveChild(node);
            }
            else
            {
                if (node == null)
                {
                    node = config.CreateElement("add");
                    node.SetAttribute("key", key);
                    // New entries are appended to the first appSettings element; a config without
                    // one makes this call throw on null.
                    config.SelectSingleNode("//appSettings").AppendChild(node);
                }
                node.SetAttribute("value", value);
            }
            config.Save(ConfigPath);
            // Reloading lets the adapter already running in this process pick up the change, for
            // example MessageDebug.Enabled set to "true", without a restart.
            AdapterConfigLoader.ReloadConfigFile(ConfigPath);
        }

        /// <summary>
        /// Installs a test pfx the way the program does, and lets Mono keep its private key
        /// (its X509Store keeps certificates only).
        /// </summary>
        private static string InstallCertificate(string pfx)
        {
            string path = DataFile(pfx);
            string thumbprint = CertificateHelper.InstallCertificateToWindowsStore(path, Password).Thumbprint;
            // The Mono.Runtime type exists only under Mono, so the key import runs only there.
            if (Type.GetType("Mono.Runtime") != null)
            {
                var certmgr = Process.Start(new ProcessStartInfo("certmgr", "-importKey -c -m -p " + Password + " My \"" + path + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                // The output is read to the end before WaitForExit so that a full output pipe
                // cannot leave certmgr blocked.
                certmgr.StandardOutput.ReadToEnd();
                certmgr.WaitForExit();
            }
            return thumbprint;
        }

        public void Dispose()
        {
            // Only the gateway host is closed; the installed certificates and the temp root are
            // left in place.
            StopGateway();
        }
    }
}
