namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="EmailSMSSettingsResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class EmailSMSSettingsResponse : BaseResponse {
        
        private EmailSettingsRequest EmailSettingsField;
        
        private SMSSettingsRequest SMSSettingsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EmailSettingsRequest EmailSettings {
            get {
                return this.EmailSettingsField;
            }
            set {
                this.EmailSettingsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SMSSettingsRequest SMSSettings {
            get {
                return this.SMSSettingsField;
            }
            set {
                this.SMSSettingsField = value;
            }
        }
    }
}
