namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="CurrentlyConsumedLicensesResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class CurrentlyConsumedLicensesResponse : BaseResponse {
        
        private CurrentlyConsumedLicense[] LicensesField;
        
        private long TotalNumberOfLicensesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public CurrentlyConsumedLicense[] Licenses {
            get {
                return this.LicensesField;
            }
            set {
                this.LicensesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalNumberOfLicenses {
            get {
                return this.TotalNumberOfLicensesField;
            }
            set {
                this.TotalNumberOfLicensesField = value;
            }
        }
    }
}
