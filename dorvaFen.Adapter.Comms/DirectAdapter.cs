/*
 * Sends messages, pings and version audits to the gateway service over a WCF channel that each
 * instance caches and rebuilds whenever its state is not Opened. Each remote call runs inside
 * ChannelLock after AquireChannel, and each path then calls ReleaseChannel. After a normal end the
 * channel is kept or closed according to UseKeepAlive, and after a failure it is aborted. Failures
 * in pings and sends also rebuild the channel factory with a freshly fetched entity certificate.
 * SCID strings are built from the health and entity identifiers, a random sequence and a checksum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Text;
using System.Xml;
using Dorvafen.DrabeNo.DataContracts;
using dorvaFen.Adapter.Comms.Helpers;
using dorvaFen.Adapter.Comms.InterfaceService;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Interfaces;
using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.Comms
{
    public class DirectAdapter
    {
        /// <summary>
        /// Taken by the callers of AquireChannel, and by ReleaseChannel, ResetChannelFactory and
        /// ResetConnection; it is public, so code outside the class can take the same lock.
        /// </summary>
        public readonly object ChannelLock = new object();

        /// <summary>
        /// Defaults to the configured gateway binding; only the first constructor overwrites it, so
        /// an adapter built with an injected factory rebuilds its factories from this configured
        /// name.
        /// </summary>
        private readonly string _bindingName = AdapterConfigLoader.DorvafenGatewayBindingName;
        private ChannelFactory<IInterfaceService> _serviceFactory;
        private IInterfaceService _serviceChannel;

        protected ICertificateProvider certProvider;
        protected string entityId;
        protected string healthId;
        protected string[] supportedHealthIdentityCodes;
        /// <summary>
        /// When true, a successful call leaves the channel open for reuse; when false,
        /// ReleaseChannel closes it after each call.
        /// </summary>
        public readonly bool UseKeepAlive;

        public DirectAdapter(string bindingName,
            ICertificateProvider cs,
            String entityId,
            String healthId, 
            String[] supportedHealthIdentityCodes,
            bool useKeepAlive = true)
        {
            this.certProvider = cs;
            this.entityId = entityId;
            this.healthId = healthId;
            this.supportedHealthIdentityCodes = supportedHealthIdentityCodes;
            this.UseKeepAlive = useKeepAlive;
            this._bindingName = bindingName;

            // The factory is created here but not opened, and its state is therefore not Opened,
            // so the first AquireChannel builds and opens a fresh one.
            _serviceFactory = CommsFactory.CreateFactory<IInterfaceService>(bindingName, cs.GetEntityCertificate(this.entityId));
        }

        public DirectAdapter(ICertificateProvider cs,
            String entityId,
            String healthId,
            String[] supportedHealthIdentityCodes,
            ChannelFactory<IInterfaceService> serviceFactory)
        {
            this.certProvider = cs;
            this.entityId = entityId;
            this.healthId = healthId;
            this.supportedHealthIdentityCodes = supportedHealthIdentityCodes;
            // With an injected factory the channel is never kept alive, so every successful call
            // closes its channel.
            this.UseKeepAlive = false;
            _serviceFactory = serviceFactory;
        }

        public string EntityId
        {
            get { return entityId; }
        }

        public IInterfaceService ServiceChannel
        {
            get { return _serviceChannel; }
            set { _serviceChannel = value; }
        }

        public ChannelFactory<IInterfaceService> ServiceFactory
        {
            get { return _serviceFactory; }
            set { _serviceFactory = value; }
        }
     
        private DirectAdapter() { }

        public List<PingResult> Ping()
        {
            return Ping(entityId, false);
        }

        /// <summary>
        /// The SCID is healthId, entityId and a random sequence, followed by a checksum over those
        /// three joined together; e.g. healthId "AB", entityId "123" and sequence "X9" give the
        /// seed "AB123X9", and the checksum is appended after it.
        /// </summary>
        public string GenerateSCID()
        {
            StringBuilder ret = new StringBuilder();
            ret.Append(healthId);
            ret.Append(entityId);
            ret.Append(MessageBuilder.GenerateRandomSequence());
            
            char[] seed = ret.ToString().ToCharArray();
            ret.Append(MessageBuilder.GetCheckSum(seed));

            return ret.ToString();
        }

        public string GenerateSCIDWithHealthIdCode(string healthIdCode)
        {
            // The code is accepted when it equals this adapter's healthId or appears in
            // supportedHealthIdentityCodes, and null is returned otherwise; the list is only read
            // when the code differs from healthId, so in that case it must be non-null.
            if (this.healthId != healthIdCode && this.supportedHealthIdentityCodes.Count(x => x == healthIdCode) == 0)
            {
                return null;
            }

            StringBuilder ret = new StringBuilder();
            ret.Append(healthIdCode);
            ret.Append(entityId);
            ret.Append(MessageBuilder.GenerateRandomSequence());

            char[] seed = ret.ToString().ToCharArray();
            ret.Append(MessageBuilder.GetCheckSum(seed));

            return ret.ToString();
        }

        /// <summary>
        /// tryHarder limits retries to one: a MessageSecurityException on the first attempt
        /// recurses with true, and a second one is rethrown.
        /// </summary>
        private List<PingResult> Ping(string entityId, bool tryHarder)
        {
            // setup a list to hold all results
            List<PingResult> ret = new List<PingResult>();
            // The adapter's own entry is added as successful before the service is contacted, so
            // even when the remote ping fails the list still holds this entry.
            ret.Add(new PingResult(
                    String.Format("{0} - {1}", ServiceName.SSAdatper, entityId), true
                        ));

            try
            {
                lock (ChannelLock)
                {
                    AquireChannel();
                    ret.AddRange(_serviceChannel.Ping());
                }
                // Release happens outside the lock; after a success it only closes the channel
                // when keep-alive is off.
                ReleaseChannel(false);
                
                this.LogOperationComplete(entityId, "Ping");
            }
            catch (MessageSecurityException ex)
            {
                // The channel is aborted before the retry, so the recursive call acquires a new
                // channel from the same factory.
                ReleaseChannel(true);
                
                if(ex.InnerException != null) this.LogOperationInfo(entityId, "Ping", "MessageSecurityException detected with inner exception "+ex.InnerException.Message);

                if (!tryHarder)
                {
                    this.LogOperationInfo(entityId, "Ping", "MessageSecurityException detected... trying harder one more time...");
                    return this.Ping(entityId, true);                    
                    
                }
                else
                {
                    this.LogOperationInfo(entityId, "Ping", "MessageSecurityException detected... already tried harder.  bailing out...");
                    throw;
                }

            }
            catch (Exception ex)
            {
                // Other failures are logged rather than rethrown: the channel is aborted and the
                // factory rebuilt, and the list holds only the local entry.
                ReleaseChannel(true);
                 
                ResetChannelFactory();
                var msg = "{0} The error occurred with the User Entity {1}. Details of the error are as follows: {2} {3}";
                var message = String.Format(msg, ErrorMessages.E99030, entityId, ex.Message, ex.Source);
                LogHelper.WriteException(ex, message);
            }

            return ret;
        }

        // Sent for DorvaFen processing
        public virtual DorvafenAdapterMessage SendDorvafenMessage(
            XmlDocument assembledMessage,
            String messageType,
            Guid conversationId,
            String destinationId
            )
        {
            DorvafenAdapterMessage ret = null;
            // Stays "?" in the failure log if preparation throws before the code has been
            // supplied.
            var healthIdentifierCode = "?";
            try
            {
                this.LogOperationStarting(this.entityId, "SendDorvafenMessage", messageType);

                // PrepareMessageForSend turns the XML and the identifiers into the
                // DorvafenAdapterMessage that is sent, and reports through the out parameter the
                // health identifier code that later log lines include.
                ret = MessageBuilder.PrepareMessageForSend(
                    assembledMessage, 
                    messageType, 
                    conversationId, 
                    this.entityId, 
                    this.healthId, 
                    this.supportedHealthIdentityCodes, 
                    destinationId, 
                    this.certProvider, 
                    out healthIdentifierCode
                );
                var res = DoMessageSend(ret);
                this.LogOperationComplete(this.entityId, "SendDorvafenMessage "+healthIdentifierCode, messageType);
                return res;
            }
            catch(Exception)
            {
                this.LogOperationFailed(this.entityId, "SendDorvafenMessage "+healthIdentifierCode, messageType);
                // Any failure, including one during preparation, rebuilds the factory before the
                // exception is rethrown.
                ResetChannelFactory();
                throw;
            }          
        }

        public void AdapterVersionAudit(AdapterVersion adapterVersion)
        {
            try
            {
                OperationResult res;               
                lock (ChannelLock)
                {
                    AquireChannel();
                    res = _serviceChannel.AdapterVersionAudit(entityId, adapterVersion);
                }
                // A non-success status becomes an exception carrying the first error's code and
                // description; the catch below then aborts the channel, so the normal release only
                // runs on Success.
                if (res.Status != OperationResultType.Success)
                {
                    throw new
                        Exception(string.Format("{0}. The audit failed for User Entity {1}. The error description is:\r\n{2} - {3}" ,ErrorMessages.E99032, entityId, res.ErrorList[0].Code, res.ErrorList[0].Description));
                }
                ReleaseChannel(false);
            }
            catch (Exception)
            {
                ReleaseChannel(true);
                throw;
            }
        }

        protected DorvafenAdapterMessage DoMessageSend(DorvafenAdapterMessage assembledMessage)
        {
            try
            {
                DorvafenAdapterMessage response;
                // The lock covers both acquiring the channel and the remote call, so two callers
                // never use the cached channel at once; response processing happens after the lock
                // is released.
                lock (ChannelLock)
                {
                    AquireChannel();
                    response = _serviceChannel.ReceiveDorvafenMessage(assembledMessage);
                }
                // ProcessGatewayResponse receives the sent message and the certificate provider
                // and may replace response through ref, so the returned object can differ from
                // what the service sent.
                MessageBuilder.ProcessGatewayResponse(assembledMessage, certProvider, ref response);
                ReleaseChannel(false);
                return response;
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "Error Sending Message.");
                // On failure the channel is aborted and the factory rebuilt before the exception
                // goes back to SendDorvafenMessage.
                ReleaseChannel(true);
                ResetChannelFactory();
                throw;
            }
        }

        /// <summary>
        /// Callers hold ChannelLock while calling it; on return _serviceChannel is non-null and was
        /// created from an Opened factory.
        /// </summary>
        protected virtual void AquireChannel()
        {
            // A factory that is missing, faulted, closed or only created is replaced by a new one
            // built with the entity's current certificate, and that one is opened.
            if (_serviceFactory == null || (_serviceFactory.State != CommunicationState.Opened))
            {
                _serviceFactory = CommsFactory.CreateFactory<IInterfaceService>(_bindingName, certProvider.GetEntityCertificate(entityId));
                _serviceFactory.Open();
            }

            if (_serviceChannel == null)
            {
                _serviceChannel = _serviceFactory.CreateChannel();
                LogHelper.WriteInfo("ServiceChannel is null.  Channel Aquired.");
                return;
            }

            // Channels from ChannelFactory.CreateChannel implement IClientChannel, which exposes
            // State and Abort.
            IClientChannel channel = (IClientChannel)_serviceChannel;

            // Any state other than Opened, such as Faulted or Closed, means the cached channel
            // cannot be reused, so it is aborted and replaced.
            if (channel.State != CommunicationState.Opened)
            {
                channel.Abort();
                _serviceChannel = _serviceFactory.CreateChannel();
                LogHelper.WriteInfo("ServiceChannel not in correct state.  Aborted and Re-aquired");
            }
        }

        /// <summary>
        /// useAbort discards the channel after a failure; without it the channel is closed and
        /// dropped only when keep-alive is off, and otherwise it is kept for the next
        /// AquireChannel.
        /// </summary>
        protected virtual void ReleaseChannel(bool useAbort = false)
        {
            if (_serviceChannel != null)
            {
                lock (ChannelLock)
                {
                    // Checked again inside the lock: another caller may have released it meanwhile.
                    if (useAbort)
                    {
                        ((IClientChannel)_serviceChannel)?.Abort();
                        _serviceChannel = null;
                    }
                    else if (!this.UseKeepAlive)
                    {
                        ((IClientChannel)_serviceChannel)?.Close();
                        _serviceChannel = null;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the factory under ChannelLock: a graceful Close is tried first, with Abort used
        /// if it throws, then a new factory is built with a freshly fetched certificate and opened.
        /// The cached channel is left as it is; AquireChannel replaces it if its state is no longer
        /// Opened.
        /// </summary>
        public void ResetChannelFactory()
        {
            LogHelper.WriteWarning("Resetting service channel factory for " + this.entityId + ".");
            lock (this.ChannelLock)
            {
                // close old channel factory
                try
                {
                    _serviceFactory.Close();
                    LogHelper.WriteWarning("Service channel factory closed for " + this.entityId + ".");
                }
                catch (Exception)
                {
                    _serviceFactory.Abort();
                    LogHelper.WriteWarning("Service channel factory aborted for " + this.entityId + ".");
                }

                // get new channel factory and open it
                LogHelper.WriteWarning("Reset channel factory Before serviceFactory Object Initialize " + this.entityId + ".");
                _serviceFactory = CommsFactory.CreateFactory<IInterfaceService>(this._bindingName, this.certProvider.GetEntityCertificate(this.entityId)); 
                _serviceFactory.Open();

                LogHelper.WriteWarning("Service channel factory reset complete for " + this.entityId + ".");
            }
        }

        /// <summary>
        /// Drops the cached channel without touching the factory, so the next call creates a new
        /// channel from it; errors while aborting are logged, not thrown.
        /// </summary>
        public void ResetConnection()
        {
            if (_serviceChannel == null)
            {
                return;
            }

            try
            {
                lock (ChannelLock)
                {
                    ((IClientChannel)_serviceChannel)?.Abort();
                    _serviceChannel = null;
                }
            }
            catch (Exception innerEx)
            {
                LogHelper.WriteException(innerEx, "Error on ResetConnection");
            }
        }

        /// <summary>
        /// The log helpers print "null?" in place of a null entity id, and "NA" when no message
        /// type is given.
        /// </summary>
        protected void LogOperationComplete(string entityId, string operation, string messageType = "NA")
        {
            LogHelper.WriteInfo(String.Format("COMPLETED {0} with entityId {1} and msgType {2}", operation, entityId ?? "null?", messageType));
        }

        private void LogOperationStarting(string entityId, string operation, string messageType = "NA")
        {
            LogHelper.WriteInfo(String.Format("STARTING {0} with entityId {1} and msgType {2}", operation, entityId ?? "null?", messageType));
        }

        private void LogOperationFailed(string entityId, string operation, string messageType = "NA")
        {
            LogHelper.WriteInfo(String.Format("FAILED {0} with entityId {1} and msgType {2}", operation, entityId ?? "null?", messageType));
        }

        private void LogOperationInfo(string entityId, string operation, string message)
        {
            LogHelper.WriteInfo(String.Format("{0} - {1} {2}", operation, entityId ?? "null?", message));
        }
    }
}
