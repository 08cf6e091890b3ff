/*
 * Builds a WCF ChannelFactory from a named endpoint configuration, attaches the client certificate
 * when one is given, and logs the binding, the certificate thumbprint and the endpoint address.
 * Any failure while building it is logged and then rethrown unchanged.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.Comms
{
    public class CommsFactory
    {
        /// <summary>
        /// The factory is returned in its Created state; callers must Open it before creating
        /// channels.
        /// </summary>
        public static ChannelFactory<T> CreateFactory<T>(string bindingName, X509Certificate2 cert)
        {
            ChannelFactory<T> factory;
            try
            {
                factory = new ChannelFactory<T>(bindingName);
                if (factory.Credentials != null)
                {
                    if (cert != null)
                    {
                        factory.Credentials.ClientCertificate.Certificate = cert;
                    }
                }

                LogHelper.WriteInfo(@"Channelfactory created using " + bindingName + " with " + (cert == null ? "no cert" : cert.Thumbprint));

                LogHelper.WriteInfo(@"Channelfactory is using "+factory.Endpoint.Address);

            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
                throw;
            }
            return factory;
        }
    }
}
