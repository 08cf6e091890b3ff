/*
 * Applies a new adapter configuration on a background worker and shows each step's outcome on the
 * form. The steps are: optionally push a client certificate to the gateway for each service
 * provider, save the configuration file, restart the adapter and store-and-forward services, then
 * ping the adapter. Process runs these steps on the worker thread and writes their outcome into
 * shared fields, the result flag and one message string per step. After each step it reports a
 * ProgressState number, and bw_ProgressChanged copies those fields into labels on the UI thread
 * and moves the bar to that number. If Process throws, it restores the backed-up configuration
 * file and restarts the services.
 */
using Dorvafen.DrabeNo.DataContracts;
using Dorvafen.StandardAdapter.Configuration.UI.StandardAdapterService;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Xml;

namespace Dorvafen.StandardAdapter.Configuration.UI
{
    /// <summary>
    /// Pharmacy is pinned to 1, so Prescriber is 2 and MedChart is 3.
    /// </summary>
    public enum HealthIdCodeType
    {
        Pharmacy = 1,
        Prescriber,
        MedChart
    }

    public enum ProviderType
    {
        Dispenser,
        Prescriber
    }

    public enum StartupMode
    {
        Support,
        SelfService
    }

    public partial class ServiceTestForm : Form
    {
        /// <summary>
        /// Service name passed to every ServiceManager call and used as the EventLog source for
        /// entries written by this form.
        /// </summary>
        private const string DORVAFEN_ADAPTER_SERVICE = EnumConstants.DORVAFEN_SERVICE_NAME_ADAPTER;
        /// <summary>
        /// Passed as the timeout argument to every ServiceManager status, stop and start call in
        /// RestartServices.
        /// </summary>
        private const int TIME_OUT = 10000;
        /// <summary>
        /// The same XmlDocument the caller passed in. The gateway step patches its thumbprints and
        /// appendSettings value in place, and SaveAdapterConfig then writes it out.
        /// </summary>
        private XmlDocument _adapterConfig;
        /// <summary>
        /// Running outcome of the steps, set on the worker thread. bw_ProgressChanged reads it to
        /// decide whether to show the next step's "in progress" text, and bw_RunWorkerCompleted
        /// reads it to choose a full or empty bar.
        /// </summary>
        private bool result;
        /// <summary>
        /// These message fields are filled on the worker thread before the matching ReportProgress
        /// call, and the handler copies them into labels on the UI thread.
        /// </summary>
        private string updateGatewayMessage = "";
        private string saveConfigMessage = "";
        private string startServiceMessage = "";
        private string testPingMessage = "";
        private string rollbackMessage = "";
        private bool _updateCertificateOnGateway;
        private X509Certificate2 _selectedCertificate;
        BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Only Autoclose is read here, when the worker completes.
        /// </summary>
        private readonly StartupOptions _startupOptions;

        enum ProgressState
        {
            UpdatedGateway = 1,
            SavedConfig,
            StartedService,
            TestedPing,
            RollbackConfigStart,
            RollbackConfigComplete
        };

        /// <summary>
        /// Only builds the controls. No worker is started and the configuration fields stay unset.
        /// </summary>
        public ServiceTestForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starting the worker here means the whole process begins as soon as the form is
        /// constructed, before it is shown.
        /// </summary>
        public ServiceTestForm(XmlDocument adapterConfig, bool updateCertificateOnGateway, X509Certificate2 selectedCertificate, StartupOptions startupOptions)
        {
            InitializeComponent();
            progressBar.Style = ProgressBarStyle.Continuous;
            progressBar.Minimum = 0;
            // The bar counts steps, not percent: RollbackConfigComplete is 6, so after TestedPing
            // (4) the bar stands at 4 of 6.
            progressBar.Maximum = (int)ProgressState.RollbackConfigComplete;
            _updateCertificateOnGateway = updateCertificateOnGateway;
            _selectedCertificate = selectedCertificate;
            _startupOptions = startupOptions;

            //keep the original _adapterConfig
            _adapterConfig = adapterConfig;
            backgroundWorker.DoWork += Process;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.RunWorkerCompleted += bw_RunWorkerCompleted;
            backgroundWorker.ProgressChanged += bw_ProgressChanged;
            // The worker reports progress and completion through the synchronisation context taken
            // here, so those handlers run on the UI thread.
            backgroundWorker.RunWorkerAsync();

            // Setting the label after RunWorkerAsync still shows first, because the progress
            // handler cannot run until the UI thread leaves the constructor.
            lblUpdateGateway.Text = "Updating the certificate on dorvaFen Gateway ...";
        }

        /// <summary>
        /// The reported number is a ProgressState value, not a percentage. The matching label gets
        /// that step's message, and the next step's "in progress" text appears only while result is
        /// true.
        /// </summary>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == (int)ProgressState.UpdatedGateway)
            {
                lblUpdateGateway.Text = updateGatewayMessage;
                if (result)
                {
                    lblSaveConfig.Text = "Saving configuration file ...";
                }
            }
            else if (e.ProgressPercentage == (int)ProgressState.SavedConfig)
            {
                lblSaveConfig.Text = saveConfigMessage;
                if (result)
                {
                    lblStartService.Text = "Starting adapter service ...";
                }
            }
            else if (e.ProgressPercentage == (int)ProgressState.StartedService)
            {
                lblStartService.Text = startServiceMessage;
                if (result)
                {
                    lblTestPing.Text = "Testing adapter ping ...";
                }
            }
            else if (e.ProgressPercentage == (int)ProgressState.TestedPing)
            {
                lblTestPing.Text = testPingMessage;
            }

            // The rollback label is refreshed on every report. The RollbackConfigStart and
            // RollbackConfigComplete states only change this label and the bar.
            lblRollback.Text = rollbackMessage;

            progressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the UI thread after Process returns. A successful run fills the bar; otherwise
        /// the bar drops to 0 whichever step failed.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LogHelper.WriteInfo("[CONFIG]: Updating certificates process finished... ");
            if (result)
                progressBar.Value = progressBar.Maximum;
            else
                progressBar.Value = progressBar.Minimum;

            // Copied again because TestPing sets its message without a following ReportProgress
            // call.
            lblTestPing.Text = testPingMessage;
            btnClose.Enabled = true;
			
			// With Autoclose set, the form closes itself without waiting for the Close button.
			if(_startupOptions.Autoclose)
                Close();
        }

        /// <summary>
        /// Writes the document to the adapter's configuration file location. It returns false and
        /// sets an error message on any exception, instead of throwing.
        /// </summary>
        private bool SaveAdapterConfig(XmlDocument adapterConfig)
        {
            bool r = false;
            try
            {
                adapterConfig.Save(AdapterConfigLoader.GetConfigFileLocation());
                r = true;
                saveConfigMessage = "Save adapter configuration - successful";
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Adapter configuration saved", EventLogEntryType.SuccessAudit);
            }
            catch (Exception ex)
            {
                saveConfigMessage = DisplayErrorMessage("There was an error saving the Adapter Configuration File");
                LogHelper.WriteException(ex, "[CONFIG] ");
            }

            return r;
        }

        /// <summary>
        /// Wraps RestartServices so that a failure to stop or start the adapter service becomes a
        /// false result with an error message.
        /// </summary>
        private bool StartService()
        {
            bool r = false;
            try
            {
                RestartServices();

                r = true;
                startServiceMessage = "Start adapter service - successful";
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Adapter service started", EventLogEntryType.SuccessAudit);
            }
            catch (Exception ex)
            {
                startServiceMessage = DisplayErrorMessage("There was an error starting the Adapter Service");
                LogHelper.WriteException(ex, "[CONFIG] ");
            }

            return r;
        }

        /// <summary>
        /// This method stops if running and Start both Adapter and Store and Forward Services.
        /// </summary>
        public static void RestartServices()
        {
            // Both states are read before anything is stopped, so a service that was not running
            // is left alone and only started afterwards.
            var status = ServiceManager.ServiceStatus(DORVAFEN_ADAPTER_SERVICE, TIME_OUT);
            var storeAndForwardServiceState = ServiceManager.ServiceStatus(EnumConstants.DORVAFEN_SERVICE_NAME_STORED_FORWARD, TIME_OUT);
            if (status == ServiceControllerStatus.Running)
                ServiceManager.StopService(DORVAFEN_ADAPTER_SERVICE, TIME_OUT);
            if (storeAndForwardServiceState == ServiceControllerStatus.Running)
                ServiceManager.StopService(EnumConstants.DORVAFEN_SERVICE_NAME_STORED_FORWARD, TIME_OUT);
            // A failure to start the adapter service propagates to the caller. A failure to start
            // the store-and-forward service below is only logged.
            ServiceManager.StartService(DORVAFEN_ADAPTER_SERVICE, TIME_OUT);
            try
            {
                ServiceManager.StartService(EnumConstants.DORVAFEN_SERVICE_NAME_STORED_FORWARD, TIME_OUT);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "Unable to start the store and forward service.");
            }
        }

        /// <summary>
        /// Returns 0 for full success or when skipped, 2 when at least one provider failed but
        /// another succeeded, or when a later step threw once the gateway holds the new
        /// certificate, and 1 when every provider failed or a step before any gateway update threw.
        /// The caller treats only 1 as failure.
        /// </summary>
        private int UpdateCertificateOnGateway(XmlDocument adapterConfig, X509Certificate2 certificate)
        {
            // When the gateway step is skipped, the message is cleared so the label shows nothing
            // and Process continues as if it succeeded.
            if (!_updateCertificateOnGateway || certificate == null)
            {
                updateGatewayMessage = "";
                return 0;
            }

            // r holds the result code described above. ccuOkCount counts gateway updates that
            // succeeded and decides between 1 and 2 if an exception reaches the outer catch.
            int r = 0;
            int ccuOkCount = 0;
            try
            {
                //START: HACK: added update to activate ADM007
                var messageTypesAppSettingsNode = adapterConfig.SelectSingleNode("//appSettings/add[@key='DorvafenAdapter.MessageTypesForSCIDValidationException']");

                // The check is a substring test on the comma-separated value. When ADM007 is
                // absent, it is appended both to the in-memory document and to the file on disk,
                // and the services are restarted. A missing appSettings entry throws here, and
                // with ccuOkCount still 0 the method returns 1.
                if (!messageTypesAppSettingsNode.Attributes["value"].Value.Contains("ADM007"))
                {
                    messageTypesAppSettingsNode.Attributes["value"].Value += ", ADM007";

                    string configFileLocation = AdapterConfigLoader.GetConfigFileLocation();

                    if (!File.Exists(configFileLocation))
                        throw new Exception("Adapter configuration file could not be found.");

                    XmlDocument doc = new XmlDocument();
                    doc.Load(configFileLocation);

                    doc.SelectSingleNode("//appSettings/add[@key='DorvafenAdapter.MessageTypesForSCIDValidationException']").Attributes["value"].Value += ", ADM007";
                    doc.Save(configFileLocation);
                    RestartServices();
                }
                //END: HACK: added update to activate ADM007

                ClientCertificateUpdater ccu = new ClientCertificateUpdater();
                var serviceProviders = new System.Collections.Generic.List<string>();

                // The entity IDs are collected before any gateway call, so the patch loop below
                // goes over the same list; other nodes, such as comments, are skipped. If the
                // validServiceProviders node is missing, this throws and the method returns 1.
                foreach (XmlNode serviceProviderNode in adapterConfig.SelectSingleNode("//validServiceProviders").SelectNodes("add"))
                {
                    serviceProviders.Add(((XmlElement)serviceProviderNode).GetAttribute("entityID"));
                }

                //STEP 1: update Certificates on the Gateway based on serviceProvider entityId
                // and update the thumbprint on the configuration file
                foreach (var serviceProvider in serviceProviders)
                {
                    try
                    {
                        ccu.UpdateCertificate(serviceProvider, certificate.Thumbprint, Convert.ToBase64String(certificate.RawData));
                        ccuOkCount++;
                        LogHelper.WriteInfo("[CONFIG]: Entity [" + serviceProvider + "] UpdateCertificate successful on Gateway with TP[" + certificate.Thumbprint + "]");
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex, "[CONFIG]: Failed on UpdateCertificate for entity [" + serviceProvider + "] on Gateway with TP[" + certificate.Thumbprint + "]");
                        r = 2;
                    }
                }

                // This also throws when the provider list is empty, so zero providers returns 1.
                // Example: with three providers where two succeed, ccuOkCount is 2, r is 2 and the
                // services are restarted.
                if (ccuOkCount == 0)
                    throw new Exception(string.Format("Error updating certificate for ALL service providers count[{0}] on the dorvaFen Gateway", serviceProviders.Count));
                else
                    RestartServices();   // To observe new certs

                foreach (var serviceProvider in serviceProviders)
                {
                    try
                    {
                        // This lookup uses a narrower path than the collection loop, so an ID with
                        // no node under serviceProviderIdentityInformation is skipped and leaves r
                        // unchanged.
                        var serviceProviderNode = adapterConfig.SelectSingleNode("//serviceProviderIdentityInformation/validServiceProviders/add[@entityID='" + serviceProvider + "']");

                        if (serviceProviderNode != null)
                        {
                            LogHelper.WriteInfo("[CONFIG]: Patching service provider [" + serviceProvider +
                                    "] TP from [" + serviceProviderNode.Attributes["certificateThumbprint"]?.Value + "] to [" + certificate.Thumbprint + "]");
                            serviceProviderNode.Attributes["certificateThumbprint"].Value = certificate.Thumbprint;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex, "[CONFIG]: Failed on Updating thumbprint on config file for entity [" + serviceProvider + "]");
                        r = 2;
                    }
                }

                //STEP 2: Save changed configuration and restart.
                adapterConfig.Save(AdapterConfigLoader.GetConfigFileLocation());
                // Restarts again after saving so the services load the patched thumbprints.
                RestartServices();

                updateGatewayMessage = "Certificate updated on dorvaFen Gateway - " + (r == 0 ? "successful" : "partial success");
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, updateGatewayMessage, EventLogEntryType.SuccessAudit);
            }
            catch (Exception ex)
            {
                // Once at least one provider holds the new certificate, a later exception gives 2,
                // so Process still saves and restarts rather than rolling back.
                r = ccuOkCount == 0 ? 1 : 2;
                updateGatewayMessage = DisplayErrorMessage("There was an error updating the certificate on the dorvaFen Gateway");
                LogHelper.WriteException(ex, "[CONFIG]: ");
            }

            LogHelper.WriteInfo("[CONFIG]: " + updateGatewayMessage);
            return r;
        }

        /// <summary>
        /// Expects result to be true on entry, as it is after StartService succeeds. Fewer than two
        /// ping results, including an empty array, or any result that is not successful, clears it.
        /// Example: two results that are both successful keep result true.
        /// </summary>
        private void TestPing()
        {
            try
            {
                using (DrabeNoAdapterOutboundClient proxy = new DrabeNoAdapterOutboundClient())
                {
                    var pingResults = proxy.Ping();
                    if (pingResults.Length < 2)
                        result = false;

                    for (var i = 0; i < pingResults.Length; i++)
                    {
                        if (!pingResults[i].IsSuccessful)
                        {
                            result = false;
                            break;
                        }
                    }
                }

                if (result)
                {
                    testPingMessage = "Test adapter service ping - successful";
                    EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, testPingMessage, EventLogEntryType.SuccessAudit);
                }
                else
                    testPingMessage = DisplayErrorMessage("There was an error testing the ping");
            }
            catch (Exception ex)
            {
                result = false;
                testPingMessage = DisplayErrorMessage("There was an error testing the ping");
                LogHelper.WriteException(ex, "[CONFIG] ");
            }
        }

        /// <summary>
        /// Appends a line pointing the user to the Application Event Log, where the failing step's
        /// exception is logged.
        /// </summary>
        private string DisplayErrorMessage(string message)
        {
            return string.Format("{0}{1}Please view the Application Event Log for more detail", message, Environment.NewLine);
        }

        /// <summary>
        /// Runs on the worker thread. The configuration file is backed up first, because Rollback
        /// restores from that backup.
        /// </summary>
        private void Process(object sender, DoWorkEventArgs e)
        {
            try
            {
                LogHelper.WriteInfo("[CONFIG]: Updating certificates process starting... ");
                AdapterConfigLoader.BackupConfigurationFile();
                // Only a return of 1 counts as failure here; 2 (some providers, or a step after the
                // gateway update, failed) still lets the save, restart and ping go ahead.
                int ccuResult = UpdateCertificateOnGateway(_adapterConfig, _selectedCertificate);
                result = ccuResult != 1;

                // Throwing here sends a gateway failure (code 1) into the catch block below, which
                // rolls back. The UpdatedGateway progress is then never reported.
                if (!result)
                    throw new Exception("An error occurred while updating certificates on dorvaFen Gateway.");

                backgroundWorker.ReportProgress((int)ProgressState.UpdatedGateway);

                // Each later step runs only while result stays true, and its progress is reported
                // even when it fails, so its label shows the error text.
                if (result || !_updateCertificateOnGateway)
                {
                    result = SaveAdapterConfig(_adapterConfig);
                    backgroundWorker.ReportProgress((int)ProgressState.SavedConfig);

                    if (result)
                    {
                        result = StartService();
                        backgroundWorker.ReportProgress((int)ProgressState.StartedService);

                        if (result)
                        {
                            TestPing();
                            if (result)
                                rollbackMessage = "";
                        }
                    }
                }

                // Reached when save, start or ping failed without throwing. With the gateway step
                // enabled, the file is not rolled back. Otherwise the exception thrown sends it to
                // the rollback in the catch block.
                if (!result)
                {
                    if (_updateCertificateOnGateway)
                    {
                        rollbackMessage = "Rollback disabled as some service provders " + Environment.NewLine +
                            "was updated successfully.  Please contact dorvaFen Support.";
                        backgroundWorker.ReportProgress((int)ProgressState.RollbackConfigComplete);
                    }
                    else
                        throw new Exception("An error occurred while applying the configuration change.");
                }
            }
            catch (Exception ex)
            {
                rollbackMessage = "Rolling back changes to configuration file and restarting adapter ...";
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Rolling back adapter configuration. " + ex.Message + " " + ex.StackTrace,
                    EventLogEntryType.Error);
                backgroundWorker.ReportProgress((int)ProgressState.RollbackConfigStart);
                // The rollback outcome replaces result, so a successful rollback still leaves
                // result true and the bar full on completion.
                result = Rollback();
                backgroundWorker.ReportProgress((int)ProgressState.RollbackConfigComplete);
            }
        }

        /// <summary>
        /// Returns true when the backup was restored and the services restarted. Any exception from
        /// either call gives false and writes an event log error.
        /// </summary>
        private bool Rollback()
        {
            bool status = true;

            rollbackMessage = "Rolling back changes to configuration file and restarting adapter ...";
            // This runs on the worker thread through Process, so the label is set on the UI thread
            // by bw_ProgressChanged.
            backgroundWorker.ReportProgress((int)ProgressState.RollbackConfigStart);
            try
            {
                // The file must be restored before the restart, so the services load the previous
                // configuration.
                AdapterConfigLoader.RollbackConfigurationFile();
                RestartServices();

                rollbackMessage = "Rollback has been successful but please contact " + Environment.NewLine +
                    "dorvaFen Support in order to renew PKI Certificate asap. ...";
            }
            catch (Exception ex)
            {
                rollbackMessage = "Rollback has failed. Please contact dorvaFen Support " + Environment.NewLine +
                    "in order to renew PKI Certificate asap. ...";
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, rollbackMessage + " "+ ex.Message + " " + ex.StackTrace, EventLogEntryType.Error);
                status = false;
            }

            LogHelper.WriteInfo("[CONFIG]: " + rollbackMessage);

            return status;
        }

        /// <summary>
        /// The button stays disabled until bw_RunWorkerCompleted enables it, so the user can only
        /// close the form after Process has finished.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
