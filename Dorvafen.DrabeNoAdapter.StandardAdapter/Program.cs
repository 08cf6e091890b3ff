/*
 * Starts the adapter as a Windows service process. Logging is configured and an event-log source
 * is created if missing. The adapter host always runs, and the store-and-forward host is added
 * only when configuration enables it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Linq;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.StandardAdapter
{
    static class Program
    {
        /// <summary>
        /// Initialises and starts the dorvaFen adapter service
        /// </summary>
        static void Main()
        {
            try
            {
                LogHelper.Configure();

                bool storeAndForwardEnabled = AdapterConfigLoader.StoreAndForwardEnabled;

                LogHelper.WriteInfo("Store and forward setting is: " + storeAndForwardEnabled.ToString());

                // The source is registered in the AppLog log. Creating it needs administrative
                // rights, and a failure lands in the outer catch, so no service runs.
                if (!EventLog.SourceExists(EnumConstants.DORVAFEN_SERVICE_NAME_STORED_FORWARD_OLD))
                {
                    EventLog.WriteEntry(EnumConstants.DORVAFEN_SERVICE_NAME_ADAPTER, "store and forward event source missing.  creating.", EventLogEntryType.Information);

                    EventLog.CreateEventSource(EnumConstants.DORVAFEN_SERVICE_NAME_STORED_FORWARD_OLD, "AppLog");
                }

                // Create the Service Host
                List<ServiceBase> servicesToRun = new List<ServiceBase>();
                servicesToRun.Add(new AdapterServiceHost());

                if (storeAndForwardEnabled)
                    servicesToRun.Add(new StoreAndForwardServiceHost());

                ServiceBase.Run(servicesToRun.ToArray());
            }
            catch(Exception ex)
            {
                // Any startup exception is only written to the event log, and Main then returns
                // normally.
                EventLog.WriteEntry(EnumConstants.DORVAFEN_SERVICE_NAME_ADAPTER,
                    ex.Message + " " + ex.StackTrace,
                    EventLogEntryType.Error);                
            }
        }
    }
}
