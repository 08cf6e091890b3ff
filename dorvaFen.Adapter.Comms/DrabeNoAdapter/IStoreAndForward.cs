namespace Dorvafen.DrabeNoAdapter
{
    using System;
    using System.ServiceModel;
    using Dorvafen.DrabeNo.DataContracts;

    /// <summary>
    /// Store and forward activity types.
    /// </summary>
    public enum ActivityType
    {
        /// <summary>
        /// The stored values are a message written to the store, a forward that succeeded, and a
        /// forward that failed.
        /// </summary>
        Stored,
        SendCompleted,
        SendFailed
    }

    /// <summary>
    /// Interface for using store and forward functionality.
    /// </summary>
    [ServiceContract(Namespace = "http://gateway.example/integration/v1")]
    public interface IStoreAndForward
    {
        /// <summary>
        /// Stores the dorvafen message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="conversationId">The conversation id.</param>
        /// <param name="destinationId">The destination id.</param>
        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Response")]
        [FaultContractAttribute(typeof(ServiceFault))]
        void StoreMessage(DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId);

        /// <summary>
        /// Logs the activity.
        /// </summary>
        /// <param name="prescriptionScid">The prescription scid.</param>
        /// <param name="prescriptionGuid">The prescription GUID.</param>
        /// <param name="activityType">Type of the activity.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="errorMessage">The error message.</param>
        void LogActivity(string prescriptionScid, string prescriptionGuid, ActivityType activityType, string filename, string errorMessage);

        /// <summary>
        /// Determines whether messages to forward.
        /// </summary>
        /// <returns>True/False</returns>
        bool IsMessagesToForward();

        /// <summary>
        /// Determines whether dorvafen gateway available.
        /// </summary>
        /// <param name="senderNo">The sender no.</param>
        /// <returns>True/False</returns>
        bool IsDorvafenGatewayAvailable(string senderNo);

        /// <summary>
        /// Forwards the messages.
        /// </summary>
        void ForwardMessages();

        /// <summary>
        /// Gets the interval in seconds.
        /// </summary>
        int IntervalInSeconds { get; set; }

        /// <summary>
        /// Gets the path of the message store.
        /// </summary>
        /// <returns>path of the message store.</returns>
        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:GetMessageStorePath:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:GetMessageStorePath:v1:Response")]
        [FaultContractAttribute(typeof(ServiceFault))]
        string GetMessageStorePath();

        /// <summary>
        /// Gets the error store path.
        /// </summary>
        /// <returns>folder to store failed to forwarded messages.</returns>
        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:GetErrorStorePath:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:GetErrorStorePath:v1:Response")]
        [FaultContractAttribute(typeof(ServiceFault))]
        string GetErrorStorePath();

        /// <summary>
        /// Gets the log store path.
        /// </summary>
        /// <returns>path to store adapter log session with the gateway.</returns>
        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:GetLogStorePath:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:GetLogStorePath:v1:Response")]
        [FaultContractAttribute(typeof(ServiceFault))]
        string GetLogStorePath();
    }
}
