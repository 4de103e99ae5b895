namespace Tallarix.LogServer {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BasicLogData", Namespace="http://schemas.datacontract.org/2004/07/Obdafen.ClientWebApi.Contracts")]
    public class BasicLogData : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private Tallarix.LogServer.BasicCardData CardDataField;
        
        private string ClientAppVersionField;
        
        private string ConnectivityField;
        
        private System.DateTime LocalDateTimeField;
        
        private Tallarix.LogServer.BasicProductData ProductDataField;
        
        private Tallarix.LogServer.LogType TypeField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Tallarix.LogServer.BasicCardData CardData {
            get {
                return this.CardDataField;
            }
            set {
                this.CardDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ClientAppVersion {
            get {
                return this.ClientAppVersionField;
            }
            set {
                this.ClientAppVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Connectivity {
            get {
                return this.ConnectivityField;
            }
            set {
                this.ConnectivityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LocalDateTime {
            get {
                return this.LocalDateTimeField;
            }
            set {
                this.LocalDateTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Tallarix.LogServer.BasicProductData ProductData {
            get {
                return this.ProductDataField;
            }
            set {
                this.ProductDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Tallarix.LogServer.LogType Type {
            get {
                return this.TypeField;
            }
            set {
                this.TypeField = value;
            }
        }
    }
}
