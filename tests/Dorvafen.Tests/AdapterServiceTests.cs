using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Comms.Helpers;
using dorvaFen.Adapter.StandardAdapter;
using Dorvafen.DrabeNo.DataContracts;
using Dorvafen.DrabeNoAdapter;
using Xunit;

namespace Dorvafen.Tests
{
    /// <summary>
    /// The adapter as its service host starts it, called over WCF as prescribing software calls it,
    /// with the gateway stand-in in this process.
    /// </summary>
    [Collection("Adapter")]
    public class AdapterServiceTests : IDisposable
    {
        private readonly AdapterEnvironment _environment;
        private readonly AdapterServiceHost _serviceHost = new AdapterServiceHost();
        /// <summary>
        /// The endpoint named "Adapter" is read from the test assembly's own configuration.
        /// </summary>
        private readonly ChannelFactory<IDrabeNoAdapterOutbound> _factory = new ChannelFactory<IDrabeNoAdapterOutbound>("Adapter");
        private readonly IDrabeNoAdapterOutbound _adapter;

        public AdapterServiceTests(AdapterEnvironment environment)
        {
            _environment = environment;
            // This reopens a gateway that an earlier test may have stopped; when it is already
            // open, the call does nothing.
            _environment.StartGateway();
            _serviceHost.StartDebug();
            _adapter = _factory.CreateChannel();
        }

        public void Dispose()
        {
            // Abort ends the channels without the graceful close that Close attempts, so teardown
            // does not throw on a channel left faulted.
            _factory.Abort();
            _serviceHost.Stop();
        }

        [Fact]
        public void StartPingsEachProviderAndThenAuditsItsVersion()
        {
            // The dictionary is cleared first so that an audit recorded under an earlier test's
            // host cannot satisfy the wait below.
            _environment.Gateway.AdapterVersions.Clear();
            // Mono creates the host's singleton service (and so its ping timer) on the first call.
            _adapter.GetAdapterVersion();

            // This polls up to 100 times at 100 ms, about ten seconds, for the background ping and
            // audit to reach the gateway.
            for (int i = 0; i < 100 && !_environment.Gateway.AdapterVersions.ContainsKey(AdapterEnvironment.EntityId); i++)
            {
                Thread.Sleep(100);
            }

            Assert.True(_environment.Gateway.AdapterVersions.ContainsKey(AdapterEnvironment.EntityId));
        }

        [Fact]
        public void StartFailsWhenTheServiceCannotListen()
        {
            // The constructor's host already listens on the configured address, so a second host
            // opening the same address is expected to fail.
            Assert.ThrowsAny<Exception>(() => new AdapterServiceHost().StartDebug());
        }

        [Fact]
        public void GeneratedScidsPassValidationAndUnsupportedHealthCodesGiveNull()
        {
            foreach (string scid in new[] { _adapter.GenerateSCID(), _adapter.GenerateSCIDWithSenderId(AdapterEnvironment.EntityId), _adapter.GenerateSCIDWithHealthIdCode("1"), _adapter.GenerateSCIDWithSenderIdAndHealthIdCode(AdapterEnvironment.EntityId, "1") })
            {
                System.Collections.Generic.List<OperationError> errors;
                Assert.Equal(18, scid.Length);
                // Each SCID is checked with the sender type, the entity, its own health code "2"
                // and the supported set {"1"}, matching the provider entry the environment wrote.
                Assert.True(MessageBuilder.ValidateSCID(scid, "DORVAFEN001", AdapterEnvironment.EntityId, AdapterEnvironment.HealthIdCode, new[] { "1" }, out errors));
            }

            // "3" is neither the provider's own code nor a supported one, so the answer is null
            // rather than a fault. An unknown sender id, by contrast, faults with E99027.
            Assert.Null(_adapter.GenerateSCIDWithHealthIdCode("3"));
            var fault = Assert.Throws<FaultException<ServiceFault>>(() => _adapter.GenerateSCIDWithSenderId("99999"));
            Assert.Equal(ErrorCodes.E99027, fault.Detail.Code);
        }

        [Fact]
        public void SentPrescriptionComesBackDecryptedAndItsScidOnlyOnce()
        {
            _environment.SetAppSetting("MessageDebug.Enabled", "true");
            // The environment only sets MessageDebug.Location, so the folder is created here
            // before the adapter writes into it.
            Directory.CreateDirectory(Path.Combine(_environment.Root, "MessageDebug"));
            string scid = _adapter.GenerateSCID();
            try
            {
                DorvafenAdapterMessage reply = _adapter.SendDorvafenMessage(Messages.Prescription(scid), "DORVAFEN001", Guid.Empty, "GATEWAY");

                var payload = new XmlDocument();
                payload.LoadXml(reply.Payload);
                Assert.Equal("Amoxicillin 500mg capsule", payload.SelectSingleNode("//*[local-name()='Drug']").InnerText);
                Assert.Equal("2026-12-01T09:30:00", payload.SelectSingleNode("//*[local-name()='CreatedDate']").InnerText);
                Assert.True(File.Exists(Path.Combine(_environment.Gateway.MessageStorePath, scid + ".xml")));
                // Exactly one debug copy is expected, named from the sender type and the SCID
                // followed by any suffix.
                Assert.Single(Directory.GetFiles(Path.Combine(_environment.Root, "MessageDebug"), "DORVAFEN001_" + scid + "_*.xml"));
            }
            finally
            {
                // This runs in finally so that a failed assertion does not leave debug writing on
                // for later tests.
                _environment.SetAppSetting("MessageDebug.Enabled", "false");
            }

            // The stored file for this SCID now exists, so the gateway answers GW0001 even through
            // the sender-id overload, and the client sees it as a ServiceFault carrying that code.
            var fault = Assert.Throws<FaultException<ServiceFault>>(() => _adapter.SendDorvafenMessageWithSenderId(Messages.Prescription(scid), "DORVAFEN001", Guid.Empty, AdapterEnvironment.EntityId, "GATEWAY"));
            Assert.Equal(Dorvafen.Gateway.Stub.GatewayService.DuplicateScidCode, fault.Detail.Code);
        }

        [Fact]
        public void ScidOfAnotherEntityIsRefusedBeforeSending()
        {
            string body = "254321BCDFGHJKMNP";
            // A 17-character body plus its checksum character gives a well-formed 18-character
            // SCID that was not generated for this entity.
            string scid = body + MessageBuilder.GetCheckSum(body.ToCharArray());

            var fault = Assert.Throws<FaultException<ServiceFault>>(() => _adapter.SendDorvafenMessage(Messages.Prescription(scid), "DORVAFEN001", Guid.Empty, "GATEWAY"));

            Assert.Equal(ErrorCodes.E99012, fault.Detail.Code);
            // The refusal happens before sending, so the gateway stores no file for this SCID.
            Assert.False(File.Exists(Path.Combine(_environment.Gateway.MessageStorePath, scid + ".xml")));
        }

        [Fact]
        public void PingListsTheAdapterAndEachPartOfTheGateway()
        {
            var results = _adapter.Ping();

            Assert.Equal("SSAdatper - " + AdapterEnvironment.EntityId, results[0].Name);
            Assert.Equal(4, results.Count);
            Assert.All(results, r => Assert.True(r.IsSuccessful));
            // Ping without a sender and PingWithSenderId for the default entity must list the same
            // names in the same order.
            Assert.Equal(results.Select(r => r.Name), _adapter.PingWithSenderId(AdapterEnvironment.EntityId).Select(r => r.Name));
        }

        [Fact]
        public void GatewayAdapterUsesTheBindingItIsGivenAndIsSharedSafely()
        {
            // The appSetting names a binding that does not exist, so four ping entries are
            // expected only if the binding name passed to the constructor is the one used.
            _environment.SetAppSetting("DorvafenAdapter.DorvafenGatewayBindingName", "NoSuchBinding");
            dorvaFen.Adapter.Comms.DirectAdapter adapter;
            try
            {
                adapter = new dorvaFen.Adapter.Comms.DirectAdapter("DorvafenGateway", new CertificateStore(), AdapterEnvironment.EntityId, AdapterEnvironment.HealthIdCode, new string[0], false);
                Assert.Equal(4, adapter.Ping().Count);
            }
            finally
            {
                _environment.SetAppSetting("DorvafenAdapter.DorvafenGatewayBindingName", "DorvafenGateway");
            }

            // The configuration was just reopened. Read it once on this thread, as the service does
            // before its host opens: Mono's System.Configuration fails when two threads are the first
            // to read a freshly opened configuration.
            Action send = () => adapter.SendDorvafenMessage(MessageBuilder.AssembleMessage(Messages.Prescription(adapter.GenerateSCID()), "DORVAFEN001"), "DORVAFEN001", Guid.Empty, "GATEWAY");
            send();

            // Callers sharing the adapter release its channel in turn, so every send succeeds.
            var failures = new System.Collections.Concurrent.ConcurrentBag<Exception>();
            // Four threads each send five times, 20 sends on one shared adapter; exceptions are
            // collected in a bag because an assertion failing on another thread would not fail
            // this test.
            var threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        send();
                    }
                    catch (Exception ex)
                    {
                        failures.Add(ex);
                    }
                }
            })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            // This is checked only after every thread has joined, so all 20 outcomes are in the
            // bag.
            Assert.Empty(failures);
        }

        [Fact]
        public void PingWithTheGatewayDownHasOnlyTheAdapterEntry()
        {
            // The next test's constructor reopens the gateway, so stopping it here does not affect
            // later tests.
            _environment.StopGateway();

            // With the gateway unreachable, only the adapter's own entry remains, rather than
            // three failed gateway entries.
            Assert.Equal(new[] { "SSAdatper - " + AdapterEnvironment.EntityId }, _adapter.Ping().Select(r => r.Name));
        }

        [Fact]
        public void ToolRegistersACertificateWithTheGatewayThroughTheAdapter()
        {
            _environment.SetAppSetting("DorvafenAdapter.MessageTypesForSCIDValidationException", "MDU001, ADM007");
            try
            {
                var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(AdapterEnvironment.DataFile("provider.pfx"), AdapterEnvironment.Password);
                var updater = new Dorvafen.StandardAdapter.Configuration.UI.ClientCertificateUpdater();

                updater.UpdateCertificate(AdapterEnvironment.EntityId, certificate.Thumbprint, Convert.ToBase64String(certificate.RawData));
                Assert.Equal(certificate.Thumbprint, _environment.Gateway.EntityCertificates[AdapterEnvironment.EntityId]);

                var refused = Assert.ThrowsAny<Exception>(() => updater.UpdateCertificate(AdapterEnvironment.EntityId, _environment.GatewayThumbprint, Convert.ToBase64String(certificate.RawData)));
                Assert.Contains(Dorvafen.Gateway.Stub.GatewayService.InvalidCertificateCode, refused.Message);

                // The test form's update (-g): the gateway takes the certificate for one provider, then
                // the services cannot restart here; the config is saved, not rolled back.
                string folder = Path.Combine(_environment.Root, "tool-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                // The form saves into the copy in its current directory, which is the copy checked
                // after it closes.
                File.Copy(_environment.ConfigPath, Path.Combine(folder, Path.GetFileName(_environment.ConfigPath)));
                var config = new XmlDocument();
                config.Load(_environment.ConfigPath);
                // A second provider is cloned from the first into the in-memory config only, so
                // entity 99999 carries the same thumbprint and codes.
                var other = (XmlElement)config.SelectSingleNode("//validServiceProviders/add").CloneNode(true);
                other.SetAttribute("entityID", "99999");
                config.SelectSingleNode("//validServiceProviders").AppendChild(other);
                // Clearing first means the assertion below passes only if the form's update
                // actually reached the gateway.
                _environment.Gateway.EntityCertificates.Clear();
                string current = Environment.CurrentDirectory;
                Environment.CurrentDirectory = folder;
                try
                {
                    using (var form = new Dorvafen.StandardAdapter.Configuration.UI.ServiceTestForm(config, true, certificate, new Dorvafen.StandardAdapter.Configuration.UI.StartupOptions { Autoclose = true }))
                    {
                        form.ShowDialog();
                    }
                }
                finally
                {
                    // The current directory is process-wide, so it is restored even when the form
                    // throws.
                    Environment.CurrentDirectory = current;
                }
                Assert.Equal(certificate.Thumbprint, _environment.Gateway.EntityCertificates[AdapterEnvironment.EntityId]);
                var saved = new XmlDocument();
                saved.Load(Path.Combine(folder, Path.GetFileName(_environment.ConfigPath)));
                // The added provider is present in the saved file, which shows the config was kept
                // and not rolled back after the restart failed.
                Assert.NotNull(saved.SelectSingleNode("//validServiceProviders/add[@entityID='99999']"));
            }
            finally
            {
                // The setting is reset to an empty value rather than removed.
                _environment.SetAppSetting("DorvafenAdapter.MessageTypesForSCIDValidationException", "");
            }
        }

        [Fact]
        public void KeptAliveConnectionIsRepingedAndResetWhenSlow()
        {
            var entity = new EntityInfo { EntityId = AdapterEnvironment.EntityId, Adapter = new dorvaFen.Adapter.Comms.DirectAdapter("DorvafenGateway", new CertificateStore(), AdapterEnvironment.EntityId, AdapterEnvironment.HealthIdCode, new string[0]) };

            entity.ManageConnection();
            // The first ManageConnection is expected to ping at once, so LastPinged falls within
            // the last ten seconds.
            Assert.True((DateTime.Now - entity.LastPinged).TotalSeconds < 10);

            entity.RecordActivity(TimeSpan.FromSeconds(5));
            entity.ManageConnection();
            // A single recorded activity of 5 seconds averages to 5000, which is milliseconds.
            Assert.Equal(5000, entity.GetAverageTimings());

            // A negative persistence makes any kept-alive connection already too old, so the next
            // ManageConnection is expected to reset it and clear the timings to 0.
            _environment.SetAppSetting("Connection.PersistenceInMinutes", "-1");
            try
            {
                entity.ManageConnection();
                Assert.Equal(0, entity.GetAverageTimings());
            }
            finally
            {
                // This restores the value the rest of the run expects.
                _environment.SetAppSetting("Connection.PersistenceInMinutes", "10");
            }
        }

        [Fact]
        public void VersionIsAnswered()
        {
            // The version is the entry assembly's, so the adapter runs here as its service does:
            // its exe under mono-service, beside this run's config (on the shipped port).
            AdapterEnvironment.CopyBinaries(_environment.Root);
            // The environment's config is named for this exe and sits in Root, so the started
            // service reads this run's settings; the quoted name lets the runner accept the spaces
            // in it.
            var start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/mono-service.exe -l:version.lock \"-n:Dorvafen Standard Adapter Service\" Dorvafen.DrabeNoAdapter.StandardAdapter.exe") { UseShellExecute = false, WorkingDirectory = _environment.Root };
            // This binds straight to the shipped port with BasicHttpBinding instead of the test's
            // "Adapter" endpoint, since the spawned process listens there.
            var factory = new ChannelFactory<IDrabeNoAdapterOutbound>(new BasicHttpBinding(), "http://localhost:8731/DorvafenAdapter");
            using (var service = Process.Start(start))
            {
                try
                {
                    AdapterVersion version = null;
                    // Up to 100 tries with 200 ms pauses give the service about 20 seconds to
                    // start; only CommunicationException is retried, and if every try fails,
                    // version stays null and the assertions below throw.
                    for (int i = 0; i < 100 && version == null; i++)
                    {
                        try
                        {
                            version = factory.CreateChannel().GetAdapterVersion();
                        }
                        catch (CommunicationException)
                        {
                            Thread.Sleep(200);
                        }
                    }
                    // The spawned process's entry assembly is the adapter exe, so its name and
                    // version must equal those of the assembly holding AdapterServiceHost.
                    var adapterAssembly = typeof(AdapterServiceHost).Assembly.GetName();

                    Assert.Equal(adapterAssembly.Name, version.AssemblyName);
                    Assert.Equal(adapterAssembly.Version.ToString(), version.VersionNo);
                }
                finally
                {
                    factory.Abort();
                    service.Kill();
                    // Waiting for exit frees the port and the process before the next test runs.
                    service.WaitForExit();
                }
            }
        }
    }
}
