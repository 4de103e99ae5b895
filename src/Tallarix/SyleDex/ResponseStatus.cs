namespace Tallarix.SyleDex {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseStatus", Namespace="http://schemas.datacontract.org/2004/07/Obdafen.ClientWebApi.Contracts")]
    public enum ResponseStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeneralServerError = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoSerialNumberProvided = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoCardProvided = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoProductProvided = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoFwVersionProvided = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoLogFileProvided = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoClientVersionProvided = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidClientVersion = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoFileSetForProduct = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProductNotFound = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClientIpIsInvalid = 11,
    }
}
