namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicensesProcurementResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class LicensesProcurementResponse : BaseResponse {
        
        private LicenseProcurement[] LicensesProcurementsField;
        
        private long TotalNumberOfLicensesProcurementsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseProcurement[] LicensesProcurements {
            get {
                return this.LicensesProcurementsField;
            }
            set {
                this.LicensesProcurementsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalNumberOfLicensesProcurements {
            get {
                return this.TotalNumberOfLicensesProcurementsField;
            }
            set {
                this.TotalNumberOfLicensesProcurementsField = value;
            }
        }
    }
}
