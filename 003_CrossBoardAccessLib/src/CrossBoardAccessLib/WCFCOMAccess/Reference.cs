namespace Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SerializedObject", Namespace="http://schemas.datacontract.org/2004/07/Sydevia.Devices.ShareCOMAccessServ" +
        "ice")]
    public class SerializedObject : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private byte[] _dataField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public byte[] _data {
            get {
                return this._dataField;
            }
            set {
                if ((object.ReferenceEquals(this._dataField, value) != true)) {
                    this._dataField = value;
                    this.RaisePropertyChanged("_data");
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
    
    [System.Runtime.Serialization.DataContractAttribute(Name="OperationResult", Namespace="http://schemas.datacontract.org/2004/07/Sydevia.Devices.ShareCOMAccessServ" +
        "ice")]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class OperationResult : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int ErrorCodeField;
        
        private string ErrorDescriptionField;
        
        private string ReceivedField;
        
        private string SentField;
        
        private byte[] _exceptionField;
        
        private byte[] _retField;
        
        private bool isSuccessField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int ErrorCode {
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
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string ErrorDescription {
            get {
                return this.ErrorDescriptionField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrorDescriptionField, value) != true)) {
                    this.ErrorDescriptionField = value;
                    this.RaisePropertyChanged("ErrorDescription");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Received {
            get {
                return this.ReceivedField;
            }
            set {
                if ((object.ReferenceEquals(this.ReceivedField, value) != true)) {
                    this.ReceivedField = value;
                    this.RaisePropertyChanged("Received");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Sent {
            get {
                return this.SentField;
            }
            set {
                if ((object.ReferenceEquals(this.SentField, value) != true)) {
                    this.SentField = value;
                    this.RaisePropertyChanged("Sent");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public byte[] _exception {
            get {
                return this._exceptionField;
            }
            set {
                if ((object.ReferenceEquals(this._exceptionField, value) != true)) {
                    this._exceptionField = value;
                    this.RaisePropertyChanged("_exception");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public byte[] _ret {
            get {
                return this._retField;
            }
            set {
                if ((object.ReferenceEquals(this._retField, value) != true)) {
                    this._retField = value;
                    this.RaisePropertyChanged("_ret");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool isSuccess {
            get {
                return this.isSuccessField;
            }
            set {
                if ((this.isSuccessField.Equals(value) != true)) {
                    this.isSuccessField = value;
                    this.RaisePropertyChanged("isSuccess");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ShareCOMAccessService", ConfigurationName="WCFCOMAccess.ICOMAccess")]
    public interface ICOMAccess {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ShareCOMAccessService/ICOMAccess/GetRegisteredDevices", ReplyAction="http://ShareCOMAccessService/ICOMAccess/GetRegisteredDevicesResponse")]
        System.Guid[] GetRegisteredDevices(Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.DType type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ShareCOMAccessService/ICOMAccess/Connect", ReplyAction="http://ShareCOMAccessService/ICOMAccess/ConnectResponse")]
        System.Guid Connect(Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.DType type, Sydevia.Devices.Common.DeviceConnectionParams parms, bool isSaveSettings);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ShareCOMAccessService/ICOMAccess/TestConnection", ReplyAction="http://ShareCOMAccessService/ICOMAccess/TestConnectionResponse")]
        bool TestConnection(Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.DType type, Sydevia.Devices.Common.DeviceConnectionParams parms);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ShareCOMAccessService/ICOMAccess/DoDeviceOperation", ReplyAction="http://ShareCOMAccessService/ICOMAccess/DoDeviceOperationResponse")]
        Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.OperationResult DoDeviceOperation(System.Guid device, string op, Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.SerializedObject[] _params);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class COMAccessClient : System.ServiceModel.ClientBase<Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.ICOMAccess>, Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.ICOMAccess {
        
        public COMAccessClient() {
        }
        
        public COMAccessClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public COMAccessClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public COMAccessClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public COMAccessClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Guid[] GetRegisteredDevices(Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.DType type) {
            return base.Channel.GetRegisteredDevices(type);
        }
        
        public System.Guid Connect(Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.DType type, Sydevia.Devices.Common.DeviceConnectionParams parms, bool isSaveSettings) {
            return base.Channel.Connect(type, parms, isSaveSettings);
        }
        
        public bool TestConnection(Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.DType type, Sydevia.Devices.Common.DeviceConnectionParams parms) {
            return base.Channel.TestConnection(type, parms);
        }
        
        Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.OperationResult Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.ICOMAccess.DoDeviceOperation(System.Guid device, string op, Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.SerializedObject[] _params) {
            return base.Channel.DoDeviceOperation(device, op, _params);
        }
        
        public OperationResult DoDeviceOperation(System.Guid device, string op, Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.SerializedObject[] _params) {
            return ((Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess.ICOMAccess)(this)).DoDeviceOperation(device, op, _params);
        }
    }
}
