#pragma warning disable 1591

namespace Tallarix.SyleDex {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class VersionManagementClient : System.ServiceModel.ClientBase<Tallarix.SyleDex.IVersionManagement>, Tallarix.SyleDex.IVersionManagement {
        
        public VersionManagementClient() {
        }
        
        public VersionManagementClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public VersionManagementClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VersionManagementClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VersionManagementClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Tallarix.SyleDex.CheckForNewVersionResponse CheckForNewVersion(Tallarix.SyleDex.CheckForNewVersionRequest request) {
            return base.Channel.CheckForNewVersion(request);
        }
        
        public System.Threading.Tasks.Task<Tallarix.SyleDex.CheckForNewVersionResponse> CheckForNewVersionAsync(Tallarix.SyleDex.CheckForNewVersionRequest request) {
            return base.Channel.CheckForNewVersionAsync(request);
        }
        
        public Tallarix.SyleDex.GetNewVersionResponse GetNewVersion(Tallarix.SyleDex.GetNewVersionRequest request) {
            return base.Channel.GetNewVersion(request);
        }
        
        public System.Threading.Tasks.Task<Tallarix.SyleDex.GetNewVersionResponse> GetNewVersionAsync(Tallarix.SyleDex.GetNewVersionRequest request) {
            return base.Channel.GetNewVersionAsync(request);
        }
        
        public Tallarix.SyleDex.CheckClientVersionResponse CheckClientVersion(Tallarix.SyleDex.CheckClientVersionRequest request) {
            return base.Channel.CheckClientVersion(request);
        }
        
        public System.Threading.Tasks.Task<Tallarix.SyleDex.CheckClientVersionResponse> CheckClientVersionAsync(Tallarix.SyleDex.CheckClientVersionRequest request) {
            return base.Channel.CheckClientVersionAsync(request);
        }
        
        public Tallarix.SyleDex.GetNewClientVersionResponse GetNewClientVersion(Tallarix.SyleDex.GetNewClientVersionRequest request) {
            return base.Channel.GetNewClientVersion(request);
        }
        
        public System.Threading.Tasks.Task<Tallarix.SyleDex.GetNewClientVersionResponse> GetNewClientVersionAsync(Tallarix.SyleDex.GetNewClientVersionRequest request) {
            return base.Channel.GetNewClientVersionAsync(request);
        }
        
        public Tallarix.SyleDex.CheckClientTypeResponse CheckClientType(Tallarix.SyleDex.CheckClientTypeRequest request) {
            return base.Channel.CheckClientType(request);
        }
        
        public System.Threading.Tasks.Task<Tallarix.SyleDex.CheckClientTypeResponse> CheckClientTypeAsync(Tallarix.SyleDex.CheckClientTypeRequest request) {
            return base.Channel.CheckClientTypeAsync(request);
        }
        
        public Tallarix.SyleDex.CheckCardTypeResponse CheckCardType(Tallarix.SyleDex.CheckCardTypeRequest request) {
            return base.Channel.CheckCardType(request);
        }
        
        public System.Threading.Tasks.Task<Tallarix.SyleDex.CheckCardTypeResponse> CheckCardTypeAsync(Tallarix.SyleDex.CheckCardTypeRequest request) {
            return base.Channel.CheckCardTypeAsync(request);
        }
    }
}
#pragma warning restore 1591
