/*
 * Looks up a certificate by thumbprint through a PsiCertificateManager opened on the given store
 * path and password.
 */
using System.Security.Cryptography.X509Certificates;

namespace dorvaFen.Adapter.Common.PKIStore
{
    internal static class PKICertificateManager
    {
        internal static X509Certificate2 GetCertificateFromPKIStore(string thumbprint, string storePath, string storePassword)
        {
            using (PsiCertificateManager psiCertificateManager = new PsiCertificateManager(storePath, storePassword))
            {
                // The using block disposes the manager as soon as this call returns, even if the
                // lookup throws.
                return psiCertificateManager.FindPsiCertificateByThumbprint(thumbprint, "password");
            }
        }
    }
}
