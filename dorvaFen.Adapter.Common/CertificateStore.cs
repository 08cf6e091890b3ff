/*
 * Loads every configured encryption certificate and every service-provider signing certificate
 * once, at construction, into one in-memory list, and answers lookups against that list.
 * Encryption entries come from the certification section and are always fetched from the Windows
 * store. Signing entries come from the service-provider section and are fetched either from a PKI
 * store or from the Windows store, depending on the configured store type. Each lookup filters the
 * list by the encryption flag plus an identifier or the default flag, and throws unless exactly
 * one entry matches. The encryption dictionary is built lazily from the same list on first
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Dorvafen.DrabeNo.DataContracts.CertificateInformation;
using Dorvafen.DrabeNo.DataContracts.ServiceProviderInformation;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Common.Interfaces;

namespace dorvaFen.Adapter.Common
{
    /// <summary>
    /// This class provides certificates to the messaging subsystem, for message signing or encryption
    /// </summary>
    public class CertificateStore : ICertificateProvider
    {
        /// <summary>
        /// Certificates are loaded only here, so configuration changes made after construction are
        /// not seen. Any failure, including a certificate absent from its store, is logged and then
        /// rethrown wrapped in a general exception that points at the adapter config.
        /// </summary>
        public CertificateStore()
        {
            try
            {
                LoadCertificates();
            }
            catch (Exception exc)
            {
                LogHelper.WriteException(exc, "Error constructing certificate store.");
                throw new Exception("error initialise Certificate Store.  Check adapter config file for correct certification configuration. ",exc);
            }
        }
        /// <summary>
        /// Built on the first call to GetSupportedEncrytionCertificates and reused afterwards, so
        /// it reflects the cache as it stood at that moment.
        /// </summary>
        private Dictionary<string, X509Certificate2> _certDict;
        /// <summary>
        /// Holds both encryption and signing entries, told apart only by IsForEncryption;
        /// encryption entries are added before signing entries.
        /// </summary>
        private List<CertificateInfo> _certCache = new List<CertificateInfo>();

        /// <summary>
        /// Gets the certificate of a certain entity (where an entity is an e-prescriber message source)
        /// </summary>
        public X509Certificate2 GetEntityCertificate(string entityId)
        {
            // Encryption entries are excluded, so an encryption identifier equal to an entity id
            // does not collide with it.
            var certsList = _certCache.Where(i => i.Identifier == entityId && !i.IsForEncryption).ToList();
            // No match (an unknown entity) and duplicates (two providers configured with the same
            // EntityID give a count of 2) both throw, with the count in the message.
            if (certsList.Count != 1)
            {
                throw new Exception(string.Format("unexpected cert count in cache ({0}) for entity id {1}", certsList.Count, entityId));
            }
            return certsList[0].Certificate;
        }

        /// <summary>
        /// Gets the default entity certificate (the adapter identifies itself as this entity)
        /// </summary>
        public X509Certificate2 GetDefaultEntityCertificate()
        {
            // Exactly one signing entry must be marked default; GetDefaultEntity uses the same
            // filter, so both succeed or fail together.
            var certsList = _certCache.Where(i => (!i.IsForEncryption) && i.IsDefault).ToList();
            if (certsList.Count != 1)
            {
                throw new Exception(string.Format("unexpected isdefault provider cert count in cache ({0}) ", certsList.Count));
            }
            return certsList[0].Certificate;
        }

        /// <summary>
        /// Gets the identifier of the default entity.
        /// </summary>
        public string GetDefaultEntity()
        {
            var certsList = _certCache.Where(i => (!i.IsForEncryption) && i.IsDefault).ToList();
            if (certsList.Count != 1)
            {
                throw new Exception(string.Format("unexpected isdefault provider cert count in cache ({0}) ", certsList.Count));
            }
            return certsList[0].Identifier;
        }

        /// <summary>
        /// Gets the default encryption certificate.
        /// </summary>
        public CertificateInfo GetDefaultEncryptionCertificate()
        {
            var certsList = _certCache.Where(i => i.IsForEncryption && i.IsDefault).ToList();
            if (certsList.Count != 1)
            {
                throw new Exception(string.Format("unexpected isdefault encryption cert count in cache ({0}) ", certsList.Count));
            }
            // The whole cache entry is returned, so callers get the identifier and thumbprint
            // along with the certificate.
            return certsList[0];
        }

        /// <summary>
        /// Gets a collection of identified certificates, that are supported encryption certificate, being, intended for encryption of 
        /// messages.
        /// Each item in the collection is keyed on the identifier of the certificate
        /// </summary>
        public Dictionary<string, X509Certificate2> GetSupportedEncrytionCertificates()
        {
            if (_certDict == null)
            {
                _certDict = new Dictionary<string, X509Certificate2>();
                foreach (var certInfo in _certCache.Where((c) => c.IsForEncryption))
                {
                    // When two encryption entries share an identifier, the first one loaded is
                    // kept and later ones are skipped rather than overwriting it or throwing.
                    if (!_certDict.ContainsKey(certInfo.Identifier))
                    {
                        _certDict[certInfo.Identifier] = certInfo.Certificate;
                    }
                }
            }

            // The same dictionary instance is returned on every call, so a change made to it by
            // one caller is seen by later callers.
            return _certDict;

        }

        #region utility methods

        private void LoadCertificates()
        {
            // 1a) load the encryption certificates
            var certInfoConfig = AdapterConfigLoader.GetCertificationInformationSection();
            var certInfoStore = certInfoConfig.Certificates.GetEnumerator();
            // Clearing first means a repeated load replaces the list rather than appending to it.
            _certCache.Clear();

            while (certInfoStore.MoveNext())
            {
                var ce = (CertificateInformationConfigurationElement)certInfoStore.Current;
                var certInfo = new CertificateInformation(ce);
                var cert = GetCertificateFromWindowsStore(certInfo.Thumbprint, certInfoConfig.StoreName, certInfoConfig.StoreLocation);
                if (cert == null)
                {
                    // A thumbprint with no matching certificate stops the whole load, so one bad
                    // entry prevents the store from being constructed.
                    throw new ApplicationException(string.Format(ErrorMessages.E99028, certInfo.Thumbprint));
                }
                CertificateInfo cachedCertInfo = new CertificateInfo();
                cachedCertInfo.Certificate = cert;
                // Encryption entries are identified by the element's Version value, which becomes
                // the key in GetSupportedEncrytionCertificates.
                cachedCertInfo.Identifier = ce.Version;
                cachedCertInfo.IsDefault = ce.IsDefault;
                cachedCertInfo.IsForEncryption = true;
                cachedCertInfo.ThumbPrint = ce.Thumbprint;
                _certCache.Add(cachedCertInfo);
            }

            // 1b) load the signing certificates of the service providers
            var spConfig = AdapterConfigLoader.GetServiceProviderInformationSection();
            var csEnumerator = spConfig.ValidServiceProviders.GetEnumerator();
            while (csEnumerator.MoveNext())
            {
                var cse = (ServiceProviderIdentityElement)csEnumerator.Current;
                X509Certificate2 cert;
                // PKIStore reads from the store at StorePath, opened with StorePassword; any other
                // store type falls back to the Windows store, with the name and location enums
                // passed as their string names.
                if (spConfig.DefaultStoreType == StoreType.PKIStore)
                {
                    LogHelper.WriteInfo("getting certificate from PKI");
                    cert = CertificateHelper.GetPKICertificate(cse.Thumbprint, spConfig.StorePath, spConfig.StorePassword);
                }
                else
                {
                    LogHelper.WriteInfo("getting certificate from Windows store");
                    cert = GetCertificateFromWindowsStore(cse.Thumbprint, spConfig.DefaultStoreName.ToString(), spConfig.DefaultStoreLocation.ToString());
                }
                if (cert == null)
                {
                    throw new ApplicationException(string.Format(ErrorMessages.E99028, cse.Thumbprint));
                }

                CertificateInfo cachedCertInfo = new CertificateInfo();
                cachedCertInfo.Certificate = cert;
                cachedCertInfo.Identifier = cse.EntityID;
                cachedCertInfo.IsDefault = cse.IsDefault;
                cachedCertInfo.IsForEncryption = false;
                cachedCertInfo.ThumbPrint = cse.Thumbprint;
                _certCache.Add(cachedCertInfo);
            }

        }

        /// <summary>
        /// Fetches the certificate from Windows store.
        /// </summary>
        /// <param name="thumbprint">The thumbprint.</param>
        /// <param name="storeName">the Name of the store.</param>
        /// <param name="storeLocation">The location of the store.</param>
        protected virtual X509Certificate2 GetCertificateFromWindowsStore(string thumbprint, string storeName, string storeLocation)
        {
            // Virtual so a subclass can supply certificates another way; it serves all encryption
            // entries, and signing entries whenever the store type is not PKIStore.
            return CertificateHelper.GetCertificateFromWindowsStore(thumbprint, storeName, storeLocation);
        }
        #endregion
    }

    #region Support classes

    public class CertificateInfo
    {
        public bool IsForEncryption { get; set; }
        public bool IsDefault { get; set; }
        public string Identifier { get; set; }
        public string ThumbPrint { get; set; }
        public X509Certificate2 Certificate { get; set; }
    }
    #endregion

}
