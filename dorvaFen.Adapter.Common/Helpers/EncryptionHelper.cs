/*
 * Encrypts and decrypts the Content of each item under an ePrescription's Items element. Each call
 * creates one random Rijndael session key and IV, wraps both with RSA under an X509 certificate,
 * and stores them in a SessionKey element (Key, IV, CertificateVersion) placed before Content. On
 * encryption, content XML is UTF-8 encoded, gzip-compressed by CompressionHelper, encrypted and
 * Base64 encoded. DecryptMessage reverses those steps, choosing the private-key certificate from a
 * dictionary by the CertificateVersion text written at encryption time. EncryptMessage works on a
 * copy, while DecryptMessage changes and returns the document it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.Common.Helpers
{
    /// <summary>
    /// The EncryptionHelper class.
    /// </summary>
    public class EncryptionHelper
    {
        /// <summary>
        /// The EncryptMessage method.
        /// </summary>
        /// <param name="message">The message parameter.</param>
        /// <param name="certificate">The certificate parameter.</param>
        /// <param name="certVersionString">The version string to mark the encrypted items.</param>
        /// <returns>The XmlDocument.</returns>
        public static XmlDocument EncryptMessage(XmlDocument message, X509Certificate2 certificate, string certVersionString)
        {
            // The finally block forces a full garbage collection after every call, whether it
            // succeeds or throws.
            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                #region Encryption Key
                // RijndaelManaged defaults to a 256-bit key, 128-bit block, CBC mode and PKCS7
                // padding, with a random key and IV generated for the new instance.
                var provider = GetCryptoManager();
                // One encryptor serves every item, so all items in the message carry the same
                // wrapped key and IV.
                ICryptoTransform iCryptoTransform = provider.CreateEncryptor();
                #endregion

                // The 32-byte key and 16-byte IV are wrapped separately. With a 2048-bit RSA
                // certificate each becomes 256 bytes, or 344 Base64 characters.
                string keystring = EncryptSessionKeyItems(provider.Key, certificate);
                string ivstring = EncryptSessionKeyItems(provider.IV, certificate);

                // Reparsing the caller's XML into a new document leaves the input unchanged.
                xmlDocument.LoadXml(message.OuterXml);

                // local-name() ignores namespaces. SelectSingleNode takes only the first matching
                // Items, and if none exists the copy is returned unencrypted.
                XmlNode items = xmlDocument.SelectSingleNode(".//*[local-name()='ePrescription']/*[local-name()='Items']");
                if (items != null)
                {
                    foreach (XmlNode item in items.ChildNodes)
                    {
                        // Content is searched at any depth under the item. An item without Content
                        // is left untouched and gets no SessionKey.
                        XmlNode content = item.SelectSingleNode(".//*[local-name() = 'Content']");

                        MemoryStream ms = new MemoryStream();
                        CryptoStream cs = new CryptoStream(ms, iCryptoTransform, CryptoStreamMode.Write);
                        if (content != null)
                        {
                            // InnerXml, not InnerText, is encrypted, so any markup inside Content
                            // comes back as markup after decryption.
                            byte[] compressedContent = CompressionHelper.Compress(UTF8Encoding.UTF8.GetBytes(content.InnerXml));

                            cs.Write(compressedContent, 0, compressedContent.Length);
                            // FlushFinalBlock pads and writes the last block. For example, 40
                            // compressed bytes become 48 cipher bytes, which encode to 64 Base64
                            // characters.
                            cs.FlushFinalBlock();
                            cs.Close();
                            // MemoryStream.ToArray still returns the data after the stream has
                            // been closed by cs.Close.
                            byte[] contentBytes = ms.ToArray();
                            ms.Close();
                            content.InnerXml = Convert.ToBase64String(contentBytes);
                            // InsertSessionKeyElement looks for Content only as a direct child of
                            // the item and writes the SessionKey only in that case.
                            InsertSessionKeyElement(xmlDocument, item, keystring, ivstring, certVersionString);

                            compressedContent = null;
                            contentBytes = null;
                        }
                    }
                }
                return xmlDocument;
            }
            finally
            {
                System.GC.Collect();
            }
        }

        /// <summary>
        /// The DecryptMessage method.
        /// </summary>
        /// <param name="message">The message parameter.</param>
        /// <param name="loadedCerts">list of the certificates that can be used for decryption, stored by version</param>
        /// <returns>The XmlDocument.</returns>
        public static XmlDocument DecryptMessage(XmlDocument message, Dictionary<string, X509Certificate2> loadedCerts)
        {
            try
            {
                // The same reference is used, so decryption rewrites the caller's document in
                // place.
                XmlDocument decryptedXml = message;

                // Every ePrescription in the document is visited, each through its first Items
                // element.
                XmlNodeList eprescriptions = decryptedXml.SelectNodes(".//*[local-name()='ePrescription']");

                if (eprescriptions != null)
                {
                    if (eprescriptions.Count > 0)
                    {
                        foreach (XmlNode eprescription in eprescriptions)
                        {
                            foreach (XmlNode item in eprescription.SelectSingleNode(".//*[local-name()='Items']").ChildNodes)
                            {
                                XmlNode key = item.SelectSingleNode(".//*[local-name()='SessionKey']/*[local-name()='Key']");
                                XmlNode iv = item.SelectSingleNode(".//*[local-name()='SessionKey']/*[local-name()='IV']");
                                XmlNode version = item.SelectSingleNode(".//*[local-name()='SessionKey']/*[local-name()='CertificateVersion']");
                                // An item without Content was not encrypted and has no session key.
                                if (version == null)
                                    continue;

                                ICryptoTransform transformer = null;
                                // The lookup key is the certVersionString that EncryptMessage
                                // wrote, so the dictionary must hold a certificate under every
                                // version present in the message, or the call throws.
                                if (loadedCerts.ContainsKey(version.InnerText))
                                    transformer = GetDecryptor(key.InnerText, iv.InnerText, loadedCerts[version.InnerText]);
                                else
                                    throw new Exception("loaded certs does not contain entry for version " + version.InnerText);

                                XmlNode content = item.SelectSingleNode(".//*[local-name()='Content']");
                                // The text is the Base64 ciphertext written by EncryptMessage.
                                MemoryStream mx = new MemoryStream(Convert.FromBase64String(content.InnerText));
                                CryptoStream cs = new CryptoStream(mx, transformer, CryptoStreamMode.Read);

                                MemoryStream decrypted = new MemoryStream();
                                // Reading through the CryptoStream decrypts and strips the PKCS7
                                // padding. A wrong key, IV or certificate surfaces here as a
                                // CryptographicException.
                                cs.CopyTo(decrypted);
                                byte[] all = decrypted.ToArray();
                                
                                // The decrypted bytes must be gzip data in the form
                                // CompressionHelper.Compress produces.
                                byte[] bs = CompressionHelper.Decompress(all);
                            
                                // Assigning InnerXml parses the text back into child nodes, so
                                // text that is not well-formed XML throws here.
                                content.InnerXml = UTF8Encoding.UTF8.GetString(bs);
                                all = null;
                                bs = null;
                                mx.Close();
                                cs.Clear();
                            }
                        }
                    }
                }
                return decryptedXml;
            }
            finally
            {
                System.GC.Collect();
            }
        }


        /// <summary>
        /// The GetCryptoManager method.
        /// </summary>
        /// <returns>The crypto manager.</returns>
        private static RijndaelManaged GetCryptoManager()
        {
            // Each new instance carries a freshly generated key and IV.
            return new RijndaelManaged();
        }

        /// <summary>
        /// The GetDecryptor method.
        /// </summary>
        /// <param name="key">The key value.</param>
        /// <param name="iv">The iv value.</param>
        /// <param name="cert">The certificate to use to decrypt with.</param>
        /// <returns>The decryptor.</returns>
        private static ICryptoTransform GetDecryptor(string key, string iv, X509Certificate2 cert)
        {
            RijndaelManaged manager = GetCryptoManager();
            // Key and IV are both unwrapped with the same certificate, which must be the one whose
            // public key wrapped them.
            manager.Key = DecryptSessionKeyItems(key, cert);
            manager.IV = DecryptSessionKeyItems(iv, cert);
            return manager.CreateDecryptor();
        }

        /// <summary>
        /// The DecryptSessionKeyItems method.
        /// </summary>
        /// <param name="item">The item to decrypt.</param>
        /// <param name="cert">The certificate to use to decrypt with.</param>
        /// <returns>The decrypted key.</returns>
        private static byte[] DecryptSessionKeyItems(string item, X509Certificate2 cert)
        {
            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            // The private key is copied by exporting its RSA parameters to XML, so the certificate
            // needs an exportable RSA private key. InstallCertificateToWindowsStore loads
            // certificates with the Exportable flag. The false argument selects PKCS#1 v1.5
            // padding, matching EncryptSessionKeyItems.
            key.FromXmlString(cert.PrivateKey.ToXmlString(true));
            return key.Decrypt(Convert.FromBase64String(item), false);
        }

        /// <summary>
        /// The EncryptSessionKeyItems method.
        /// </summary>
        /// <param name="item">The item parameter.</param>
        /// <param name="certificate">The certificate parameter.</param>
        /// <returns>The encrypted key.</returns>
        private static string EncryptSessionKeyItems(byte[] item, X509Certificate2 certificate)
        {
            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            // Only the public key is needed to wrap. PKCS#1 v1.5 accepts at most the modulus size
            // minus 11 bytes, for example 245 bytes for a 2048-bit key, which is ample for a
            // 32-byte key.
            key.FromXmlString(certificate.PublicKey.Key.ToXmlString(false));
            string enc = Convert.ToBase64String(key.Encrypt(item, false));
            item = null;
            return enc;
        }

        /// <summary>
        /// The InsertSessionKeyElement method.
        /// </summary>
        /// <param name="eprescription">The eprescription parameter.</param>
        /// <param name="item">The item parameter.</param>
        /// <param name="keystring">The keystring parameter.</param>
        /// <param name="ivstring">The ivstring parameter.</param>
        /// <param name="certificateversionstring">The certificateversionstring parameter.</param>
        private static void InsertSessionKeyElement(XmlDocument eprescription, XmlNode item, string keystring, string ivstring, string certificateversionstring)
        {
            XmlNode content = item.SelectSingleNode("./*[local-name()='Content']");
            if (content != null)
            {
                // Removing an existing SessionKey leaves a re-encrypted item with a single
                // SessionKey; only the first direct child is removed.
                XmlNode sessionKey = item.SelectSingleNode("./*[local-name()='SessionKey']");
                if (sessionKey != null)
                {
                    item.RemoveChild(sessionKey);
                }

                // The new elements take the root element's namespace. DecryptMessage finds them by
                // local-name() regardless of namespace.
                XmlElement sessionKeyElement = eprescription.CreateElement("SessionKey", eprescription.DocumentElement.NamespaceURI);
                XmlElement keyElement = eprescription.CreateElement("Key", eprescription.DocumentElement.NamespaceURI);
                XmlElement ivElement = eprescription.CreateElement("IV", eprescription.DocumentElement.NamespaceURI);
                XmlElement versionElement = eprescription.CreateElement("CertificateVersion", eprescription.DocumentElement.NamespaceURI);

                keyElement.InnerText = keystring;
                ivElement.InnerText = ivstring;
                versionElement.InnerText = certificateversionstring;

                sessionKeyElement.AppendChild(keyElement);
                sessionKeyElement.AppendChild(ivElement);
                sessionKeyElement.AppendChild(versionElement);

                // The element is placed before Content, with children in the order Key, IV,
                // CertificateVersion.
                item.InsertBefore(sessionKeyElement, content);
            }
        }
    }
}
