namespace Tallarix.SyleDex {
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="IVersionManagement")]
public interface IVersionManagement {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/CheckForNewVersion", ReplyAction="http://tempuri.org/IVersionManagement/CheckForNewVersionResponse")]
    Tallarix.SyleDex.CheckForNewVersionResponse CheckForNewVersion(Tallarix.SyleDex.CheckForNewVersionRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/CheckForNewVersion", ReplyAction="http://tempuri.org/IVersionManagement/CheckForNewVersionResponse")]
    System.Threading.Tasks.Task<Tallarix.SyleDex.CheckForNewVersionResponse> CheckForNewVersionAsync(Tallarix.SyleDex.CheckForNewVersionRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/GetNewVersion", ReplyAction="http://tempuri.org/IVersionManagement/GetNewVersionResponse")]
    Tallarix.SyleDex.GetNewVersionResponse GetNewVersion(Tallarix.SyleDex.GetNewVersionRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/GetNewVersion", ReplyAction="http://tempuri.org/IVersionManagement/GetNewVersionResponse")]
    System.Threading.Tasks.Task<Tallarix.SyleDex.GetNewVersionResponse> GetNewVersionAsync(Tallarix.SyleDex.GetNewVersionRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/CheckClientVersion", ReplyAction="http://tempuri.org/IVersionManagement/CheckClientVersionResponse")]
    Tallarix.SyleDex.CheckClientVersionResponse CheckClientVersion(Tallarix.SyleDex.CheckClientVersionRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/CheckClientVersion", ReplyAction="http://tempuri.org/IVersionManagement/CheckClientVersionResponse")]
    System.Threading.Tasks.Task<Tallarix.SyleDex.CheckClientVersionResponse> CheckClientVersionAsync(Tallarix.SyleDex.CheckClientVersionRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/GetNewClientVersion", ReplyAction="http://tempuri.org/IVersionManagement/GetNewClientVersionResponse")]
    Tallarix.SyleDex.GetNewClientVersionResponse GetNewClientVersion(Tallarix.SyleDex.GetNewClientVersionRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/GetNewClientVersion", ReplyAction="http://tempuri.org/IVersionManagement/GetNewClientVersionResponse")]
    System.Threading.Tasks.Task<Tallarix.SyleDex.GetNewClientVersionResponse> GetNewClientVersionAsync(Tallarix.SyleDex.GetNewClientVersionRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/CheckClientType", ReplyAction="http://tempuri.org/IVersionManagement/CheckClientTypeResponse")]
    Tallarix.SyleDex.CheckClientTypeResponse CheckClientType(Tallarix.SyleDex.CheckClientTypeRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/CheckClientType", ReplyAction="http://tempuri.org/IVersionManagement/CheckClientTypeResponse")]
    System.Threading.Tasks.Task<Tallarix.SyleDex.CheckClientTypeResponse> CheckClientTypeAsync(Tallarix.SyleDex.CheckClientTypeRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/CheckCardType", ReplyAction="http://tempuri.org/IVersionManagement/CheckCardTypeResponse")]
    Tallarix.SyleDex.CheckCardTypeResponse CheckCardType(Tallarix.SyleDex.CheckCardTypeRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionManagement/CheckCardType", ReplyAction="http://tempuri.org/IVersionManagement/CheckCardTypeResponse")]
    System.Threading.Tasks.Task<Tallarix.SyleDex.CheckCardTypeResponse> CheckCardTypeAsync(Tallarix.SyleDex.CheckCardTypeRequest request);
}
}
