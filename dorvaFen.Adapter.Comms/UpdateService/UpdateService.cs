namespace dorvaFen.Adapter.Comms.UpdateService {
    using System;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using Dorvafen.DrabeNo.DataContracts;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AutoUpdateType", Namespace="http://schemas.datacontract.org/2004/07/ManagementServiceHost")]
    public enum AutoUpdateType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Adapter = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Management = 1,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://gateway.example/integration/v1", ConfigurationName="UpdateService.IUpdateService")]
    public interface IUpdateService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/Echo", ReplyAction="http://gateway.example/integration/v1/IUpdateService/EchoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/EchoServiceFaultFault", Name="ServiceFault" +
            "")]
        string Echo(string message);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/UpdateAvailable", ReplyAction="http://gateway.example/integration/v1/IUpdateService/UpdateAvailableResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/UpdateAvailableServiceFaultFault" +
            "", Name="ServiceFault")]
        UpdateInfo UpdateAvailable(string currentThumbPrint, string entityId, string currentVersion, AutoUpdateType type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/DorvafenCertificateUpdateAvailable", ReplyAction="http://gateway.example/integration/v1/IUpdateService/DorvafenCertificateUpdateAvailableResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/DorvafenCertificateUpdateAvailableService" +
            "FaultFault", Name="ServiceFault")]
        UpdateInfo DorvafenCertificateUpdateAvailable(string currentThumbPrint);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/LogMessage", ReplyAction="http://gateway.example/integration/v1/IUpdateService/LogMessageResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/LogMessageServiceFaultFault", Name="ServiceFault")]
        void LogMessage(string currentThumbPrint, string entityId, string area, string message, int typeId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/LogUpdateAttempt", ReplyAction="http://gateway.example/integration/v1/IUpdateService/LogUpdateAttemptResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.DrabeNo.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/LogUpdateAttemptServiceFaultFault" +
            "", Name="ServiceFault")]
        void LogUpdateAttempt(string currentThumbPrint, string entityId, AutoUpdateType type, int response);
    }
}
