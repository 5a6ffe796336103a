namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseServersResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class LicenseServersResponse : BaseResponse {
        
        private LicenseServerStatistics[] ServersField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseServerStatistics[] Servers {
            get {
                return this.ServersField;
            }
            set {
                this.ServersField = value;
            }
        }
    }
}
