namespace Tallarix.LogServer {
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="ILogging")]
public interface ILogging {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILogging/SendLogMessage", ReplyAction="http://tempuri.org/ILogging/SendLogMessageResponse")]
    Tallarix.LogServer.BasicResponseData SendLogMessage(Tallarix.LogServer.LogMessage logMessage);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILogging/SendLogMessage", ReplyAction="http://tempuri.org/ILogging/SendLogMessageResponse")]
    System.Threading.Tasks.Task<Tallarix.LogServer.BasicResponseData> SendLogMessageAsync(Tallarix.LogServer.LogMessage logMessage);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILogging/SendLogFile", ReplyAction="http://tempuri.org/ILogging/SendLogFileResponse")]
    Tallarix.LogServer.BasicResponseData SendLogFile(Tallarix.LogServer.LogFileMessage logFileMessage);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILogging/SendLogFile", ReplyAction="http://tempuri.org/ILogging/SendLogFileResponse")]
    System.Threading.Tasks.Task<Tallarix.LogServer.BasicResponseData> SendLogFileAsync(Tallarix.LogServer.LogFileMessage logFileMessage);
}
}
