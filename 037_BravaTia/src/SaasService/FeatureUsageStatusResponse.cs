namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="FeatureUsageStatusResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class FeatureUsageStatusResponse : BaseResponse {
        
        private SelectedStatisticsResponse[] FeaturesUsageStatusesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SelectedStatisticsResponse[] FeaturesUsageStatuses {
            get {
                return this.FeaturesUsageStatusesField;
            }
            set {
                this.FeaturesUsageStatusesField = value;
            }
        }
    }
}
