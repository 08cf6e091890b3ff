/*
 * Hosts AdapterCore as one shared WCF service instance and drives its background health checks. A
 * one-shot timer fires three seconds after construction, pings entities not yet pinged and audits
 * versions, then re-arms every ten minutes only while keep-alive is configured.
 */
using System.ServiceModel;
using Dorvafen.DrabeNo.DataContracts;
using System.Timers;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Common.Configuration;
using System.ServiceProcess;
using dorvaFen.Adapter.StandardAdapter.Helpers;
using System;
using Dorvafen.DrabeNo.DataContracts.ServiceProviderInformation;

namespace dorvaFen.Adapter.StandardAdapter
{
    /// <summary>
    /// Single instance mode makes WCF reuse this object, so the stash, timers and ping flags are
    /// shared by every call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AdapterService : AdapterCore
    {
        #region Private Attributes

        private Timer _pingTimer = null;
        private bool _isFirstCall = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public AdapterService():base()
        {
            _pingTimer = new Timer();
            _pingTimer.AutoReset = false;
            _pingTimer.Interval = 3000; // Start in 3 seconds
            // Hook up the Elapsed event for the timer. 
            _pingTimer.Elapsed += PingTimer_Elapsed;
            _pingTimer.Enabled = true;
        }

        #endregion
        private void PingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Timer pingTimer = (sender as Timer);
            // AutoReset is false and the timer is disabled during the pass, so passes cannot
            // overlap.
            pingTimer.Enabled = false;

            DoPing(false);
            DoAdapterVersionAudit();

            if (_isFirstCall)
            {
                _isFirstCall = false;
                pingTimer.Interval = 600000; // Then every 10 mins
            }
            
            if(AdapterConfigLoader.ConnectionKeepAlive)
            {
                pingTimer.Enabled = true;
            }
        }

    }
}
