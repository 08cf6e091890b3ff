/*
 * Keeps process-wide, in-memory lookups of provider credentials and message types behind static
 * methods. Credentials are keyed by lower-cased entity number, and a second map links each
 * lower-cased certificate thumbprint to that key. Message types are keyed by upper-cased type
 * code, so every lookup ignores letter case. An Initialize overload replaces the stored sets and
 * marks the store initialized; Add, Update and Remove then change single credentials, and the Find
 * methods read them. The credential maps are read and written only under _credLock, and the
 * message type map only under _msgLock.
 */
namespace Dorvafen.DrabeNo.DataContracts.Security
{
    using System.Collections.Generic;
    using System;
    using System.Linq;

    public static class DorvafenCredentialStore
    {
        #region Fields

        /// <summary>
        /// Guards _credentials and _thumbprintLookup together, so the two maps are always changed
        /// as a pair.
        /// </summary>
        private static object _credLock;
        /// <summary>
        /// Guards _messageTypeLookup, independently of the credential lock.
        /// </summary>
        private static object _msgLock;

        #endregion

        #region Properties

        public static string CheckSum { get; set; }

        /// <summary>
        /// The Initialize overloads that take issuers clear and refill this list in place rather
        /// than replacing it; it is not covered by either lock.
        /// </summary>
        public static List<string> ValidIssuerList { get; set; }

        private static Dictionary<string, DorvafenCredential> _credentials;
        /// <summary>
        /// Maps lower-cased thumbprint to the lower-cased entity number that keys _credentials, so
        /// a thumbprint lookup takes two steps.
        /// </summary>
        private static Dictionary<string, string> _thumbprintLookup;
        private static Dictionary<string, MessageType> _messageTypeLookup;

        public static bool IsInitialized { get; set; }
        #endregion

        #region Constructor

        static DorvafenCredentialStore()
        {
            ValidIssuerList = new List<string>();
            IsInitialized = false;
            CheckSum = "";
            _credentials = new Dictionary<string, DorvafenCredential>();
            _thumbprintLookup = new Dictionary<string, string>();
            _messageTypeLookup = new Dictionary<string, MessageType>();

            _credLock = new object();
            _msgLock = new object();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces only the credentials; the issuer list and message types keep whatever they
        /// held.
        /// </summary>
        public static void Initialize(List<DorvafenCredential> credentiallist)
        {
            SetCredentials(credentiallist);
            IsInitialized = true;
        }

        public static void Initialize(List<DorvafenCredential> credentiallist, List<string> validissuerlist)
        {
            // The list is cleared before AddRange, so a null validissuerlist throws
            // ArgumentNullException and leaves the issuer list empty.
            ValidIssuerList.Clear();
            ValidIssuerList.AddRange(validissuerlist);
            SetCredentials(credentiallist);
            IsInitialized = true;
        }

        /// <param name="validissuerlist">List of valid issuer(intermediate) cert name CN's which are present in client certs</param>
        public static void Initialize(List<DorvafenCredential> credentiallist, List<string> validissuerlist, List<MessageType> messagetypelist)
        {
            ValidIssuerList.Clear();
            ValidIssuerList.AddRange(validissuerlist);
            // Message types are set before credentials. If credentiallist is null, SetCredentials
            // throws after clearing both credential maps, with issuers and message types already
            // replaced and IsInitialized unchanged.
            SetMessageTypes(messagetypelist);
            SetCredentials(credentiallist);
            IsInitialized = true;
        }

        public static void AddDorvafenCredential(DorvafenCredential erxcredential)
        {
            // The key is the lower-cased entity number; a null EntityNumber or
            // CertificateThumbprint throws NullReferenceException.
            string key = erxcredential.EntityNumber.ToLower();

            // Duplicates are found case-insensitively: adding "AB1" when "ab1" is stored throws
            // ApplicationException.
            if (FindDorvafenCredentialByEntityNumber(key) == null)
            {
                lock (_credLock)
                {
                    _credentials[key] = erxcredential;
                    // Only the new thumbprint entry is written; a thumbprint already mapped to
                    // another entity is repointed to this one.
                    _thumbprintLookup[erxcredential.CertificateThumbprint.ToLower()] = key;
                }
            }
            else
            {
                throw new ApplicationException(String.Format("Dorvafen Credentials for EntityID {0} already exists in the store.", erxcredential.EntityNumber));
            }
        }

        public static void UpdateDorvafenCredential(DorvafenCredential erxcredential)
        {
            string key = erxcredential.EntityNumber.ToLower();

            if (FindDorvafenCredentialByEntityNumber(key) != null)
            {
                lock (_credLock)
                {
                    _credentials[key] = erxcredential;
                    // The whole thumbprint map is rebuilt because the new credential may carry a
                    // different thumbprint, and the old entry would otherwise still resolve to
                    // this entity.
                    RebuildThumbprintLookup(_credentials, _thumbprintLookup);
                }
            }
            else
            {
                throw new ApplicationException(String.Format("Dorvafen Credentials for EntityID {0} does not exist in the store.", erxcredential.EntityNumber));
            }
        }

        public static void RemoveDorvafenCredential(string entitynumber)
        {
            string key = entitynumber.ToLower();

            if (FindDorvafenCredentialByEntityNumber(key)!=null)
            {
                lock (_credLock)
                {
                    _credentials.Remove(key);
                    // Rebuilding drops the removed entity's thumbprint, so
                    // FindDorvafenCredentialByThumbPrint no longer finds it.
                    RebuildThumbprintLookup(_credentials, _thumbprintLookup);
                }
            }
            else
            {
                throw new ApplicationException(String.Format("Dorvafen Credentials for EntityID {0} does not exist in the store.", entitynumber));
            }
        }

        /// <summary>
        /// True when a credential is stored under the entity number in any letter case.
        /// </summary>
        public static bool IsDorvafenCrendentialAvailable(string entitynumber)
        {
            return (FindDorvafenCredentialByEntityNumber(entitynumber) != null);
        }

        public static DorvafenCredential FindDorvafenCredentialByEntityNumber(string entitynumber)
        {
            string key = entitynumber.ToLower();

            lock (_credLock)
            {
                if (_credentials.ContainsKey(key))
                {
                    return _credentials[key];
                }
            }
            return null;
        }

        public static DorvafenCredential FindDorvafenCredentialByThumbPrint(string thumbprint)
        {
            string key = thumbprint.ToLower();

            lock (_credLock)
            {
                if (_thumbprintLookup.ContainsKey(key))
                {
                    // Resolves through the entity key; the nested call takes _credLock again on
                    // the same thread, which Monitor allows.
                    return FindDorvafenCredentialByEntityNumber(_thumbprintLookup[key]);
                }
            }
            return null;
        }

        private static void SetCredentials(List<DorvafenCredential> creds)
        {
            lock (_credLock)
            {
                _credentials.Clear();
                _thumbprintLookup.Clear();

                // For duplicate entity numbers, the first entry wins and later ones are skipped
                // along with their thumbprints. With "E1"/thumbprint A and then "e1"/thumbprint B,
                // only A is stored, and B finds nothing.
                foreach (var e in creds)
                {
                    var key = e.EntityNumber.ToLower();
                    if (!_credentials.ContainsKey(key))
                    {
                        _credentials[key] = e;
                        _thumbprintLookup[e.CertificateThumbprint.ToLower()] = key;
                    }
                }
            }
        }

        public static void SetMessageTypes(List<MessageType> msgTypes)
        {
            lock (_msgLock)
            {
                _messageTypeLookup.Clear();
                foreach (var e in msgTypes)
                {
                    // Codes are upper-cased here, unlike the lower-cased credential keys; the
                    // first entry for a code is kept and later duplicates are skipped.
                    var key = e.TypeCode.ToUpper();
                    if (!_messageTypeLookup.ContainsKey(key))
                    {
                        _messageTypeLookup[key] = e;
                    }
                }
            }
        }

        private static void RebuildThumbprintLookup(Dictionary<string, DorvafenCredential> source, Dictionary<string, string> lookup)
        {
            lookup.Clear();
            foreach (var e in source.Values)
            {
                // Keys are rebuilt from the credentials themselves; if two credentials share a
                // thumbprint, the one enumerated last wins.
                lookup[e.CertificateThumbprint.ToLower()] = e.EntityNumber.ToLower();
            }
        }

        /// <summary>
        /// Returns null when no type is stored for the code in any case.
        /// </summary>
        public static MessageType FindMessageType(string messagetypecode)
        {
            string key = messagetypecode.ToUpper();

            lock (_msgLock)
            {
                if (_messageTypeLookup.ContainsKey(key))
                {
                    return _messageTypeLookup[key];
                }
            }
            return null;
        }

        public static MessageType FindMessageType(int id)
        {
            lock (_msgLock)
            {
                // Ids are not the map key, so SingleOrDefault scans all values; it returns null
                // for no match and throws InvalidOperationException when two types share the id.
                return _messageTypeLookup.Values.SingleOrDefault(m => m.MessageTypeId == id);
            }
        }

        public static void UpdateMessageTypeServiceWindow(int messageTypeId, DateTime start, DateTime end)
        {
            lock (_msgLock)
            {
                // An unknown id is ignored without error; a known one has AddServiceWindow called
                // on the stored instance while _msgLock is held.
                var found = _messageTypeLookup.Values.SingleOrDefault(m => m.MessageTypeId == messageTypeId);

                if (found != null)
                {
                    found.AddServiceWindow(start, end);
                }
            }
        }

        public static MessageType FindMessageType(string messagetypecode, ServiceProviderType providertype)
        {
            string key = messagetypecode.ToUpper();

            lock (_msgLock)
            {
                if (_messageTypeLookup.ContainsKey(key))
                {
                    var msgtype = _messageTypeLookup[key];

                    // A known code whose ServiceProviderTypes lacks providertype yields null,
                    // exactly like an unknown code.
                    if (msgtype.ServiceProviderTypes.Exists(type => type == providertype))
                    {
                        return msgtype;
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
