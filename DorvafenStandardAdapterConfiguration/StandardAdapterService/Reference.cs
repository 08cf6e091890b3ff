namespace Dorvafen.StandardAdapter.Configuration.UI.StandardAdapterService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://gateway.example/integration/v1", ConfigurationName="StandardAdapterService.IDrabeNoAdapterOutbound")]
    public interface IDrabeNoAdapterOutbound {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://drabeno.example/integration/v1/IDrabeNoAdapterOutbound/GenerateSCIDServiceFaultF" +
            "ault", Name="ServiceFault")]
        string GenerateSCID();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://drabeno.example/integration/v1/IDrabeNoAdapterOutbound/GenerateSCIDWithSenderI" +
            "dServiceFaultFault", Name="ServiceFault")]
        string GenerateSCIDWithSenderId(string senderid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://drabeno.example/integration/v1/IDrabeNoAdapterOutbound/SendDorvafenMessageServiceFa" +
            "ultFault", Name="ServiceFault")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.PingResult[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.PingResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessageHeader))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterServiceProvider))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMesssageStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.AdapterVersion))]
        Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, System.Guid conversationid, string destinationid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://drabeno.example/integration/v1/IDrabeNoAdapterOutbound/SendDorvafenMessageWith" +
            "SenderIdServiceFaultFault", Name="ServiceFault")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.PingResult[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.PingResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessageHeader))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterServiceProvider))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMesssageStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.DrabeNo.DataContracts.AdapterVersion))]
        Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, System.Guid conversationid, string senderid, string destinationid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:Ping:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:Ping:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://drabeno.example/integration/v1/IDrabeNoAdapterOutbound/PingServiceFaultFault" +
            "", Name="ServiceFault")]
        Dorvafen.DrabeNo.DataContracts.PingResult[] Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://drabeno.example/integration/v1/IDrabeNoAdapterOutbound/PingWithSenderIdServic" +
            "eFaultFault", Name="ServiceFault")]
        Dorvafen.DrabeNo.DataContracts.PingResult[] PingWithSenderId(string senderId);

        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://drabeno.example/integration/v1/IDrabeNoAdapterOutbound/GetAdapterVersionServ" +
            "iceFaultFault", Name="ServiceFault")]
        Dorvafen.DrabeNo.DataContracts.AdapterVersion GetAdapterVersion();
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class DrabeNoAdapterOutboundClient : System.ServiceModel.ClientBase<Dorvafen.StandardAdapter.Configuration.UI.StandardAdapterService.IDrabeNoAdapterOutbound>, Dorvafen.StandardAdapter.Configuration.UI.StandardAdapterService.IDrabeNoAdapterOutbound {
    
        /// <remarks/>
        public DrabeNoAdapterOutboundClient() {
        }
        
        /// <remarks/>
        public DrabeNoAdapterOutboundClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public DrabeNoAdapterOutboundClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public DrabeNoAdapterOutboundClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public DrabeNoAdapterOutboundClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public string GenerateSCID() {
            return base.Channel.GenerateSCID();
        }
        
        /// <remarks/>
        public string GenerateSCIDWithSenderId(string senderid) {
            return base.Channel.GenerateSCIDWithSenderId(senderid);
        }
        
        /// <remarks/>
        public Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, System.Guid conversationid, string destinationid) {
            return base.Channel.SendDorvafenMessage(message, messagetype, conversationid, destinationid);
        }
        
        /// <remarks/>
        public Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, System.Guid conversationid, string senderid, string destinationid) {
            return base.Channel.SendDorvafenMessageWithSenderId(message, messagetype, conversationid, senderid, destinationid);
        }
        
        /// <remarks/>
        public Dorvafen.DrabeNo.DataContracts.PingResult[] Ping() {
            return base.Channel.Ping();
        }
        
        /// <remarks/>
        public Dorvafen.DrabeNo.DataContracts.PingResult[] PingWithSenderId(string senderId) {
            return base.Channel.PingWithSenderId(senderId);
        }

        /// <remarks/>
        public Dorvafen.DrabeNo.DataContracts.AdapterVersion GetAdapterVersion() {
            return base.Channel.GetAdapterVersion();
        }
    }
}
