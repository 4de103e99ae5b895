#pragma warning disable 1591

namespace Tallarix.LogServer {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LoggingClient : System.ServiceModel.ClientBase<Tallarix.LogServer.ILogging>, Tallarix.LogServer.ILogging {
        
        public LoggingClient() {
        }
        
        public LoggingClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LoggingClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LoggingClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LoggingClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Tallarix.LogServer.BasicResponseData SendLogMessage(Tallarix.LogServer.LogMessage logMessage) {
            return base.Channel.SendLogMessage(logMessage);
        }
        
        public System.Threading.Tasks.Task<Tallarix.LogServer.BasicResponseData> SendLogMessageAsync(Tallarix.LogServer.LogMessage logMessage) {
            return base.Channel.SendLogMessageAsync(logMessage);
        }
        
        public Tallarix.LogServer.BasicResponseData SendLogFile(Tallarix.LogServer.LogFileMessage logFileMessage) {
            return base.Channel.SendLogFile(logFileMessage);
        }
        
        public System.Threading.Tasks.Task<Tallarix.LogServer.BasicResponseData> SendLogFileAsync(Tallarix.LogServer.LogFileMessage logFileMessage) {
            return base.Channel.SendLogFileAsync(logFileMessage);
        }
    }
}
#pragma warning restore 1591
