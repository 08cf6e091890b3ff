/*
 * Windows service that publishes the default store-and-forward provider through WCF and runs its
 * ForwardMessages on a timer. OnStart gets the provider, which triggers StoreAndForwardManager's
 * configuration loading, opens a ServiceHost around it and arms a one-shot timer. Each tick
 * disables the timer, forwards stored messages and then rearms it, so one pass finishes before the
 * next countdown starts. OnStop closes and clears the host, which stops further rearming.
 */
namespace dorvaFen.Adapter.StandardAdapter
{
    using System;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceProcess;
    using System.Timers;
    using dorvaFen.Adapter.Common;
    using dorvaFen.Adapter.Common.Helpers;
    using dorvaFen.Adapter.StandardAdapter.StoreAndForward;
    using Dorvafen.DrabeNoAdapter;

    internal class StoreAndForwardServiceHost : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        private System.Timers.Timer _timer;

        private ServiceHost _host;

        private IStoreAndForward _service;

        public StoreAndForwardServiceHost()
        {
            EventLog.WriteEntry(EnumConstants.DORVAFEN_SERVICE_NAME_STORED_FORWARD_OLD, "Store and forward host constructing", EventLogEntryType.Information);
            this.InitializeComponent();
            this._timer = new System.Timers.Timer();
        }

        protected override void OnStart(string[] args)
        {
            EventLog.WriteEntry(EnumConstants.DORVAFEN_SERVICE_NAME_STORED_FORWARD_OLD, "Store and forward starting", EventLogEntryType.Information);
            try
            {
                // Reading Provider runs the manager's one-time initialization, so configuration
                // errors surface here and are logged below.
                this._service = StoreAndForwardManager.Provider as IStoreAndForward;
                this._host = new ServiceHost(this._service);
                this._host.Open();

                // Converts seconds to milliseconds, so 60 gives 60000; a zero or negative setting
                // makes the Interval assignment throw and the service fail to start.
                this._timer.Interval = this._service.IntervalInSeconds * 1000;
                this._timer.AutoReset = false;
                this._timer.Elapsed += new ElapsedEventHandler(this.Timer_Elapsed);
                this._timer.Enabled = true;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EnumConstants.DORVAFEN_SERVICE_NAME_STORED_FORWARD_OLD, ex.Message + " " + ex.StackTrace, EventLogEntryType.Error);
                // Rethrown so the service control manager reports the start as failed.
                throw;
            }
            EventLog.WriteEntry(EnumConstants.DORVAFEN_SERVICE_NAME_STORED_FORWARD_OLD, "Store and forward initialised", EventLogEntryType.Information);
            LogHelper.WriteInfo("Store and Forward Service Host is active");
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                this._timer.Enabled = false;
                // An exception from ForwardMessages, such as a retryable gateway fault, still
                // rearms the timer through the finally block.
                this._service.ForwardMessages();
            }
            finally
            {
                // Rearmed only while the service runs.
                this._timer.Enabled = this._host != null;
            }
        }

        public void StartDebug()
        {
            // Runs the start path directly, outside the service control manager, with no
            // arguments.
            OnStart(null);
        }

        protected override void OnStop()
        {
            if (this._host != null)
            {
                if (this._host.State != CommunicationState.Closed)
                {
                    this._host.Close();
                }
            }
            // Cleared so that a tick still running when the service stops does not rearm the
            // timer.
            this._host = null;
            this._timer.Enabled = false;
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
            this.ServiceName = @"Dorvafen Standard Adapter Store & Forward Service";
        }
    }
}
