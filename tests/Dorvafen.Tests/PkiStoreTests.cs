/*
 * Tests that PsiCertificateManager opens the provider's PKCS#12 file with the shared password,
 * finds the provider certificate by thumbprint in several spellings and by subject, and lists it.
 * A wrong password gives an unauthenticated manager that lists and finds nothing, while an
 * unreadable file makes listing and finding throw. The last test points the adapter
 * configuration's identity section at the same file and reloads it. It then checks that
 * CertificateStore returns the certificate with its private key, and restores the original
 * configuration afterwards.
 */
using System.Linq;
using System.Xml;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.PKIStore;
using Xunit;

namespace Dorvafen.Tests
{
    /// <summary>
    /// The PKI store through PsiCertificateManager, on the PsiCore stand-in; the test provider's
    /// PKCS#12 file serves as the store, protected by its password.
    /// </summary>
    [Collection("Adapter")]
    public class PkiStoreTests
    {
        private readonly AdapterEnvironment _environment;
        private readonly string _store = AdapterEnvironment.DataFile("provider.pfx");

        public PkiStoreTests(AdapterEnvironment environment)
        {
            _environment = environment;
        }

        [Fact]
        public void ConnectedStoreFindsByThumbprintWithItsKeyAndListsValidCertificates()
        {
            string thumbprint = _environment.ProviderThumbprint;
            // Splits the 40-character thumbprint into 20 two-character pairs joined by colons, so
            // "AB12…" becomes "AB:12:…". A thumbprint of any other length would make Substring
            // throw.
            string colons = string.Join(":", Enumerable.Range(0, 20).Select(i => thumbprint.Substring(i * 2, 2)));
            using (var manager = new PsiCertificateManager(_store, AdapterEnvironment.Password))
            {
                Assert.True(manager.IsAuthenticated);
                // Both the lowercase and the colon-separated spelling must resolve to the
                // certificate whose Thumbprint matches the original form, so the lookup has to
                // normalise case and separators.
                foreach (string print in new[] { thumbprint.ToLower(), colons })
                {
                    var certificate = manager.FindPsiCertificateByThumbprint(print);
                    Assert.Equal(thumbprint, certificate.Thumbprint);
                    Assert.True(certificate.HasPrivateKey);
                }
                // A well-formed thumbprint that matches nothing gives null, not an exception.
                Assert.Null(manager.FindPsiCertificateByThumbprint(new string('0', 40)));
                Assert.Equal(thumbprint, manager.FindPsiCertificateBySubject("Dorvafen Test Provider").Thumbprint);
                // The store holds exactly one valid certificate, the provider's.
                Assert.Equal(new[] { thumbprint }, manager.ListPsiCertificates().Select(c => c.Thumbprint));
            }
        }

        [Fact]
        public void WrongPasswordLeavesTheStoreUnconnectedAndListsNothing()
        {
            using (var manager = new PsiCertificateManager(_store, "wrong"))
            {
                // A wrong password does not throw in the constructor or in the lookups; it only
                // leaves the manager unauthenticated.
                Assert.False(manager.IsAuthenticated);
                Assert.Empty(manager.ListPsiCertificates());
                Assert.Null(manager.FindPsiCertificateByThumbprint(_environment.ProviderThumbprint));
            }
        }

        [Fact]
        public void StoreThatCannotBeReadFailsInsteadOfListingNothing()
        {
            // Unlike a wrong password, a file that cannot be read makes ListPsiCertificates and
            // FindPsiCertificateByThumbprint throw ApplicationException. The constructor itself
            // still succeeds.
            using (var manager = new PsiCertificateManager(AdapterEnvironment.DataFile("missing.p12"), AdapterEnvironment.Password))
            {
                Assert.Throws<System.ApplicationException>(() => manager.ListPsiCertificates());
                Assert.Throws<System.ApplicationException>(() => manager.FindPsiCertificateByThumbprint(_environment.ProviderThumbprint));
            }
        }

        [Fact]
        public void AdapterReadsProviderCertificatesFromThePkiStore()
        {
            var config = new XmlDocument();
            config.Load(_environment.ConfigPath);
            // The cast assumes the configuration contains this element; if it did not,
            // SetAttribute would be called on null.
            var identity = (XmlElement)config.SelectSingleNode("//serviceProviderIdentityInformation");
            identity.SetAttribute("storeType", "PKIStore");
            identity.SetAttribute("storePath", _store);
            identity.SetAttribute("storePassword", AdapterEnvironment.Password);
            // Writes to a sibling ".pki" file so the shared configuration file stays unchanged for
            // other tests.
            string pkiConfig = _environment.ConfigPath + ".pki";
            config.Save(pkiConfig);
            AdapterConfigLoader.ReloadConfigFile(pkiConfig);
            try
            {
                var certificate = new CertificateStore().GetEntityCertificate(AdapterEnvironment.EntityId);

                Assert.Equal(_environment.ProviderThumbprint, certificate.Thumbprint);
                Assert.True(certificate.HasPrivateKey);
            }
            finally
            {
                // The reload changes process-wide configuration, so the original file is reloaded
                // even when an assertion fails.
                AdapterConfigLoader.ReloadConfigFile(_environment.ConfigPath);
            }
        }
    }
}
