namespace Dorvafen.DrabeNoAdapter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Xml.Serialization;
    using Dorvafen.DrabeNo.DataContracts;

    /// <summary>
    /// Represents the contract for the outbound service exposed by the adapter.
    /// </summary>
    [System.ServiceModel.ServiceContract(Namespace = "http://gateway.example/integration/v1")]
    public interface IDrabeNoAdapterOutbound
    {
        /// <summary>
        /// Generates an SCID.
        /// </summary>
        /// <returns>A script control identifier.</returns>
        [System.ServiceModel.OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServiceFault))]   
        string GenerateSCID();

        /// <summary>
        /// Generates an SCID with the following specified healthIdCode.
        /// </summary>
        /// <param name="healthIdCode">The health identity code to be used for SCID generation.</param>
        /// <returns>
        /// A script control identifier.
        /// </returns>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithHealthIdCode:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithHealthIdCode:v1:Response")]
        [FaultContractAttribute(typeof(ServiceFault))]
        string GenerateSCIDWithHealthIdCode(string healthIdCode);

        /// <summary>
        /// Generates an SCID with the following sender id.
        /// </summary>
        /// <param name="senderid">The senderid.</param>
        /// <returns>
        /// A script control identifier.
        /// </returns>
        [System.ServiceModel.OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServiceFault))]
        string GenerateSCIDWithSenderId(string senderid);

        /// <summary>
        /// Generates an SCID with the following sender id and the specified healthIdCode.
        /// </summary>
        /// <param name="senderid">The senderid.</param>
        /// <param name="healthIdCode">The health identity code to be used for SCID generation.</param>
        /// <returns>
        /// A script control identifier.
        /// </returns>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderIdAndHealthIdCode:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderIdAndHealthIdCode:v1:Response")]
        [FaultContractAttribute(typeof(ServiceFault))]
        string GenerateSCIDWithSenderIdAndHealthIdCode(string senderid, string healthIdCode);

        /// <summary>
        /// Sends an Dorvafen message to the gateway adapter service.
        /// </summary>
        /// <param name="message">The dorvafen message envelope.</param>
        /// <param name="messagetype">Type of the message.</param>
        /// <param name="conversationid">The dorvafen message conversation id.</param>
        /// <param name="destinationid">The dorvafen gateway entity id.</param>
        /// <returns>Response from the destination service.</returns>
        [System.ServiceModel.OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServiceFault))]
        DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, Guid conversationid, string destinationid);

        /// <summary>
        /// Sends Dorvafen message.
        /// </summary>
        /// <param name="message">The dorvafen message envelope.</param>
        /// <param name="messagetype">Type of the message.</param>
        /// <param name="conversationid">The conversationid.</param>
        /// <param name="senderid">The senderid.</param>
        /// <param name="destinationid">The destinationid.</param>
        /// <returns>
        /// Response from the destination service.
        /// </returns>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Response")]
        [FaultContractAttribute(typeof(ServiceFault))]
        DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid);

        /// <summary>
        /// Perform a health check of the interface service.
        /// </summary>
        /// <returns>
        /// List of health check responses.
        /// </returns>
        [System.ServiceModel.OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServiceFault))]
        List<PingResult> Ping();

        /// <summary>
        /// Perform a health check of the interface service.
        /// </summary>
        /// <param name="senderId">senderId to which the messages will send.</param>
        /// <returns>
        /// List of health check responses.
        /// </returns>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Response")]
        [FaultContractAttribute(typeof(ServiceFault))]
        List<PingResult> PingWithSenderId(string senderId);


        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <returns>the version of the adapter service.</returns>
        [System.ServiceModel.OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Response")]
        [FaultContractAttribute(typeof(ServiceFault))]
        AdapterVersion GetAdapterVersion();
    }
}
