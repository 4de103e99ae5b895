namespace Tallarix.LogServer {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExtendedCardData", Namespace="http://schemas.datacontract.org/2004/07/Obdafen.ClientWebApi.Contracts")]
    public class ExtendedCardData : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string BandWidthField;
        
        private string MACAdressField;
        
        private string[] RegisteredDevicesField;
        
        private string SBusModeField;
        
        private string SubregionField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BandWidth {
            get {
                return this.BandWidthField;
            }
            set {
                this.BandWidthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MACAdress {
            get {
                return this.MACAdressField;
            }
            set {
                this.MACAdressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] RegisteredDevices {
            get {
                return this.RegisteredDevicesField;
            }
            set {
                this.RegisteredDevicesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SBusMode {
            get {
                return this.SBusModeField;
            }
            set {
                this.SBusModeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Subregion {
            get {
                return this.SubregionField;
            }
            set {
                this.SubregionField = value;
            }
        }
    }
}
