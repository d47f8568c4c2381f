namespace GALVILOR.CALL.MessageInterpreter.DAPBSProxy {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
    [System.SerializableAttribute()]
    public partial class DAPException : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short ErrorCodeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InnerExceptionMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StackTraceField;
        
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
        public short ErrorCode {
            get {
                return this.ErrorCodeField;
            }
            set {
                if ((this.ErrorCodeField.Equals(value) != true)) {
                    this.ErrorCodeField = value;
                    this.RaisePropertyChanged("ErrorCode");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InnerExceptionMessage {
            get {
                return this.InnerExceptionMessageField;
            }
            set {
                if ((object.ReferenceEquals(this.InnerExceptionMessageField, value) != true)) {
                    this.InnerExceptionMessageField = value;
                    this.RaisePropertyChanged("InnerExceptionMessage");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageField, value) != true)) {
                    this.MessageField = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StackTrace {
            get {
                return this.StackTraceField;
            }
            set {
                if ((object.ReferenceEquals(this.StackTraceField, value) != true)) {
                    this.StackTraceField = value;
                    this.RaisePropertyChanged("StackTrace");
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorCodes", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
    public enum ErrorCodes {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SUCCESS = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ERROR = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DAPError = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyLoggedIn = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LoggingInFromOtherTerminal = 4,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="DAPBSProxy.IDAPBSService", CallbackContract=typeof(GALVILOR.CALL.MessageInterpreter.DAPBSProxy.IDAPBSServiceCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IDAPBSService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPBSService/Register", ReplyAction="http://tempuri.org/IDAPBSService/RegisterResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPBSProxy.DAPException), Action="http://tempuri.org/IDAPBSService/RegisterDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        GALVILOR.CALL.MessageInterpreter.DAPBSProxy.ErrorCodes Register(string userId, int corelationId, int membernumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPBSService/Register", ReplyAction="http://tempuri.org/IDAPBSService/RegisterResponse")]
        System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPBSProxy.ErrorCodes> RegisterAsync(string userId, int corelationId, int membernumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPBSService/HeartBeat", ReplyAction="http://tempuri.org/IDAPBSService/HeartBeatResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPBSProxy.DAPException), Action="http://tempuri.org/IDAPBSService/HeartBeatDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        void HeartBeat();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPBSService/HeartBeat", ReplyAction="http://tempuri.org/IDAPBSService/HeartBeatResponse")]
        System.Threading.Tasks.Task HeartBeatAsync();
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IDAPBSServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDAPBSService/Receive")]
        void Receive(byte[] Data);
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DAPBSServiceClient : System.ServiceModel.DuplexClientBase<GALVILOR.CALL.MessageInterpreter.DAPBSProxy.IDAPBSService>, GALVILOR.CALL.MessageInterpreter.DAPBSProxy.IDAPBSService {
        
        public DAPBSServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public DAPBSServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public DAPBSServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public DAPBSServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public DAPBSServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public GALVILOR.CALL.MessageInterpreter.DAPBSProxy.ErrorCodes Register(string userId, int corelationId, int membernumber) {
            return base.Channel.Register(userId, corelationId, membernumber);
        }
        
        public System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPBSProxy.ErrorCodes> RegisterAsync(string userId, int corelationId, int membernumber) {
            return base.Channel.RegisterAsync(userId, corelationId, membernumber);
        }
        
        public void HeartBeat() {
            base.Channel.HeartBeat();
        }
        
        public System.Threading.Tasks.Task HeartBeatAsync() {
            return base.Channel.HeartBeatAsync();
        }
    }
}
