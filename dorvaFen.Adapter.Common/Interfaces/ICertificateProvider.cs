using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace dorvaFen.Adapter.Common.Interfaces
{
    public interface ICertificateProvider
    {
        X509Certificate2 GetEntityCertificate(string entityId);
        /// <summary>
        /// Retrieves the Public Encryption certificate in use by the service provier
        /// </summary>
        CertificateInfo GetDefaultEncryptionCertificate();
        /// <summary>
        /// Keys are strings, so each entry maps one key to its certificate.
        /// </summary>
        Dictionary<string, X509Certificate2> GetSupportedEncrytionCertificates();
    }
}
