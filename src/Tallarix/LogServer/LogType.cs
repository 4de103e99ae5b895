namespace Tallarix.LogServer {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LogType", Namespace="http://schemas.datacontract.org/2004/07/Obdafen.ClientWebApi.Contracts")]
    public enum LogType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="LogType/Info")]
        LogTypeInfo = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="LogType/Warning")]
        LogTypeWarning = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="LogType/Error")]
        LogTypeError = 2,
    }
}
