/*
 * Routes outbound prescription traffic to one of several configured service providers, each held
 * as an EntityInfo with its own DirectAdapter in a dictionary keyed by entity ID. The constructor
 * fills that dictionary from configuration. Unless it runs in store-and-forward mode, it may also
 * start a keep-alive timer whose passes call ManageConnection on every entity. Public calls look
 * up the sender (or the default entity), delegate to its adapter and wrap failures with
 * ExceptionHelper error codes. Sends retry once after a message security error and, when
 * configured, hand failed messages to a store-and-forward service. DoPing and
 * DoAdapterVersionAudit set per-entity flags, so each check repeats only until it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Timers;
using System.Xml;
using Dorvafen.DrabeNo.DataContracts;
using Dorvafen.DrabeNo.DataContracts.ServiceProviderInformation;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.Comms.Helpers;
using dorvaFen.Adapter.Comms.InterfaceService;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Common.Interfaces;
using dorvaFen.Adapter.StandardAdapter.Helpers;


namespace dorvaFen.Adapter.StandardAdapter
{
    /// <summary>
    /// dorvaFen Standard Adapter implementation which provides a capability to publish
    /// prescriptions and execute queries
    /// </summary>
    public class AdapterCore : Dorvafen.DrabeNoAdapter.IDrabeNoAdapterOutbound
    {
        #region Private Attributes

        /// <summary>
        /// Set by the constructor and lazily by GetAdapterVersion, and passed to every entity's
        /// version audit.
        /// </summary>
        private AdapterVersion _currentVersion = null;
        private ICertificateProvider _certStore = null;
        /// <summary>
        /// Keyed by EntityID with the default string comparer, so lookups are case-sensitive. It is
        /// built once in the constructor and then only read, though the EntityInfo values inside it
        /// change.
        /// </summary>
        private Dictionary<string, EntityInfo> _adapterStash = new Dictionary<string, EntityInfo>();
        /// <summary>
        /// Only created when keep-alive is on, so it stays null in store-and-forward mode.
        /// </summary>
        private Timer _connectionTimer = null;
        private bool _keepAliveEnabled = false;

        #endregion

        #region Constants
        /// <summary>
        /// Used as the event-log source for ping and audit entries.
        /// </summary>
        private const string DORVAFEN_ADAPTER_SERVICE = "dorvaFen Standard Adapter Service";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public AdapterCore(bool storeAndForwardMode = false)
        {
            // Store-and-forward mode forces keep-alive off and skips the timer, so its adapters
            // are built without keep-alive and are not housekept by this class's timer.
            if (storeAndForwardMode)
            {
                _keepAliveEnabled = false;
                InitialiseAdapterStash(_keepAliveEnabled);
                InitialiseAdapterVersion();
            }
            else
            {
                // The stash must exist before the timer starts, because every timer pass walks the
                // stash.
                _keepAliveEnabled = AdapterConfigLoader.ConnectionKeepAlive;
                InitialiseAdapterStash(_keepAliveEnabled);
                InitialiseAdapterVersion();
                InitialiseTimer();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Generate an dorvaFen DrabeNo Script ID based on the default dorvaFen Service Provider ID (entityid)
        /// and the HealthIdentity Code
        /// </summary> 
        /// <returns>The generated DrabeNo Script ID</returns>
        public string GenerateSCID()
        {
            try
            {
                // GetDefaultEntity throws when no entity is marked default. That error, like any
                // from the adapter, is passed to HandleException with E99018.
                return GetDefaultEntity().Adapter.GenerateSCID();
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.HandleException(ex, ErrorCodes.E99018, ErrorMessages.E99018);
            }
        }

        /// <summary>
        /// Generate an dorvaFen DrabeNo Script ID
        /// </summary>
        /// <param name="healthIdCode">HealthIdentity Code</param>
        /// <returns>The generated DrabeNo Script ID</returns>
        public string GenerateSCIDWithHealthIdCode(string healthIdCode)
        {
            try
            {
                return GetDefaultEntity().Adapter.GenerateSCIDWithHealthIdCode(healthIdCode);
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.HandleException(ex, ErrorCodes.E99018, ErrorMessages.E99018);
            }
        }

        /// <summary>
        /// Generate an dorvaFen DrabeNo Script ID based on a valid dorvaFen Service Provider ID
        /// </summary>
        /// <param name="senderid">dorvaFen Service Provider ID</param>
        /// <returns>The generated DrabeNo Script ID</returns>
        public string GenerateSCIDWithSenderId(string senderid)
        {
            try
            {
                // An unknown senderid makes GetEntityInfo throw E99027 inside this try, so it too
                // is passed to HandleException with E99018 and a message naming the sender.
                return GetEntityInfo(senderid).Adapter.GenerateSCID();
            }
            catch (Exception ex)
            {
                string message = string.Format(ErrorMessages.E99027, senderid);
                throw ExceptionHelper.HandleException(ex, ErrorCodes.E99018, message);
            }
        }

        /// <summary>
        /// Generate an dorvaFen DrabeNo Script ID based on a valid dorvaFen Service Provider ID and a HealthIdentity Code
        /// </summary>       
        /// <param name="senderid">dorvaFen Service Provider ID</param>
        /// <param name="healthIdCode">HealthIdentity Code</param>
        /// <returns>The generated DrabeNo Script ID</returns>
        public string GenerateSCIDWithSenderIdAndHealthIdCode(string senderid, string healthIdCode)
        {
            try
            {
                return GetEntityInfo(senderid).Adapter.GenerateSCIDWithHealthIdCode(healthIdCode);
            }
            catch (Exception ex)
            {
                string message = string.Format(ErrorMessages.E99027, senderid);
                throw ExceptionHelper.HandleException(ex, ErrorCodes.E99018, message);
            }
        }

        /// <summary>
        /// Forward a dorvaFen Message to the dorvaFen Service Provider based on the default dorvaFen Service Provider ID (entityid)
        /// </summary>
        /// <param name="message">A valid dorvaFen Script Message in the format of XmlDocument or String</param>
        /// <param name="messagetype">The dorvaFen Script Message Type</param>
        /// <param name="conversationid">The unique conversation ID used to track the dorvaFen Message</param>        
        /// <param name="destinationid">The destination dorvaFen Service Provider ID</param>
        /// <returns>Adapter message object containing additional information relating to the dorvaFen prescription message</returns>
        public DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, Guid conversationid, string destinationid)
        {
            try
            {
                // A missing default entity and any exception from the sender-ID overload are
                // passed to HandleException again with E99022. Exceptions from that overload have
                // already been through HandleException once.
                EntityInfo defaultEntity = GetDefaultEntity();
                return SendDorvafenMessageWithSenderId(message, messagetype, conversationid, defaultEntity.EntityId, destinationid);
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.HandleException(ex, ErrorCodes.E99022, ErrorMessages.E99022);
            }
        }

        /// <summary>
        /// Forward a dorvaFen Message to the dorvaFen Service Provider based on a valid dorvaFen Service Provider ID
        /// </summary>
        /// <param name="message">A valid dorvaFen Script Message in the format of XmlDocument or String</param>
        /// <param name="messagetype">The dorvaFen Script Message Type</param>
        /// <param name="conversationid">The unique conversation ID used to track the dorvaFen Message</param> 
        /// <param name="senderid">An dorvaFen Service Provider ID to identify the source dorvaFen Intermediary</param>   
        /// <param name="destinationid">The destination dorvaFen Service Provider ID</param>
        /// <returns>Adapter message object containing additional information relating to the dorvaFen prescription message</returns>
        public DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid)
        {
            return SendDorvafenMessageWithSenderId(message, messagetype, conversationid, senderid, destinationid, false);
        }
        /// <summary>
        /// tryHarder marks the single retry after a MessageSecurityException, and it stops that
        /// retry from writing a second debug file.
        /// </summary>
        private DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid, bool tryHarder)
        {
            string scid = string.Empty;
            DorvafenAdapterMessage adapterMessage = null;
            XmlDocument messageDoc = null;
            string messageString = string.Empty;

            try
            {
                EntityInfo entity = GetEntityInfo(senderid);

                // The raw input text is captured before assembly, so the debug file in finally
                // still has content if AssembleMessage or ExtractSCID throws. A null message fails
                // here with a NullReferenceException that the general catch handles. Other types
                // leave the text empty until assembly succeeds.
                if (message.GetType() == typeof(string))
                    messageString = (string)message;
                else if (message.GetType() == typeof(XmlDocument))
                    messageString = ((XmlDocument)message).OuterXml;


                // Once assembly succeeds, the assembled XML replaces the raw text, so the debug
                // file shows what was actually sent.
                messageDoc = MessageBuilder.AssembleMessage(message, messagetype);
                scid = MessageBuilder.ExtractSCID(messageDoc);
                messageString = messageDoc.OuterXml;

                // If the entity has no adapter, nothing is sent and null is returned without
                // error.
                if (entity.Adapter != null)
                {
                    using (TimingHelper timer = new TimingHelper())
                    {
                        adapterMessage = entity.Adapter.SendDorvafenMessage(messageDoc, messagetype, conversationid, destinationid);

                        TimeSpan ts = timer.Result;
                        // Reached only when the send returns, so failed sends do not touch the
                        // five-entry rolling timings that ManageConnection averages.
                        entity.RecordActivity(ts);
                        LogHelper.WriteTiming("SendDorvafenMessageWithSenderId", messagetype + "|" + senderid + "|" + scid, ts);
                    }
                }
            }
            catch (MessageSecurityException msgsecex) 
            {
                // The first MessageSecurityException causes one recursive retry. If the retry hits
                // it again, the exception is rethrown from inside this catch block, so it also
                // leaves the outer call unwrapped.
                if (!tryHarder)
                {
                    LogHelper.WriteInfo(string.Format("MessageSecurityException detected.  Retrying {0} {1} {2}", messagetype, senderid, scid));
                    adapterMessage = SendDorvafenMessageWithSenderId(message, messagetype, conversationid, senderid, destinationid, true);
                }
                else
                {
                    LogHelper.WriteError(string.Format("MessageSecurityException detected with tryHarder:true.  Aborting. {0} {1} {2}", messagetype, senderid, scid));
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Every non-security failure is logged with type, sender and SCID. The SCID is
                // empty if assembly never got that far.
                LogHelper.WriteException(ex, messagetype + "|" + senderid + "|" + scid);

                string errorCode = ErrorCodes.E99016;

                // Only the exact FaultException<ServiceFault> type is inspected. A fault code
                // other than E00001 ends here with E99006 and skips store-and-forward, while
                // E00001 carries through as the code of the final exception.
                if (ex.GetType() == typeof(FaultException<ServiceFault>))
                {
                    FaultException<ServiceFault> fex = (FaultException<ServiceFault>)ex;

                    if (fex.Detail.Code != ErrorCodes.E00001)
                        throw ExceptionHelper.HandleException(ex, ErrorCodes.E99006, ErrorMessages.E99006);

                    if (fex.Detail.Code == ErrorCodes.E00001)
                        errorCode = ErrorCodes.E00001;
                }

                // Example: with store-and-forward enabled and the type absent from the exception
                // list, an assembled message is stored and the caller still receives an exception
                // coded E00001 or E99016. Otherwise the error becomes E99033.
                if (IsMessageTypeStoreandForward(messagetype))
                {
                    // When assembly failed there is nothing to store, but the exception is still
                    // thrown with the store-and-forward code.
                    if (messageDoc != null)
                    {
                        DorvafenAdapterMessage storedMessage = MessageBuilder.CreateAdapterMessage(messageDoc.OuterXml, messagetype, conversationid, senderid, destinationid);

                        // The conversation ID is taken from the built message header, not from the
                        // parameter. If storing fails, StoreDorvafenAdapterMessage's E99022
                        // exception leaves this catch instead of the one below.
                        StoreDorvafenAdapterMessage(storedMessage, messagetype, new Guid(storedMessage.Header.ConversationID), destinationid);
                    }

                    throw ExceptionHelper.HandleException(ex, errorCode, ErrorMessages.E99016);
                }

                throw ExceptionHelper.HandleException(ex, ErrorCodes.E99033, ErrorMessages.E99033);
            }
            finally
            {
                // Runs on success and failure alike and writes one file per original call, named
                // type_SCID_conversation.xml, under the configured debug folder.
                if (AdapterConfigLoader.MessageDebugEnabled && !tryHarder)
                {
                    string filename = System.IO.Path.Combine(AdapterConfigLoader.MessageDebugLocation, string.Format("{0}_{1}_{2}.xml", messagetype, scid, conversationid));
                    LogHelper.LogIncomingMessage(messageString, filename);
                }
            }

            // Null when the entity had no adapter.
            return adapterMessage;
        }

        /// <summary>
        /// Check the connectivity between the Standard dorvaFen Adapter and the default dorvaFen Service Provider
        /// </summary>
        /// <returns>A list of Service Provider Ping Result</returns>
        public List<PingResult> Ping()
        {
            // With no default entity, GetDefaultEntity throws a plain Exception here, outside any
            // try.
            return PingWithSenderId(GetDefaultEntity().EntityId);
        }

        /// <summary>
        /// Check the connectivity between the Standard dorvaFen Adapter and the dorvaFen Service Provider
        /// </summary>
        /// <param name="senderId">An dorvaFen Service Provider ID to identify the source Service Provider</param>   
        /// <returns>A list of Service Provider Ping Result</returns>
        public List<PingResult> PingWithSenderId(string senderId)
        {
            try
            {
                return GetEntityInfo(senderId).Adapter.Ping();
            }
            catch (Exception ex)
            {
                string message = string.Format("{0} The error occurred with the User Entity {1}. Details of the error are as follows: {2} {3}",
                    ErrorMessages.E99030,
                    senderId,
                    ex.Message,
                    ex.Source);
                // The channel factory is reset so the next call starts a fresh channel. For an
                // unknown senderId this second lookup throws E99027 from inside the catch, and
                // that exception replaces the E99030 one.
                GetEntityInfo(senderId).Adapter.ResetChannelFactory();
                throw ExceptionHelper.HandleException(ErrorCodes.E99030, message);
            }
        }

        /// <summary>
        /// Get the current dorvaFen Standard Adapter version
        /// </summary>
        /// <returns>
        /// </returns>
        public AdapterVersion GetAdapterVersion()
        {
            // Rebuilt lazily if still null, although the constructor normally sets it.
            if (_currentVersion == null)
            {
                InitialiseAdapterVersion();
            }
            return _currentVersion;
        }

        /// <summary>
        /// When repingAllProviders is false, only entities that were never pinged or whose last
        /// attempt failed are pinged; when it is true, every entity is pinged. The outcome sets
        /// Pinged, which DoAdapterVersionAudit requires.
        /// </summary>
        public void DoPing(bool repingAllProviders)
        {
            foreach (var item in _adapterStash)
            {
                if (!item.Value.Pinged | repingAllProviders)
                {
                    List<PingResult> result = new List<PingResult>();
                    string message = string.Format("{0} The Ping occurred with the User Entity {1}",
                        ErrorMessages.E99029,
                        item.Value.EntityId);
                    bool success = false;
                    try
                    {
                        // LastPinged is stamped before the call and again after it, so a ping that
                        // throws still counts as recent activity in LastActivity for
                        // ManageConnection.
                        item.Value.LastPinged = System.DateTime.Now;
                        using (TimingHelper timer = new TimingHelper())
                        {
                            result = item.Value.Adapter.Ping();
                            item.Value.LastPinged = System.DateTime.Now;

                            // A ping that returns without throwing but fails IsPingSuccessful
                            // leaves Pinged false, and its E99029 message is written with the
                            // Error type.
                            success = IsPingSuccessful(result);
                            LogHelper.WriteTiming("Ping", item.Value.EntityId + "|" + success.ToString(), timer.Result);
                        }
                        item.Value.Pinged = success;
                    }
                    catch (Exception ex)
                    {
                        // A ping that throws counts as failed, so the next non-forced ping retries it.
                        item.Value.Pinged = false;
                        item.Value.Adapter.ResetChannelFactory();
                        message = string.Format("{0} The error occurred with the User Entity {1}. Details of the error are as follows: {2} {3}",
                            ErrorMessages.E99030,
                            item.Value.EntityId,
                            ex.Message,
                            ex.Source);
                        LogHelper.WriteException(ex, message);
                    }

                    // One event-log entry is written per attempted entity, Information on success
                    // and Error otherwise. Successes are also written to the text log.
                    EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, message, success ? EventLogEntryType.Information : EventLogEntryType.Error);
                    if (success)
                        LogHelper.WriteInfo(message);
                }
            }
        }

        /// <summary>
        /// Audits each entity once, and only after a successful ping. A failed audit leaves
        /// VersionAudited false so the next call tries again, and it is logged as a Warning rather
        /// than an Error.
        /// </summary>
        public void DoAdapterVersionAudit()
        {
            foreach (var item in _adapterStash)
            {
                if (item.Value.Pinged && !item.Value.VersionAudited)
                {
                    string message = string.Format("{0} with the User Entity {1}",
                        ErrorMessages.E99031, 
                        item.Value.EntityId);
                    try
                    {
                        using (TimingHelper timer = new TimingHelper())
                        {
                            item.Value.Adapter.AdapterVersionAudit(_currentVersion);
                            LogHelper.WriteTiming("AdapterVersionAudit", item.Value.EntityId, timer.Result);
                        }
                        item.Value.VersionAudited = true;
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, message, EventLogEntryType.Information);
                    }
                    catch (Exception ex)
                    {
                        message = string.Format("{0} The error occurred with the User Entity {1}. Details of the error are as follows: {2} {3}",
                            ErrorMessages.E99030,
                            item.Value.EntityId,
                            ex.Message,
                            ex.Source);
                        // Resetting the factory lets the next audit or send open a new channel.
                        item.Value.Adapter.ResetChannelFactory();
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, message, EventLogEntryType.Warning);
                        LogHelper.WriteException(ex, message);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns a flag to indicate whether the dorvaFen ping is considered successful
        /// </summary>
        /// <param name="results">List of dorvaFen ping endpoint result</param>
        /// <returns>True - if there is no error and at least two results</returns>
        private bool IsPingSuccessful(List<PingResult> results)
        {
            // Any failed endpoint fails the whole ping, and fewer than two results also fail.
            // Example: [ok, ok] is true, [ok] is false, [ok, failed, ok] is false, and an empty
            // list is false.
            foreach (PingResult result in results)
            {
                if (!result.IsSuccessful)
                    return false;
            }

            if (results.Count < 2)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the default dorvaFen entity information
        /// </summary>
        /// <returns>An dorvaFen entity infomation object</returns>
        private EntityInfo GetDefaultEntity()
        {
            // Returns the first entity marked default in dictionary enumeration order. With
            // several defaults configured, which one is returned depends on that order.
            foreach (var item in _adapterStash)
            {
                if (item.Value.IsDefault)
                    return item.Value;
            }

            throw new Exception("no default entity found.  verify config has an default service provider configured");
        }

        /// <summary>
        /// Returns an dorvaFen entity information
        /// </summary>
        /// <returns>An dorvaFen entity infomation object</returns>
        private EntityInfo GetEntityInfo(string entityId)
        {
            // A null entityId makes ContainsKey throw ArgumentNullException before this message is
            // built.
            if (!_adapterStash.ContainsKey(entityId))
            {
                string message = string.Format(ErrorMessages.E99027, entityId);
                throw ExceptionHelper.HandleException(ErrorCodes.E99027, message);
            }

            return _adapterStash[entityId];
        }

        /// <summary>
        /// Sets the version properties using the standard adapter assembly and attribute properties
        /// </summary>
        private void InitialiseAdapterVersion()
        {
            _currentVersion = new AdapterVersion();

            // GetEntryAssembly can return null, and the version object is then left with default
            // property values.
            var currentAssem = System.Reflection.Assembly.GetEntryAssembly();
            if (currentAssem != null)
            {
                string versionNumber = FileVersionInfo.GetVersionInfo(currentAssem.Location).FileVersion;
                _currentVersion.AssemblyName = currentAssem.GetName().Name;
                // Prefers the file version and falls back to the assembly version, which is always
                // kept in BaseVersionNo.
                _currentVersion.VersionNo = string.IsNullOrEmpty(versionNumber) ? currentAssem.GetName().Version.ToString() : versionNumber;
                _currentVersion.BaseVersionNo = currentAssem.GetName().Version.ToString();
                _currentVersion.IsInherited = false;
            }
        }

        /// <summary>
        /// Each configured provider becomes one EntityInfo. A later element with the same EntityID
        /// overwrites an earlier one, and null elements are skipped.
        /// </summary>
        private void InitialiseAdapterStash(bool useKeepAlive)
        {
            _certStore = new CertificateStore();
            ServiceProviderIdentityConfigurationSection serviceProviderSection = AdapterConfigLoader.GetServiceProviderInformationSection();
            bool useLongRunningConnection = AdapterConfigLoader.UseLongRunningWcfConnections;
            ChannelFactory<IInterfaceService> sharedChannelFactory=null;

            System.Collections.IEnumerator enumerator = serviceProviderSection.ValidServiceProviders.GetEnumerator();

            while (enumerator.MoveNext())
            {
                ServiceProviderIdentityElement connection = (ServiceProviderIdentityElement)enumerator.Current;

                if (connection != null)
                {
                    string[] supportedHealthIds = ServiceProviderIdentityExt.ToSupportedHealthIdentityCodes(connection.SupportedHealthIdentityCodes);

                    EntityInfo entity = new EntityInfo();
                    // Long-running mode gives every entity its own DirectAdapter built from the
                    // binding name and the keep-alive flag. Shared mode does not pass keep-alive.
                    if (useLongRunningConnection)
                    {
                        LogHelper.WriteInfo("Using Longrunning connection");
                        entity.Adapter = new DirectAdapter(AdapterConfigLoader.DorvafenGatewayBindingName, _certStore, connection.EntityID, connection.HealthIdentityCode, supportedHealthIds, useKeepAlive);
                    }
                    else
                    {
                        LogHelper.WriteInfo("Using Shared connection");
                        // Shared mode builds one channel factory with the certificate of the first
                        // entity enumerated, and hands that same factory to every later entity.
                        if (sharedChannelFactory == null)
                        {
                            sharedChannelFactory = CommsFactory.CreateFactory<IInterfaceService>(AdapterConfigLoader.DorvafenGatewayBindingName, _certStore.GetEntityCertificate(connection.EntityID));
                        }

                        entity.Adapter = new DirectAdapter(_certStore, connection.EntityID, connection.HealthIdentityCode, supportedHealthIds, sharedChannelFactory);
                    }
                    
                    entity.EntityId = connection.EntityID;
                    entity.HealthIdCode = connection.HealthIdentityCode;
                    entity.IsDefault = connection.IsDefault;
                    // Both flags start false, so the first DoPing and DoAdapterVersionAudit passes
                    // cover every entity.
                    entity.Pinged = false;
                    entity.VersionAudited = false;
                    entity.SupportedHealthIdCodes = supportedHealthIds;

                    _adapterStash[entity.EntityId] = entity;
                }
            }
        }

        private void StoreDorvafenAdapterMessage(DorvafenAdapterMessage message, string messageType, Guid conversationId, string destinationId)
        {
            ServiceClient<Dorvafen.DrabeNoAdapter.IStoreAndForward> proxy = null;

            try
            {
                // A new proxy is created for each stored message from the configured
                // store-and-forward binding.
                proxy = new ServiceClient<Dorvafen.DrabeNoAdapter.IStoreAndForward>(AdapterConfigLoader.StoreAndForwardBindingName);

                proxy.Proxy.StoreMessage(message, messageType, conversationId.ToString(), destinationId);

                proxy.Close();
            }
            catch (Exception ex)
            {
                // On failure the proxy is aborted rather than closed, because Close on a faulted
                // channel throws. The error is then logged and rethrown with E99022.
                if (proxy != null && proxy.Proxy != null)
                    proxy.Abort();

                LogHelper.WriteException(ex);
                throw ExceptionHelper.HandleException(ex, ErrorCodes.E99022, ErrorMessages.E99022);
            }
        }

        private bool IsMessageTypeStoreandForward(string messagetype)
        {
            if (!AdapterConfigLoader.StoreAndForwardEnabled)
                return false;

            // The type is trimmed and upper-cased before the lookup, so " abc " is looked up as
            // "ABC". A type found in the list is not stored.
            return !AdapterConfigLoader.StoreAndForwardMessageTypeExceptions.Contains(messagetype.Trim().ToUpper());
        }

        private void InitialiseTimer()
        {
            if (_keepAliveEnabled)
            {
                _connectionTimer = new System.Timers.Timer();
                // Configured seconds become milliseconds; for example, 30 gives an interval of
                // 30000.
                _connectionTimer.Interval = AdapterConfigLoader.ConnectionTimerIntervalInSeconds * 1000;
                _connectionTimer.Elapsed += ConnectionTimer_Elapsed;

                LogHelper.WriteInfo("Keep alive is enabled... setting up timer with interval of " + _connectionTimer.Interval.ToString() + "ms");
                _connectionTimer.Start();
            }
        }

        private void ConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A sender that is not a Timer is ignored.
            Timer t = (sender as Timer);
            if (t == null)
                return;

            // The timer is stopped for the pass and restarted at the end, so the next interval
            // counts from when the pass finishes.
            t.Stop();

            foreach (var item in _adapterStash)
            {
                EntityInfo info = null;
                try
                {
                    info = item.Value;
                    // A failure on one entity is logged and the loop moves on, so one bad
                    // connection does not block housekeeping for the rest.
                    info.ManageConnection();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex, "ManageConnection failed for " + (info == null ? "entityinfo is null?" : info.EntityId));
                }
            }

            t.Start();
        }



        #endregion
    }
}
