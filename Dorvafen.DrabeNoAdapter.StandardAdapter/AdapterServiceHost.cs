using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.ServiceProcess;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.StandardAdapter
{
    /// <summary>
    /// dorvaFen Standard Adapter Service Host
    /// </summary>
    internal class AdapterServiceHost : ServiceBase
    {
        #region Private Attributes

        private ServiceHost _host = null;
        private System.ComponentModel.IContainer components = null;

        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public AdapterServiceHost() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts the service
        /// </summary>
        public void StartDebug()
        {
            // Runs the same start path without the service control manager; args are unused.
            OnStart(null);
        }

        /// <summary>
        /// Override OnStart
        /// </summary>
        /// <param name="args">Startup arguments</param>
        protected override void OnStart(string[] args)
        {
            try
            {
                LogHelper.WriteInfo("Adapter Service Host is initialising...");
               
                // Create ServiceHost for the Adapter                
                _host = new ServiceHost(typeof(AdapterService));
                
                // The certificate has to be set on the host before Open, because credentials
                // cannot change after the host opens.
                SetupInboundHost(ref _host);

                _host.Open();

                // Log that the Adapter has been setup
                LogHelper.WriteInfo("Adapter Service Host is active.");
            }
            catch (Exception ex)
            {
                // Start failures are written to the event log and rethrown, so the service does not
                // report running without an open host.
                EventLog.WriteEntry(ServiceName,
                   string.Format("error starting service {0} {1}", ex.Message, ex.StackTrace),
                   EventLogEntryType.Error);
                throw;
            }
        }

        /// <summary>
        /// Override OnStop
        /// </summary>
        protected override void OnStop()
        {
            // Close is skipped when the host is already closed. A host left faulted by a failed
            // Open is aborted, since Close would throw.
            if (_host != null && _host.State == CommunicationState.Faulted)
            {
                _host.Abort();
            }
            else if (_host != null && _host.State != CommunicationState.Closed)
            {
                _host.Close();
            }
            _host = null;
        }

        private void SetupInboundHost(ref ServiceHost host)
        {
            // Get the certificate the Adapter will use
            CertificateStore certStore = new CertificateStore();
            X509Certificate2 adapterCert = certStore.GetDefaultEntityCertificate();
            host.Credentials.ServiceCertificate.Certificate = adapterCert;
            // Clients are accepted when their certificate is in the trusted people store or chains
            // to a trusted root.
            host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "Dorvafen Standard Adapter Service";
        }

    }
}
