namespace Obdafen.Shared {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AvailabilityType", Namespace="http://schemas.datacontract.org/2004/07/Obdafen.Shared")]
    public enum AvailabilityType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Test = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Beta = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Limited = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Regular = 4,
    }
}
