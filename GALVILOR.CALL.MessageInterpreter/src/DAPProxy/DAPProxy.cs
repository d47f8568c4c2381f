namespace GALVILOR.CALL.MessageInterpreter.DAPProxy {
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
    [System.Runtime.Serialization.DataContractAttribute(Name="ConnectStatus", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
    public enum ConnectStatus {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InteractiveDisconnect = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InteractiveReconnect = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InteractiveFail = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BroadcastDisconnect = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BroadcastReconnect = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BroadcastFail = 5,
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ReRegisterErrorCodes", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
    public enum ReRegisterErrorCodes {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SUCCESS = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ERROR = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        INTERACTIVE_DISC = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BROADCAST_DISC = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        II_BB_DISC = 4,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="DAPProxy.IDAPService", CallbackContract=typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.IDAPServiceCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IDAPService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/Send", ReplyAction="http://tempuri.org/IDAPService/SendResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/SendDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes Send(byte[] data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/Send", ReplyAction="http://tempuri.org/IDAPService/SendResponse")]
        System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> SendAsync(byte[] data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/Login", ReplyAction="http://tempuri.org/IDAPService/LoginResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/LoginDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes Login(string userName, byte[] Data, int membernumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/Login", ReplyAction="http://tempuri.org/IDAPService/LoginResponse")]
        System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> LoginAsync(string userName, byte[] Data, int membernumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/Register", ReplyAction="http://tempuri.org/IDAPService/RegisterResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/RegisterDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes Register(string userName, string userNumber, int corelationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/Register", ReplyAction="http://tempuri.org/IDAPService/RegisterResponse")]
        System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> RegisterAsync(string userName, string userNumber, int corelationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/DeRegister", ReplyAction="http://tempuri.org/IDAPService/DeRegisterResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/DeRegisterDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes DeRegister(string userNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/DeRegister", ReplyAction="http://tempuri.org/IDAPService/DeRegisterResponse")]
        System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> DeRegisterAsync(string userNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/ReRegister", ReplyAction="http://tempuri.org/IDAPService/ReRegisterResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/ReRegisterDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        GALVILOR.CALL.MessageInterpreter.DAPProxy.ReRegisterErrorCodes ReRegister(string userNumber, int corelationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/ReRegister", ReplyAction="http://tempuri.org/IDAPService/ReRegisterResponse")]
        System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ReRegisterErrorCodes> ReRegisterAsync(string userNumber, int corelationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/HeartBeat", ReplyAction="http://tempuri.org/IDAPService/HeartBeatResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/HeartBeatDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        void HeartBeat();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/HeartBeat", ReplyAction="http://tempuri.org/IDAPService/HeartBeatResponse")]
        System.Threading.Tasks.Task HeartBeatAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/NofUsersLoggedIn", ReplyAction="http://tempuri.org/IDAPService/NofUsersLoggedInResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/NofUsersLoggedInDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        int NofUsersLoggedIn();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/NofUsersLoggedIn", ReplyAction="http://tempuri.org/IDAPService/NofUsersLoggedInResponse")]
        System.Threading.Tasks.Task<int> NofUsersLoggedInAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/DAPLogin", ReplyAction="http://tempuri.org/IDAPService/DAPLoginResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/DAPLoginDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes DAPLogin();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/DAPLogin", ReplyAction="http://tempuri.org/IDAPService/DAPLoginResponse")]
        System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> DAPLoginAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/DAPLogOff", ReplyAction="http://tempuri.org/IDAPService/DAPLogOffResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/DAPLogOffDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes DAPLogOff();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/DAPLogOff", ReplyAction="http://tempuri.org/IDAPService/DAPLogOffResponse")]
        System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> DAPLogOffAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/CertificateExpiryDetails", ReplyAction="http://tempuri.org/IDAPService/CertificateExpiryDetailsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/CertificateExpiryDetailsDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        string CertificateExpiryDetails();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/CertificateExpiryDetails", ReplyAction="http://tempuri.org/IDAPService/CertificateExpiryDetailsResponse")]
        System.Threading.Tasks.Task<string> CertificateExpiryDetailsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/GetChallenge", ReplyAction="http://tempuri.org/IDAPService/GetChallengeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/GetChallengeDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        string GetChallenge();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/GetChallenge", ReplyAction="http://tempuri.org/IDAPService/GetChallengeResponse")]
        System.Threading.Tasks.Task<string> GetChallengeAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/ValidateLogin", ReplyAction="http://tempuri.org/IDAPService/ValidateLoginResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GALVILOR.CALL.MessageInterpreter.DAPProxy.DAPException), Action="http://tempuri.org/IDAPService/ValidateLoginDAPExceptionFault", Name="DAPException", Namespace="http://schemas.datacontract.org/2004/07/GALVILOR.DAP")]
        GALVILOR.COMMON.NexusSigner.VerifyResponse ValidateLogin(string challenge, string signature);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDAPService/ValidateLogin", ReplyAction="http://tempuri.org/IDAPService/ValidateLoginResponse")]
        System.Threading.Tasks.Task<GALVILOR.COMMON.NexusSigner.VerifyResponse> ValidateLoginAsync(string challenge, string signature);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IDAPServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDAPService/Receive")]
        void Receive(byte[] Data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDAPService/ForcelogOut")]
        void ForcelogOut();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDAPService/ConnectionStatusChange")]
        void ConnectionStatusChange(GALVILOR.CALL.MessageInterpreter.DAPProxy.ConnectStatus status);
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DAPServiceClient : System.ServiceModel.DuplexClientBase<GALVILOR.CALL.MessageInterpreter.DAPProxy.IDAPService>, GALVILOR.CALL.MessageInterpreter.DAPProxy.IDAPService {
        
        public DAPServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public DAPServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public DAPServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public DAPServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public DAPServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes Send(byte[] data) {
            return base.Channel.Send(data);
        }
        
        public System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> SendAsync(byte[] data) {
            return base.Channel.SendAsync(data);
        }
        
        public GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes Login(string userName, byte[] Data, int membernumber) {
            return base.Channel.Login(userName, Data, membernumber);
        }
        
        public System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> LoginAsync(string userName, byte[] Data, int membernumber) {
            return base.Channel.LoginAsync(userName, Data, membernumber);
        }
        
        public GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes Register(string userName, string userNumber, int corelationId) {
            return base.Channel.Register(userName, userNumber, corelationId);
        }
        
        public System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> RegisterAsync(string userName, string userNumber, int corelationId) {
            return base.Channel.RegisterAsync(userName, userNumber, corelationId);
        }
        
        public GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes DeRegister(string userNumber) {
            return base.Channel.DeRegister(userNumber);
        }
        
        public System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> DeRegisterAsync(string userNumber) {
            return base.Channel.DeRegisterAsync(userNumber);
        }
        
        public GALVILOR.CALL.MessageInterpreter.DAPProxy.ReRegisterErrorCodes ReRegister(string userNumber, int corelationId) {
            return base.Channel.ReRegister(userNumber, corelationId);
        }
        
        public System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ReRegisterErrorCodes> ReRegisterAsync(string userNumber, int corelationId) {
            return base.Channel.ReRegisterAsync(userNumber, corelationId);
        }
        
        public void HeartBeat() {
            base.Channel.HeartBeat();
        }
        
        public System.Threading.Tasks.Task HeartBeatAsync() {
            return base.Channel.HeartBeatAsync();
        }
        
        public int NofUsersLoggedIn() {
            return base.Channel.NofUsersLoggedIn();
        }
        
        public System.Threading.Tasks.Task<int> NofUsersLoggedInAsync() {
            return base.Channel.NofUsersLoggedInAsync();
        }
        
        public GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes DAPLogin() {
            return base.Channel.DAPLogin();
        }
        
        public System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> DAPLoginAsync() {
            return base.Channel.DAPLoginAsync();
        }
        
        public GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes DAPLogOff() {
            return base.Channel.DAPLogOff();
        }
        
        public System.Threading.Tasks.Task<GALVILOR.CALL.MessageInterpreter.DAPProxy.ErrorCodes> DAPLogOffAsync() {
            return base.Channel.DAPLogOffAsync();
        }
        
        public string CertificateExpiryDetails() {
            return base.Channel.CertificateExpiryDetails();
        }
        
        public System.Threading.Tasks.Task<string> CertificateExpiryDetailsAsync() {
            return base.Channel.CertificateExpiryDetailsAsync();
        }
        
        public string GetChallenge() {
            return base.Channel.GetChallenge();
        }
        
        public System.Threading.Tasks.Task<string> GetChallengeAsync() {
            return base.Channel.GetChallengeAsync();
        }
        
        public GALVILOR.COMMON.NexusSigner.VerifyResponse ValidateLogin(string challenge, string signature) {
            return base.Channel.ValidateLogin(challenge, signature);
        }
        
        public System.Threading.Tasks.Task<GALVILOR.COMMON.NexusSigner.VerifyResponse> ValidateLoginAsync(string challenge, string signature) {
            return base.Channel.ValidateLoginAsync(challenge, signature);
        }
    }
}
