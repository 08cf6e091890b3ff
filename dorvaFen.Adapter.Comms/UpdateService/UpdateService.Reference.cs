namespace dorvaFen.Adapter.Comms.UpdateService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UpdateServiceClient : System.ServiceModel.ClientBase<dorvaFen.Adapter.Comms.UpdateService.IUpdateService>, dorvaFen.Adapter.Comms.UpdateService.IUpdateService {
        
        public UpdateServiceClient() {
        }
        
        public UpdateServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public UpdateServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UpdateServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UpdateServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public UpdateInfo UpdateAvailable(string currentThumbPrint, string entityId, string currentVersion, dorvaFen.Adapter.Comms.UpdateService.AutoUpdateType type) {
            return base.Channel.UpdateAvailable(currentThumbPrint, entityId, currentVersion, type);
        }

        public UpdateInfo DorvafenCertificateUpdateAvailable(string currentThumbPrint) {
            return base.Channel.DorvafenCertificateUpdateAvailable(currentThumbPrint);
        }

        public void LogMessage(string currentThumbPrint, string entityId, string area, string message, int typeId) {
            base.Channel.LogMessage(currentThumbPrint, entityId, area, message, typeId);
        }

        public void LogUpdateAttempt(string currentThumbPrint, string entityId, dorvaFen.Adapter.Comms.UpdateService.AutoUpdateType type, int response) {
            base.Channel.LogUpdateAttempt(currentThumbPrint, entityId, type, response);
        }

        public string Echo(string message) {
            return base.Channel.Echo(message);
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateInfo", Namespace="http://schemas.datacontract.org/2004/07/ManagementServiceHost")]
    public class UpdateInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ChecksumField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DownloadUrlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FilenameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool HasUpdateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int UpdateTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VersionField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Checksum {
            get {
                return this.ChecksumField;
            }
            set {
                if ((object.ReferenceEquals(this.ChecksumField, value) != true)) {
                    this.ChecksumField = value;
                    this.RaisePropertyChanged("Checksum");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DownloadUrl {
            get {
                return this.DownloadUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.DownloadUrlField, value) != true)) {
                    this.DownloadUrlField = value;
                    this.RaisePropertyChanged("DownloadUrl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Filename {
            get {
                return this.FilenameField;
            }
            set {
                if ((object.ReferenceEquals(this.FilenameField, value) != true)) {
                    this.FilenameField = value;
                    this.RaisePropertyChanged("Filename");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool HasUpdate {
            get {
                return this.HasUpdateField;
            }
            set {
                if ((this.HasUpdateField.Equals(value) != true)) {
                    this.HasUpdateField = value;
                    this.RaisePropertyChanged("HasUpdate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UpdateType {
            get {
                return this.UpdateTypeField;
            }
            set {
                if ((this.UpdateTypeField.Equals(value) != true)) {
                    this.UpdateTypeField = value;
                    this.RaisePropertyChanged("UpdateType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version {
            get {
                return this.VersionField;
            }
            set {
                if ((object.ReferenceEquals(this.VersionField, value) != true)) {
                    this.VersionField = value;
                    this.RaisePropertyChanged("Version");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
