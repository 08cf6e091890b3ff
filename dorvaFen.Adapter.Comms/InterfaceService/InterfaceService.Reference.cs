namespace dorvaFen.Adapter.Comms.InterfaceService {
    using Dorvafen.DrabeNo.DataContracts;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class InterfaceServiceClient : System.ServiceModel.ClientBase<dorvaFen.Adapter.Comms.InterfaceService.IInterfaceService>, dorvaFen.Adapter.Comms.InterfaceService.IInterfaceService {
        
        public InterfaceServiceClient() {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InterfaceServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public Dorvafen.DrabeNo.DataContracts.PingResult[] Ping() {
            return base.Channel.Ping();
        }

        public Dorvafen.DrabeNo.DataContracts.OperationResult AdapterVersionAudit(string entityId, Dorvafen.DrabeNo.DataContracts.AdapterVersion adapterVersionInformation) {
            return base.Channel.AdapterVersionAudit(entityId, adapterVersionInformation);
        }

        public Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage ReceiveDorvafenMessage(Dorvafen.DrabeNo.DataContracts.DorvafenAdapterMessage requestMessage) {
            return base.Channel.ReceiveDorvafenMessage(requestMessage);
        }
    }
}
