namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class UserResponse : BaseResponse {
        
        private string AuthenticationIDField;
        
        private string CheckField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AuthenticationID {
            get {
                return this.AuthenticationIDField;
            }
            set {
                this.AuthenticationIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Check {
            get {
                return this.CheckField;
            }
            set {
                this.CheckField = value;
            }
        }
    }
}
