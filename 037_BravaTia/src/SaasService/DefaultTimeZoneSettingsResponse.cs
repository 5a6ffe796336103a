namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DefaultTimeZoneSettingsResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class DefaultTimeZoneSettingsResponse : BaseResponse {
        
        private string DefaultTimeZoneSettingField;
        
        private bool UseDefaultTimeZoneSettingField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DefaultTimeZoneSetting {
            get {
                return this.DefaultTimeZoneSettingField;
            }
            set {
                this.DefaultTimeZoneSettingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseDefaultTimeZoneSetting {
            get {
                return this.UseDefaultTimeZoneSettingField;
            }
            set {
                this.UseDefaultTimeZoneSettingField = value;
            }
        }
    }
}
