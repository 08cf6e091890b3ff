// Stand-in for the dorvaFen Gateway: hosts GatewayService at the address in its own config until
// it is stopped (Ctrl+C or a signal).
using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using dorvaFen.Adapter.Common.Helpers;

namespace Dorvafen.Gateway.Stub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServiceHost host = Open(ConfigurationManager.AppSettings["Gateway.EncryptionCertificateThumbprint"], ConfigurationManager.AppSettings["Gateway.MessageStorePath"]);
            foreach (var endpoint in host.Description.Endpoints)
            {
                Console.WriteLine("Gateway stand-in listening on {0}", endpoint.Address);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Opens the gateway with the encryption certificate read, with its key, from LocalMachine
        /// TrustedPeople.
        /// </summary>
        public static ServiceHost Open(string encryptionThumbprint, string messageStorePath)
        {
            var certificate = CertificateHelper.GetCertificateFromWindowsStore(encryptionThumbprint ?? string.Empty);
            if (certificate == null)
            {
                Console.WriteLine("Encryption certificate {0} not found in LocalMachine TrustedPeople.", encryptionThumbprint);
            }
            var host = new ServiceHost(new GatewayService(certificate, messageStorePath));
            host.Open();
            return host;
        }
    }
}
