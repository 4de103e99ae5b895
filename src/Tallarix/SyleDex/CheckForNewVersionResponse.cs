namespace Tallarix.SyleDex {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CheckForNewVersionResponse", Namespace="http://schemas.datacontract.org/2004/07/Obdafen.ClientWebApi.Contracts")]
    public class CheckForNewVersionResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ActiveVersionField;
        
        private Tallarix.SyleDex.GeneralData GeneralDataField;
        
        private bool NewVersionExistsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ActiveVersion {
            get {
                return this.ActiveVersionField;
            }
            set {
                this.ActiveVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Tallarix.SyleDex.GeneralData GeneralData {
            get {
                return this.GeneralDataField;
            }
            set {
                this.GeneralDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NewVersionExists {
            get {
                return this.NewVersionExistsField;
            }
            set {
                this.NewVersionExistsField = value;
            }
        }
    }
}
