namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicensesActivityResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class LicensesActivityResponse : BaseResponse {
        
        private LicenseActivity[] LicensesActivitiesField;
        
        private long TotalNumberOfLicensesActivitiesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseActivity[] LicensesActivities {
            get {
                return this.LicensesActivitiesField;
            }
            set {
                this.LicensesActivitiesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalNumberOfLicensesActivities {
            get {
                return this.TotalNumberOfLicensesActivitiesField;
            }
            set {
                this.TotalNumberOfLicensesActivitiesField = value;
            }
        }
    }
}
