/*
 * Abstract base for store-and-forward providers, combining the configuration provider model with
 * the IStoreAndForward service contract. It derives the Messages, Errors and Logs folders from
 * BasePath, each ending with a directory separator. Storing, logging, availability checks and
 * forwarding are left to subclasses.
 */
namespace dorvaFen.Adapter.StandardAdapter.StoreAndForward
{
    using System;
    using System.Configuration.Provider;
    using System.IO;
    using Dorvafen.DrabeNo.DataContracts;
    using Dorvafen.DrabeNoAdapter;
    using System.ServiceModel;

    /// <summary>
    /// Single instance mode lets the service host publish the already-initialized provider object
    /// instead of creating its own instance.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public abstract class StoreAndForwardProvider : ProviderBase, IStoreAndForward
    {
        public int IntervalInSeconds { get; set; }
        public string BasePath { get; protected set; }
        protected string LogFilePath
        {
            get
            {
                // Recomputed on every read and named yyyyMMdd.log after the current local day, so
                // logging moves to a new file at midnight.
                return Path.Combine(LogStorePath, String.Format("{0:yyyyMMdd}.log", DateTime.Today));
            }
        }
        public string MessageStorePath 
        {
            get {
                // Recomputed from BasePath on every read, like the other two folder paths.
                return Path.Combine(BasePath, "Messages") + Path.DirectorySeparatorChar;
            }
        }
        public string ErrorStorePath
        {
            get
            {
                return Path.Combine(BasePath, "Errors") + Path.DirectorySeparatorChar;
            }
        }
        public string LogStorePath
        {
            get {
                return Path.Combine(BasePath, "Logs") + Path.DirectorySeparatorChar;
            }
        }

        public string GetMessageStorePath()
        {
            return MessageStorePath;
        }

        public string GetErrorStorePath()
        {
            return ErrorStorePath;
        }

        public string GetLogStorePath()
        {
            return LogStorePath;
        }

        public abstract void StoreMessage(DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId);
        public abstract void LogActivity(string prescriptionScid, string prescriptionGuid, ActivityType activityType, string filename, string errorMessage);
        public abstract bool IsMessagesToForward();
        public abstract bool IsDorvafenGatewayAvailable(string senderNo);
        public abstract void ForwardMessages();
    }
}
