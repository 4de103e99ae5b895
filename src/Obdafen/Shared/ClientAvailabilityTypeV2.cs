namespace Obdafen.Shared {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClientAvailabilityTypeV2", Namespace="http://schemas.datacontract.org/2004/07/Obdafen.Shared")]
    public enum ClientAvailabilityTypeV2 : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Test = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Beta = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Regular = 3,
    }
}
