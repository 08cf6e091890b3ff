namespace Dorvafen.DrabeNo.DataContracts
{
    using System;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Runtime.Serialization;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Dorvafen.DrabeNo.DataContracts.AutoUpdate;
    using Dorvafen.DrabeNo.DataContracts.Medchart;

    /// <summary>
    /// Describes an interface service version.
    /// </summary>
    [DataContract(Namespace = "http://prescribing.example/integration/v1")]
    public class AdapterVersion
    {
        public AdapterVersion()
        {
            // Kept null until an identifier is assigned, so a new version has no identifier.
            AdapterVersionId = null;
        }

        /// <summary>
        /// The interface service assembly name.
        /// </summary>
        [DataMember]
        public string AssemblyName { get; set; }

        /// <summary>
        /// The version number.
        /// </summary>
        [DataMember]
        public string VersionNo { get; set; }

        /// <summary>
        /// The base version used to create this version.
        /// </summary>
        [DataMember]
        public string BaseVersionNo { get; set; }

        /// <summary>
        /// Indicates whether this version was inherited from the base version.
        /// </summary>
        [DataMember]
        public bool IsInherited { get; set; }

        /// <summary>
        /// The date the endpoint was activated
        /// </summary>
        [DataMember]
        public DateTime StartedDate { get; set; }

        /// <summary>
        /// The date the endpoint was retired
        /// </summary>
        [DataMember]
        public DateTime? EndedDate { get; set; }

        /// <summary>
        /// Gets a flag that indicates whether the endpoint is active.
        ///
        /// A version is considered active when the EndedDate is null.
        /// </summary>
        [DataMember]
        public bool IsActive
        {
            // Derived only from EndedDate, so a value deserialized into IsActive is discarded and
            // the flag always follows EndedDate.
            get { return !EndedDate.HasValue; }
            // Has an empty body because a DataMember needs a setter to deserialize. Assigning it
            // has no effect.
            set { }
        }

        /// <summary>
        /// Has no DataMember, so it is not serialized and is null on the receiving side.
        /// </summary>
        public int? AdapterVersionId { get; set; }
    }


    /// <summary>
    /// The Store and Forward messageProcessor settings.
    /// </summary>
    [DataContract(Namespace = "http://prescribing.example/integration/v1")]
    public class StoreAndForwardInfo
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public StoreAndForwardInfo()
        {
            // Empty strings rather than null, so path combining on a default instance does not
            // meet null.
            MessagePath = "";
            ErrorPath = "";
            LogPath = "";
        }

        /// <summary>
        /// Parameterised costructor as an easier way to hook up a new info context
        /// </summary>
        /// <param name="messagePath"></param>
        /// <param name="errorPath"></param>
        /// <param name="logPath"></param>
        public StoreAndForwardInfo(string messagePath,
                                   string errorPath,
                                   string logPath)
        {
            MessagePath = messagePath;
            ErrorPath = errorPath;
            LogPath = logPath;
        }

        /// <summary>
        /// Path to the WCF Store and Forward message queue directory;
        /// </summary>
        [DataMember]
        public string MessagePath { get; set; }

        /// <summary>
        /// Path containing the WCF Store and Forward error files.
        /// </summary>
        [DataMember]
        public string ErrorPath { get; set; }

        /// <summary>
        /// Path containing the Store and Forward messageProcessor log files
        /// </summary>
        [DataMember]
        public string LogPath { get; set; }
    }

    [DataContract]
    public sealed class AutoUpdateRelease : IValidateable, IModifiable
    {
        public AutoUpdateRelease()
        {
        }

        public AutoUpdateRelease(int id, int typeId, string version)
        {
            Id = id;
            // The int is cast without a range check, so an undefined value becomes an
            // AutoUpdateReleaseType value that is not named, and GetDescription treats it as a
            // management release.
            TypeId = (AutoUpdateReleaseType)typeId;
            VersionNumber = version;
        }

        #region Properties

        /// <summary>
        /// The database identifier.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// The release type identifier.
        /// </summary>
        [DataMember]
        public AutoUpdateReleaseType TypeId { get; set; }

        /// <summary>
        /// The release version number.
        /// </summary>
        [DataMember]
        public string VersionNumber { get; set; }

        /// <summary>
        /// The filename of the release.
        /// </summary>
        [DataMember]
        public string Filename { get; set; }

        /// <summary>
        /// The release relative location to shared store directories.
        /// </summary>
        [DataMember]
        public string PackageLocation { get; set; }

        /// <summary>
        /// The packageChecksum value of the release.
        /// </summary>
        [DataMember]
        public string PackageChecksum { get; set; }

        /// <summary>
        /// Gets the display text for this release.
        /// </summary>
        public string DisplayText
        {
            // Not a DataMember, so it is rebuilt from TypeId and VersionNumber on each side
            // instead of being sent.
            get { return GetDescription(TypeId, VersionNumber); }
        }

        #endregion

        public ValidationResults Validate()
        {
            // Runs the Validation Application Block against this instance's validation attributes
            // and returns the results without throwing.
            return Validation.Validate(this);
        }

        /// <summary>
        /// Gets the full text description for the specified release type and version number.
        /// </summary>
        /// <param name="typeid">The release type.</param>
        /// <param name="version">The version number.</param>
        /// <returns>The full text description of the release.</returns>
        private static string GetDescription(AutoUpdateReleaseType typeid, string version)
        {
            // Only Adapter releases get the "Adapter" label. Every other type, including values that
            // are not defined, falls through to "Management". For example, Adapter with "2.1" gives
            // "Adapter 2.1".
            if(typeid == AutoUpdateReleaseType.Adapter)
            {
                return "Adapter " + version;
            }

            return "Management " + version;
        }

        #region IModifiable Members

        /// <summary>
        /// Mirrors Id so the IModifiable contract shares the same backing value. Setting ID changes
        /// Id.
        /// </summary>
        public int ID
        {
            get { return Id; }
            set { Id = value; }
        }

        public string Type
        {
            get { return "Auto Update Release"; }
        }

        public string Description
        {
            get { return GetDescription(TypeId, VersionNumber); }
            // Setter ignored because Description is always derived from TypeId and VersionNumber.
            set { }
        }

        public DateTime ModifiedDate
        {
            get;
            set;
        }

        public string ModifiedByUser
        {
            get;
            set;
        }

        public bool IsDisabled
        {
            get;
            set;
        }

        /// <summary>
        /// Copies only Id, TypeId and VersionNumber. Filename, PackageLocation, PackageChecksum and
        /// the modification fields are left at their defaults in the clone.
        /// </summary>
        public IModifiable Clone()
        {
            return new AutoUpdateRelease
            {
                Id = Id,
                TypeId = TypeId,
                VersionNumber = VersionNumber,
            };
        }

        #endregion
    }


    /// <summary>
    /// Represents a SOAP message to and fro the Distribution System.
    /// All incoming messages are routed to the Distribution System and any
    /// response is expected back immediately.
    /// </summary>
    [DataContract(Namespace = "http://prescribing.example/integration/v1")]
    public sealed class DistributionMessage
    {
        public DistributionMessage()
        {
        }

        public DistributionMessage(DistributionMessageHeader header, string payload)
        {
            this.Header = header;
            this.Payload = payload;
        }

        /// <summary>
        /// The message headers.
        /// </summary>
        [DataMember(IsRequired = true)]
        public DistributionMessageHeader Header { get; set; }

        /// <summary>
        /// The message body.
        /// </summary>   
        [DataMember(IsRequired = true)]
        public string Payload { get; set; }
    }


    /// <summary>
    /// DistributionMessage header.
    /// </summary>
    [DataContract(Namespace = "http://prescribing.example/integration/v1")]
    public sealed class DistributionMessageHeader
    {
        public DistributionMessageHeader()
        {
            // Each header gets a new GUID at construction, so every message built this way has a
            // distinct UUID unless the caller overwrites it.
            UUID = Guid.NewGuid().ToString();
            // Uses local time, not UTC, unlike the UTC times described for
            // MessageTypeServiceWindow.
            CreationDate = DateTime.Now;
        }

        public DistributionMessageHeader(string senderNo, string message)
            : this()
        {
            SenderNo = senderNo;
            dorvaFenMessageType = message;
        }

        /// <summary>
        /// Unique message id.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string UUID { get; set; }

        /// <summary>
        /// Creation date of the message.
        /// </summary>
        [DataMember(IsRequired = true)]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The sender address of the message.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string SenderNo { get; set; }

        /// <summary>
        /// The message type for the message as printed on the header of ProductionXML.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string dorvaFenMessageType { get; set; }
    }


    /// <summary>
    /// Has no DataContract, so it is not sent over WCF contracts.
    /// </summary>
    public class DocumentIdentifier
    {
        public int DocumentIdentifierID { get; set; }
        public long EPrescriptionID { get; set; }
        public int Sequence { get; set; }
        public char DocumentTypeCode { get; set; }
        public string SetID { get; set; }
        public string DocumentID { get; set; }
        public int VersionNo { get; set; }
        public string PreviousDocumentID { get; set; }
        public string OriginalScid { get; set; }
        public string OriginalSequence { get; set; }

        public DocumentIdentifier()
        {
        }
    }


    /// <summary>
    /// Holds a whole DistributionMessage, header included, for one prescription as it is queued.
    /// </summary>
    public class DocumentQueue
    {
        public int DocumentQueueID { get; set; }
        public long EPrescriptionID { get; set; }
        public DistributionMessage DocumentXML { get; set; }
        public bool SendDistributionMessageResult { get; set; }

        public DocumentQueue()
        {
        }
    }


    /// <summary>
    /// A type that encapsulates restrictions placed on each message type.
    /// </summary>
    [DataContract(Namespace = "http://prescribing.example/integration/v1")]
    public class MessageTypeServiceWindow
    {
        public MessageTypeServiceWindow()
        {
        }

        public MessageTypeServiceWindow(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// The UTC start datetime for which the messages will be accepted by the distribution system
        /// </summary>
        [DataMember]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The UTC end datetime for which the messages will be accepted by the distribution system
        /// </summary>
        [DataMember]
        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// Defines a serializeable certificate.
    /// </summary>
    [DataContract]
    public class CertificateInfo
    {
        /// <summary>
        /// Instantiates the certificate with the basic raw data string.
        /// </summary>
        /// <param name="rawData"></param>
        public CertificateInfo(string rawData)
        {
            // The text "N/A" is treated like an empty value. The certificate fields stay unset and
            // the dates keep DateTime.MinValue.
            if (!string.IsNullOrEmpty(rawData) && rawData != "N/A")
            {
                // The string's ASCII bytes are handed straight to X509Certificate2 without Base64
                // decoding. The constructor throws a CryptographicException when those bytes are
                // not a certificate format it can read.
                var cert = new X509Certificate2(Encoding.ASCII.GetBytes(rawData));
                Thumbprint = cert.Thumbprint;
                Subject = cert.Subject;
                SerialNumber = cert.SerialNumber;
                ExpiryDate = cert.NotAfter;
                EffectiveDate = cert.NotBefore;
                // The raw string is kept only when it was parsed successfully, so
                // RawDataBase64String is null for empty or "N/A" input.
                RawDataBase64String = rawData;
            }
        }

        /// <summary>
        /// Certificate identifier.
        /// </summary>
        [DataMember]
        public string CertificateID { get; set; }

        /// <summary>
        /// The binary data of the certificate encoded in Base64.
        /// </summary>
        [DataMember]
        public string RawDataBase64String { get; set; }

        /// <summary>
        /// The certificate thumbprint.
        /// </summary>
        [DataMember]
        public string Thumbprint { get; set; }

        /// <summary>
        /// The certificate Subject attribute.
        /// </summary>
        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// The certificate serial number.
        /// </summary>
        [DataMember]
        public string SerialNumber { get; set; }

        /// <summary>
        /// The certificate effective date.
        /// </summary>
        [DataMember]
        public DateTime EffectiveDate { get; private set; }

        /// <summary>
        /// The certificate expiry date.
        /// </summary>
        [DataMember]
        public DateTime ExpiryDate { get; private set; }
    }

    /// <summary>
    /// A cyclic version list of encryption certificates used to decrypt production messages.
    /// </summary>
    public class CertificateList
    {
        /// <summary>
        /// Get or sets the default store name.
        /// </summary>
        public StoreName DefaultStoreName { get; set; }

        /// <summary>
        /// Gets or sets the default store location.
        /// </summary>
        public StoreLocation DefaultStoreLocation { get; set; }

        /// <summary>
        /// Current version is in used to encrypt/sign any request messages.
        /// Old and new versions are used to decrypt any response messages.
        /// </summary>
        public string CurrentCertificateVersion { get; set; }

        /// <summary>
        /// Dictionary of certificate implementations indexed by a version string.
        /// </summary>
        public Dictionary<string, X509Certificate2> Certificates { get; set; }

        /// <summary>
        /// Dictionary of thumbprint string indexed by a version string.
        /// </summary>
        public Dictionary<string, string> Thumbprints { get; set; }

        /// <summary>
        /// Gets the certificate defined in CurrentVersion.
        /// </summary>
        public X509Certificate2 CurrentCertificate
        {
            // Throws KeyNotFoundException when CurrentCertificateVersion has no entry in
            // Certificates, which includes the empty string that InitialiseComponents sets, until
            // a certificate is added under that version and it is made current.
            get { return Certificates[CurrentCertificateVersion]; }
        }

        /// <summary>
        /// Initialises the certificate collections and the default store settings from configuration.
        /// </summary>
        private void InitialiseComponents()
        {
            // Empty until a caller sets it. The two-argument constructor sets it only after the
            // certificate has been added, so CurrentCertificate resolves as soon as that
            // constructor returns.
            this.CurrentCertificateVersion = ""; // this is where we identify the current cert
            this.Certificates = new Dictionary<string, X509Certificate2>();
            this.Thumbprints = new Dictionary<string, string>();
            // Enum.Parse throws when the app setting is missing or does not name a StoreName
            // member, so constructing a CertificateList fails unless configuration supplies both
            // store settings.
            this.DefaultStoreName = (StoreName)Enum.Parse(typeof(StoreName), ConfigurationManager.AppSettings["EncryptionCertificate.DefaultStoreName"]);
            this.DefaultStoreLocation = (StoreLocation)Enum.Parse(typeof(StoreLocation), ConfigurationManager.AppSettings["EncryptionCertificate.DefaultStoreLocation"]);
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CertificateList()
        {
            InitialiseComponents();
        }

        public CertificateList(string currentcertificateversion, string currentcertificatethumbprint)
            : this()
        {
            // GetCertificate returns null when no certificate in the store matches the thumbprint,
            // and AddCertificate then throws NullReferenceException when it reads
            // certificate.Thumbprint.
            this.AddCertificateByThumbprint(currentcertificateversion, currentcertificatethumbprint);
            // Set after the add so the current version always names an entry in Certificates,
            // unless the add threw.
            this.CurrentCertificateVersion = currentcertificateversion;
        }

        /// <summary>
        /// Adds a new version of the encryption certificate identified by its thumbprint value.
        /// </summary>
        /// <param name="certificateversion"></param>
        /// <param name="thumbprint"></param>
        public void AddCertificateByThumbprint(string certificateversion, string thumbprint)
        {
            X509Certificate2 newcert = GetCertificate(thumbprint);
            this.AddCertificate(certificateversion, newcert);
        }

        /// <summary>
        /// Adds a new version of the encryption certificate identified by its certifiate value.
        /// </summary>
        /// <param name="certificateversion"></param>
        /// <param name="certificate"></param>
        public void AddCertificate(string certificateversion, X509Certificate2 certificate)
        {
            // Adding under an existing version replaces both entries instead of throwing on a
            // duplicate key, so re-adding a version swaps its certificate.
            if (this.Thumbprints.ContainsKey(certificateversion))
            {
                this.Thumbprints.Remove(certificateversion);
            }
            if (this.Certificates.ContainsKey(certificateversion))
            {
                this.Certificates.Remove(certificateversion);
            }
            // Thumbprints and Certificates are kept in step under the same version key. The
            // thumbprint is read from the certificate before either Add, so a null certificate
            // fails before either dictionary changes.
            this.Thumbprints.Add(certificateversion, certificate.Thumbprint);
            this.Certificates.Add(certificateversion, certificate);
        }

        /// <summary>
        /// Gets a certificate implementation by its thumbprint.
        /// </summary>
        /// <param name="thumbprint"></param>
        /// <returns></returns>
        private X509Certificate2 GetCertificate(string thumbprint)
        {
            X509Store store = GetCertificateStore();
            // The store is opened read-only because certificates are only looked up here, not
            // added.
            store.Open(OpenFlags.ReadOnly);
            // The final false argument means Find also returns certificates that are not valid,
            // such as expired ones. The thumbprint must match exactly as the store compares it.
            X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
            if (certs.Count > 0)
            {
                // When several certificates share the thumbprint, only the first is used.
                return certs[0];
            }
            return null;
        }

        /// <summary>
        /// Gets a store implementation using the DefaultStoreName and DefaultStoreLocation.
        /// </summary>
        /// <returns></returns>
        private X509Store GetCertificateStore()
        {
            return new X509Store(this.DefaultStoreName, this.DefaultStoreLocation);
        }
    }

    [DataContract]
    public class PagingOptions
    {
        /// <summary>
        /// The default constructor sets PageNo to 0, while the page-size constructor starts at 1,
        /// so what page 0 means depends on the consumer.
        /// </summary>
        public PagingOptions()
        {
            PageNo = 0;
            PageSize = 0;
            RecordSize = 0;
            Query = "";
            PageDepth = PagingDepth.Default;
        }

        /// <summary>
        /// Starts at page 1 with the given size.
        /// </summary>
        public PagingOptions(int pageSize)
        {
            PageNo = 1;
            PageSize = pageSize;
            RecordSize = 0;
            Query = "";
            PageDepth = PagingDepth.Default;
        }

        public PagingOptions(int pageNo, int pageSize)
        {
            PageNo = pageNo;
            PageSize = pageSize;
            RecordSize = 0;
            Query = "";
            PageDepth = PagingDepth.Default;
        }

        public PagingOptions(int pageNo, int pageSize, int recordSize)
        {
            PageNo = pageNo;
            PageSize = pageSize;
            RecordSize = recordSize;
            Query = "";
            PageDepth = PagingDepth.Default;
        }

        /// <summary>
        /// Leaves RecordSize at 0. The constructors without a sortBy argument leave SortBy null.
        /// </summary>
        public PagingOptions(int pageNo, int pageSize, string sortBy)
        {
            PageNo = pageNo;
            PageSize = pageSize;
            SortBy = sortBy;
            Query = "";
            PageDepth = PagingDepth.Default;
        }

        public PagingOptions(int pageNo, int pageSize, string sortBy, string query)
        {
            PageNo = pageNo;
            PageSize = pageSize;
            SortBy = sortBy;
            Query = query;
            PageDepth = PagingDepth.Default;
        }

        [DataMember]
        public int PageNo { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public PagingDepth PageDepth { get; set; }

        [DataMember]
        public int RecordSize { get; set; }

        [DataMember]
        public string SortBy { get; set; }

        [DataMember]
        public string Query { get; set; }
    }

    [DataContract()]
    public class PingResult
    {
        /// <summary>
        /// Has no parameterless constructor. DataContractSerializer can still deserialize it
        /// because it does not call constructors.
        /// </summary>
        public PingResult(string name, bool isSuccessful)
        {
            Name = name;
            IsSuccessful = isSuccessful;
        }

        [DataMember]
        public bool IsSuccessful { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [DataContract]
    public class Setting
    {
        public Setting()
        {
        }

        public Setting(int settingId, string code, string name, string description, string value)
        {
            SettingId = settingId;
            Code = code;
            Name = name;
            Description = description;
            Value = value;
        }

        [DataMember]
        public int SettingId { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Value { get; set; }
    }

    public class Notification
    {
        public Notification()
        {
        }

        public Notification(long notificationId, ServiceProvider provider, EPrescription prescription)
        {
            NotificationId = notificationId;
            ServiceProvider = provider;
            Prescription = prescription;
        }

        public long NotificationId { get; set; }

        public NotificationStatus Status { get; set; }

        public ServiceProvider ServiceProvider { get; set; }

        public EPrescription Prescription { get; set; }
    }

    /// <summary>
    /// The EPrescriptionExtension data transfer object.  I.e. DTO that extends the ePrescription message DTO.
    /// </summary>
    [DataContract(Namespace = "http://prescribing.example/integration/v1")]
    public sealed class EPrescriptionExtension
    {
        public EPrescriptionExtension()
        {
        }

        public EPrescriptionExtension(long ePrescriptionId, string barcode)
        {
            EPrescriptionId = ePrescriptionId;
            Barcode = barcode;
        }

        /// <summary>
        /// Explicit Order values fix the element order in the serialized XML, so both ends must use
        /// the same numbers.
        /// </summary>
        [DataMember(IsRequired = true, Order = 1)]
        public long EPrescriptionId { get; set; }

        [DataMember(Order = 2)]
        public string Barcode { get; set; }
    }


    [DataContract(Namespace = "http://prescribing.example/integration/v1", Name = "ePrescriptionThirdPartyResponse")]
    public sealed class EPrescriptionThirdPartyResponse
    {
        private OperationResult _operationResult;

        /// <summary>
        /// Lists start empty rather than null, so a response with no prescriptions still carries an
        /// empty list.
        /// </summary>
        public EPrescriptionThirdPartyResponse()
        {
            EPrescriptions = new List<EPrescription>();
        }

        [DataMember(Order = 1)]
        public List<EPrescription> EPrescriptions { get; set; }

        [DataMember(Order = 2)]
        public Guid BatchToken { get; set; }

        [DataMember(Order = 3)]
        public int TotalPrescriptions { get; set; }

        [DataMember(Order = 4)]
        public OperationResult OperationResult
        {
            // Created on first read, so callers never see a null OperationResult even after
            // deserialization leaves the field null or it is set to null.
            get
            {
                if (_operationResult == null)
                {
                    _operationResult = new OperationResult();
                }
                return _operationResult;
            }
            set { _operationResult = value; }
        }
    }


    [DataContract(Namespace = "http://prescribing.example/integration/v1", Name = "ePrescriptionThirdPartyRequest")]
    public sealed class EPrescriptionThirdPartyRequest
    {
        [DataMember(IsRequired = true, Order = 1)]
        public string Programme { get; set; }

        /// <summary>
        /// Optional on the wire. A missing value deserializes as 0, the same as the default
        /// constructor.
        /// </summary>
        [DataMember(IsRequired = false, Order = 2)]
        public int BatchSize { get; set; }

        public EPrescriptionThirdPartyRequest()
        {
            BatchSize = 0;
            Programme = null;
        }

        public EPrescriptionThirdPartyRequest(string programme, int batchSize)
        {
            BatchSize = batchSize;
            Programme = programme;
        }

        /// <summary>
        /// BatchSize stays 0 when only the programme is given.
        /// </summary>
        public EPrescriptionThirdPartyRequest(string programme)
        {
            Programme = programme;
        }
    }


    [DataContract(Namespace = "http://prescribing.example/integration/v1", Name = "ePrescription")]
    public sealed class EPrescription
    {
        private List<EPrescriptionItem> _items;
        private OperationResult _operationResult;

        public EPrescription()
        {
            // Both are also rebuilt lazily by their getters, so a deserialized instance with
            // missing members still returns non-null values.
            Items = new List<EPrescriptionItem>();
            OperationResult = new OperationResult();
        }

        public EPrescription(string scid)
            : this()
        {
            SCID = scid;
        }

        public EPrescription(string scid, string guid)
            : this()
        {
            SCID = scid;
            // new Guid throws FormatException on text that is not a GUID and ArgumentNullException
            // on null.
            GUID = new Guid(guid);
        }

        /// <summary>
        /// Takes prescriptionId as int, although PrescriptionId is a long.
        /// </summary>
        public EPrescription(int prescriptionId, int statusId, string scid, string guid)
            : this()
        {
            PrescriptionId = prescriptionId;
            StatusId = statusId;
            SCID = scid;
            GUID = new Guid(guid);
        }


        [DataMember(IsRequired = true, Order = 1)]
        public string SCID { get; set; }

        [DataMember(Order = 2)]
        public Guid GUID { get; set; }

        [DataMember(Order = 3)]
        public DateTime CreatedDate { get; set; }

        [DataMember(Order = 4)]
        public string OriginalSCID { get; set; }

        [DataMember(Order = 5)]
        public string OriginalGUID { get; set; }

        [DataMember(Order = 6)]
        public bool NotificationConsentFlag { get; set; }

        [DataMember(Order = 7)]
        public string Status { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public string PrescriberToNotify { get; set; }

        [DataMember(Order = 9)]
        public List<EPrescriptionItem> Items
        {
            // Created on first read, so Items is never null even when it is absent from the
            // message.
            get
            {
                if (_items == null)
                {
                    _items = new List<EPrescriptionItem>();
                }
                return _items;
            }
            set { _items = value; }
        }

        [DataMember(Order = 10, IsRequired = false)]
        public string SourceType { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public string ConsolidatedSCIDs { get; set; }

        [DataMember(IsRequired = false, Order = 12)]
        public string ViewConsent { get; set; }

        [DataMember(IsRequired = false, Order = 13)]
        public string PatientRef { get; set; }

        /// <summary>
        /// Unlike Items, Tags is not initialised and can be null.
        /// </summary>
        [DataMember(IsRequired = false, Order = 14)]
        public List<Tag> Tags { get; set; }

        [DataMember(Order = 15)]
        public OperationResult OperationResult
        {
            get
            {
                if (_operationResult == null)
                {
                    _operationResult = new OperationResult();
                }
                return _operationResult;
            }
            set { _operationResult = value; }
        }

        [DataMember(IsRequired = false, Order = 16)]
        public MedchartMetadata MedchartMetadata { get; set; }

        /// <summary>
        /// PrescriptionId through NotifyToId have no DataMember and are never sent over the
        /// contract.
        /// </summary>
        public long PrescriptionId { get; set; }

        public int StatusId { get; set; }

        public int CreatedById { get; set; }

        public int? NotifyToId { get; set; }
    }


    [DataContract(Namespace = "http://prescribing.example/integration/v1", Name = "Item")]
    public sealed class EPrescriptionItem
    {
        /// <summary>
        /// Sequence is required, so deserialization fails when it is missing from the message.
        /// </summary>
        [DataMember(IsRequired = true, Order = 1)]
        public int Sequence { get; set; }

        [DataMember(IsRequired = false, Order = 2)]
        public int? OriginalSequence { get; set; }

        [DataMember(IsRequired = false, Order = 3)]
        public string State { get; set; }

        [DataMember(IsRequired = false, Order = 4)]
        public EPrescriptionSessionKey SessionKey { get; set; }

        [DataMember(IsRequired = false, Order = 5)]
        public string Content { get; set; }

        [DataMember(IsRequired = false, Order = 6)]
        public List<Tag> Tags { get; set; }

        [DataMember(IsRequired = false, Order = 7)]
        public string UpdatedBy { get; set; }

        [DataMember(IsRequired = false, Order = 8)]
        public DateTime? UpdatedDate { get; set; }

        [DataMember(IsRequired = false, Order = 9)]
        public DateTime? DispensedDate { get; set; }

        [DataMember(IsRequired = false, Order = 10)]
        public int? CreatorVendorID { get; set; }

        [DataMember(IsRequired = false, Order = 11)]
        public int? DispenserVendorID { get; set; }

        [DataMember(IsRequired = false, Order = 12)]
        public MedchartItemMetadata MedchartItemMetadata { get; set; }

        /// <summary>
        /// The members from here down have no DataMember and are not serialized.
        /// </summary>
        public int? CheckedOutById { get; set; }

        public DateTime? CheckedOutDate { get; set; }

        public int? DispensedById { get; set; }

        public int? UpdatedById { get; set; }

        public int StateId { get; set; }
    }

    /// <summary>
    /// The DorvafenAdapterMessage data transfer object.
    /// </summary>
    [DataContract(Namespace = "http://prescribing.example/integration/v1")]
    public sealed class DorvafenAdapterMessage
    {
        public DorvafenAdapterMessage()
        {
        }

        public DorvafenAdapterMessage(DorvafenAdapterMessageHeader header, string payload)
        {
            this.Header = header;
            this.Payload = payload;
        }

        /// <summary>
        /// The message headers.
        /// </summary>
        [DataMember(IsRequired = true)]
        public DorvafenAdapterMessageHeader Header { get; set; }

        /// <summary>
        /// The message body.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Payload { get; set; }
    }
}
