using System;
using System.Collections.Generic;
using System.Linq;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.StandardAdapter
{
    /// <summary>
    /// dorvaFen Service Provider Information Class
    /// Contains the Service Provider Identity information and the
    /// configured communications adapter instance reference
    /// </summary>
    internal class EntityInfo
    {
        #region Public Attributes
        /// <summary>
        /// dorvaFen Service Provider Identity
        /// </summary>
        public string EntityId { get; set; }
        /// <summary>
        /// Health Identity Organization Role Code
        /// </summary>
        public string HealthIdCode { get; set; }
        /// <summary>
        /// Codes parsed from the provider's SupportedHealthIdentityCodes config value.
        /// </summary>
        public string[] SupportedHealthIdCodes { get; set; }
        /// <summary>
        /// Last time activity occured.
        /// </summary>
        public DateTime LastMessage { get; private set; }
        /// <summary>
        /// Last time Ping was performed
        /// </summary>
        public DateTime LastPinged { get; set; }

        /// <summary>
        /// Identifies if this dorvaFen Service Provider is the default instance.
        /// </summary>
        public bool IsDefault { get; set; }
        /// <summary>
        /// Identifies if the dorvaFen instance has been pinged successfully
        /// </summary>
        public bool Pinged { get; set; }
        /// <summary>
        /// Identifies if the Adapter Version audit/logging is complete
        /// </summary>
        public bool VersionAudited { get; set; }
        /// <summary>
        /// Communications adapter instance for the dorvaFen Service Provider.
        /// </summary>
        public DirectAdapter Adapter { get; set; }

        /// <summary>
        /// Holds the last five send durations in milliseconds, as a rolling window for the average.
        /// </summary>
        private Queue<double> _timings = new Queue<double>();

        #endregion

        #region Constructors

        public EntityInfo()
        {
            LastMessage = DateTime.MinValue;
            LastPinged = DateTime.MinValue;
        }

        #endregion

        public void RecordActivity(TimeSpan ts)
        {
            LastMessage = DateTime.Now;

            // Drops the oldest entry so the window never holds more than five.
            if (_timings.Count >= 5)
                _timings.Dequeue();

            _timings.Enqueue(ts.TotalMilliseconds);
        }

        /// <summary>
        /// Whichever is later of the last message and the last ping.
        /// </summary>
        public DateTime LastActivity
        {
            get 
            {
                return (LastMessage > LastPinged) ? LastMessage : LastPinged;
            }
        }

        /// <summary>
        /// Returns 0 when there are no timings, so a fresh or reset entity never counts as slow.
        /// For example 100, 200 and 300 ms average 200.
        /// </summary>
        public double GetAverageTimings()
        {
            if (_timings.Count == 0)
                return 0;

            return _timings.Sum()/_timings.Count;
        }

        /// <summary>
        /// A slow average with no activity for longer than the persist time resets the connection
        /// and clears the timings. A fast or empty average re-pings once the keep-alive interval
        /// has passed since the last activity.
        /// </summary>
        public void ManageConnection()
        {
            // client connection keep alive housekeeping algorithm
            int minutesPersist = AdapterConfigLoader.ConnectionPersistenceInMinutes;
            int keepAliveIntervalSeconds = AdapterConfigLoader.ConnectionKeepAliveIntervalInSeconds;
            double responseLimit = AdapterConfigLoader.ConnectionResponseLimitInMSeconds;

            double timing = GetAverageTimings();

            if ( timing > responseLimit)
            {
                //delayed
                // reset
                if ((System.DateTime.Now - LastActivity).TotalMinutes > minutesPersist)
                {
                    LogHelper.WriteInfo(string.Format("current timing is bad at {0}ms.  Last activity {1} mins ago.  Reseting connection", timing, (System.DateTime.Now - LastActivity).TotalMinutes) );

                    this.Adapter.ResetConnection();

                    _timings.Clear();
                }
                else
                if ((System.DateTime.Now - LastActivity).TotalSeconds > keepAliveIntervalSeconds)
                {
                    LogHelper.WriteInfo(string.Format("Current timing is bad at {0}ms.  Delaying Ping", timing));
                    return;
                }
            }
            else
            if ((System.DateTime.Now - LastActivity).TotalSeconds >= keepAliveIntervalSeconds)
            {

                LogHelper.WriteInfo(string.Format("Attempting Re-Ping.  Current timing was {0}ms", timing));
                try
                {
                    this.Adapter.Ping();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex, "Exception attempting to Re-Ping...");
                }
                finally
                {
                    // Always set, so a failed re-ping still holds off the next one for a full
                    // interval.
                    LastPinged = System.DateTime.Now;
                }
            }
        }
    }
}
