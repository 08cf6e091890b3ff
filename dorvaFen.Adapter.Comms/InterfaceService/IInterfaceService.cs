namespace dorvaFen.Adapter.Comms.InterfaceService {
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using Dorvafen.DrabeNo.DataContracts;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://gateway.example/integration/v1", ConfigurationName="InterfaceService.IInterfaceService")]
    public interface IInterfaceService {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Gateway:Ping:v1:Request", ReplyAction="urn:Dorvafen:Gateway:Ping:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IInterfaceService/PingServiceFaultFault", Name="ServiceFault")]
        Dorvafen.DrabeNo.DataContracts.PingResult[] Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Gateway:AdapterVersionAudit:v1:Request", ReplyAction="urn:Dorvafen:Gateway:AdapterVersionAudit:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IInterfaceService/AdapterVersionAuditServiceFaultFault" +
            "", Name="ServiceFault")]
        Dorvafen.DrabeNo.DataContracts.OperationResult AdapterVersionAudit(string entityId, Dorvafen.DrabeNo.DataContracts.AdapterVersion adapterVersionInformation);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Gateway:ReceiveDorvafenMessage:v1:Request", ReplyAction="urn:Dorvafen:Gateway:ReceiveDorvafenMessage:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IInterfaceService/ReceiveDorvafenMessageServiceFaultFault" +
            "", Name="ServiceFault")]
        Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage ReceiveDorvafenMessage(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage requestMessage);
    }
}
