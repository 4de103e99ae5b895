namespace Obdafen.Shared {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClientVersionStatus", Namespace="http://schemas.datacontract.org/2004/07/Obdafen.Shared")]
    public enum ClientVersionStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Current = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NewerAvailable = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Obsolete = 3,
    }
}
