/*
 * Holds label strings naming certificate attributes: SHA-1 fingerprint, subject and issuer.
 */
using System.Security.Cryptography.X509Certificates;

namespace dorvaFen.Adapter.Common.PKIStore
{
    struct PsiCertificateAttribute
    {
        internal const string SHA1Fingerprint = "SHA-1 Fingerprint";
        internal const string Subject = "Subject";
        internal const string Issuer = "Issuer";
    }
}
