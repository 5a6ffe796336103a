namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="EmailNotificationsSettingsResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class EmailNotificationsSettingsResponse : BaseResponse {
        
        private bool CheckServerUpdatesField;
        
        private bool EmailNotificationField;
        
        private bool LicenseViolationsField;
        
        private bool PerformanceImprovementField;
        
        private bool UsabilityReportField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CheckServerUpdates {
            get {
                return this.CheckServerUpdatesField;
            }
            set {
                this.CheckServerUpdatesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EmailNotification {
            get {
                return this.EmailNotificationField;
            }
            set {
                this.EmailNotificationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool LicenseViolations {
            get {
                return this.LicenseViolationsField;
            }
            set {
                this.LicenseViolationsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PerformanceImprovement {
            get {
                return this.PerformanceImprovementField;
            }
            set {
                this.PerformanceImprovementField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UsabilityReport {
            get {
                return this.UsabilityReportField;
            }
            set {
                this.UsabilityReportField = value;
            }
        }
    }
}
