using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace dorvaFen.Adapter.Common.Helpers
{
    /// <summary>
    /// The CertificateHelper class.
    /// </summary>
    public static class CertificateHelper
    {
        public enum CertificateStoreType
        {
            WindowsStore,
            PKIStore,
        }
        /// <summary>
        /// Gets the certificate thumbprint.
        /// </summary>
        internal static string CertificateThumbprint
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the certificate from Windows store.
        /// </summary>
        /// <param name="thumbprint">The thumbprint.</param>
        /// <returns>The X509Certificate2.</returns>
        public static X509Certificate2 GetCertificateFromWindowsStore(string thumbprint)
        {
            return GetCertificateFromWindowsStore(thumbprint, "TrustedPeople", "LocalMachine");
        }
        /// <summary>
        /// The GetCertificateFromWindowsStore method.
        /// </summary>
        /// <param name="thumbprint">The thumbprint parameter.</param>
        /// <returns>The X509Certificate2.</returns>
        public static X509Certificate2 GetCertificateFromWindowsStore(string thumbprint, string storeName, string storeLocation)
        {
            X509Store store = null;
            thumbprint = thumbprint.Replace(" ", "").Replace(":", "");
            try
            {
                store = GetCertificateStore(storeName, storeLocation);
                store.Open(OpenFlags.ReadOnly);

                X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

                if (certs.Count == 1)
                {
                    return certs[0];
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                if (store != null)
                {
                    store.Close();
                }
            }
        }

        /// <summary>
        /// Gets the private certificates from Windows store.
        /// </summary>
        /// <returns>The X509Certificate2Collection.</returns>
        public static X509Certificate2Collection GetPrivateCertificatesFromWindowsStore()
        {
            X509Store store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            // A copy, because Mono empties the store's own collection when the store closes.
            X509Certificate2Collection certificates = new X509Certificate2Collection(store.Certificates);
            store.Close();

            X509Certificate2Collection orderCerts = new X509Certificate2Collection();
            // sort the collection from newest to oldest
            foreach (X509Certificate2 c in certificates)
            {
                if (c.HasPrivateKey)
                {
                    if (orderCerts.Count == 0)
                    {
                        orderCerts.Add(c);
                    }
                    else
                    {
                        int last = orderCerts.Count;
                        X509Certificate2 current = orderCerts[last - 1];
                        // insert in order - because the collection 'certificates' provided by the store is not sorted based on the adding of them to the store
                        if (c.NotAfter < current.NotAfter)
                        {
                            // add to the end of the collection 
                            orderCerts.Add(c);
                        }
                        else
                        {
                            for (int i = 0; i < orderCerts.Count; i++)
                            {
                                if (c.NotAfter >= orderCerts[i].NotAfter)
                                {
                                    // if this next certificate is newer than the current one, insert it in front of the the current one to ensure the newest is at the top!
                                    orderCerts.Insert(i, c);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return orderCerts;
        }

        /// <summary>
        /// The InstallCertificateToWindowsStore method.
        /// </summary>
        /// <param name="certificateFileName">The certificateFileName parameter.</param>
        /// <param name="password">The password parameter.</param>
        /// <returns>The X509Certificate2.</returns>
        public static X509Certificate2 InstallCertificateToWindowsStore(string certificateFileName, string password)
        {
            // This will allow all the Eps certificates to have the proper access
            SetMachineKeyPermissions();

            InstallCACertificates(certificateFileName, password);
            return InstallCertificateToWindowsStore(new X509Certificate2(certificateFileName, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet), password);
        }

        /// <summary>
        /// The InstallCertificateToWindowsStore method.
        /// </summary>
        /// <param name="certificate">The certificateFileName parameter.</param>
        /// <param name="password">The password parameter.</param>
        /// <returns>The X509Certificate2.</returns>
        public static X509Certificate2 InstallCertificateToWindowsStore(X509Certificate2 certificate, string password)
        {
            certificate = InstallCertificateToWindowsStoreByName(certificate, password, StoreName.TrustedPeople);
            InstallCertificateToWindowsStoreByName(certificate, password, StoreName.My);
            return certificate;
        }

        public static X509Certificate2 InstallCertificateToWindowsStoreByName(X509Certificate2 certificate, string password, StoreName storeName)
        {
            // Reacreate the certificate so we have the proper permissions in the store
            certificate = new X509Certificate2(certificate.Export(X509ContentType.Pfx, password), password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            // Import the http listener certificate.
            X509Store store = new X509Store(storeName, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();

            return certificate;
        }

        /// <summary>
        /// The SetMachineKeyPermissions method.
        /// </summary>
        private static void SetMachineKeyPermissions()
        {
            try
            {
                // add permissions to "System" and the Administrators group on Machine keys directory
                DirectoryInfo info = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Microsoft\\Crypto\\RSA\\MachineKeys"));
                DirectorySecurity sec = info.GetAccessControl();

                sec.AddAccessRule(
                    new FileSystemAccessRule(
                        "System",
                        FileSystemRights.AppendData |
                        FileSystemRights.ReadAttributes |
                        FileSystemRights.ReadData |
                        FileSystemRights.ReadExtendedAttributes |
                        FileSystemRights.ReadPermissions |
                        FileSystemRights.WriteAttributes |
                        FileSystemRights.WriteData |
                        FileSystemRights.WriteExtendedAttributes,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow
                        ));

                IdentityReference administratorsSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                sec.AddAccessRule(
                    new FileSystemAccessRule(
                        administratorsSid,
                        FileSystemRights.AppendData |
                        FileSystemRights.ReadAttributes |
                        FileSystemRights.ReadData |
                        FileSystemRights.ReadExtendedAttributes |
                        FileSystemRights.ReadPermissions |
                        FileSystemRights.WriteAttributes |
                        FileSystemRights.WriteData |
                        FileSystemRights.WriteExtendedAttributes,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow
                        ));

                 info.SetAccessControl(sec);
            }
            catch (Exception ex)
            {
                LogHelper.WriteError("Error granting permission to Machine Keys directory. " + ex.Message + ". " + ex.StackTrace);
            }
        }

        /// <summary>
        /// The InstallPublicCertificate method.
        /// </summary>
        /// <param name="storeName">The certificateFileName parameter.</param>
        /// <param name="certificateFileName">The certificateFileName parameter.</param>
        public static void InstallPublicCertificate(int storeName, string certificateFileName)
        {
            X509Store store = new X509Store((StoreName)storeName, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            X509Certificate2 certificate = new X509Certificate2(certificateFileName);
            store.Add(certificate);
            store.Close();
        }

        /// <summary>
        /// The InstallCACertifications method.
        /// </summary>
        /// <param name="certificateFileName">The certificateFileName parameter.</param>
        /// <param name="password">The password parameter.</param>
        public static void InstallCACertificates(string certificateFileName, string password)
        {
            // Import any CA certificates for the adapter
            X509Certificate2Collection caCerts = new X509Certificate2Collection();
            caCerts.Import(certificateFileName, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            foreach (var caCert in caCerts)
            {
                if (!caCert.HasPrivateKey)
                {
                    store.Add(caCert);
                }
            }
            store.Close();
        }

        /// <summary>
        /// The GetCertificateStore method.
        /// </summary>
        /// <param name="storeName">The storeName parameter.</param>
        /// <returns>A new X509Store.</returns>
        public static X509Store GetCertificateStore(string storeName, string storeLocation)
        {
            var store = (StoreName)Enum.Parse(typeof(StoreName), storeName);
            var loc = (StoreLocation)Enum.Parse(typeof(StoreLocation), storeLocation);
            return new X509Store(store, loc);
        }

        public static X509Certificate2[] GetPKICertificates(string pkistorelocation, string pkistorepassword)
        {
            using (var psiManager = new PKIStore.PsiCertificateManager(pkistorelocation, pkistorepassword))
            {
                return psiManager.ListPsiCertificates();
            }
        }

        /// <summary>
        /// The GetPKICertificate method.
        /// </summary>
        /// <param name="thumbprint">The thumbprint parameter.</param>
        /// <param name="pkistorelocation">The PKI store location.</param>
        /// <param name="pkistorepassword">The PKI store password.</param>
        /// <returns>The X509Certificate2.</returns>
        public static X509Certificate2 GetPKICertificate(string thumbprint, string pkistorelocation, string pkistorepassword)
        {
            thumbprint = thumbprint.Replace(" ", "").Replace(":", "");
            using (var psiManager = new PKIStore.PsiCertificateManager(pkistorelocation, pkistorepassword))
            {
                return psiManager.FindPsiCertificateByThumbprint(thumbprint, "password");
            }
        }
    }
}
