namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicensesActivityByGroupResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class LicensesActivityByGroupResponse : BaseResponse {
        
        private LicenseActivityByGroupResponse[] LicensesActivitiesField;
        
        private long TotalNumOfLicensesActivitiesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseActivityByGroupResponse[] LicensesActivities {
            get {
                return this.LicensesActivitiesField;
            }
            set {
                this.LicensesActivitiesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalNumOfLicensesActivities {
            get {
                return this.TotalNumOfLicensesActivitiesField;
            }
            set {
                this.TotalNumOfLicensesActivitiesField = value;
            }
        }
    }
}
