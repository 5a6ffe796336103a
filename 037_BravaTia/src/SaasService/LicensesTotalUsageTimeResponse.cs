namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicensesTotalUsageTimeResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class LicensesTotalUsageTimeResponse : BaseResponse {
        
        private double FilterUsageTimeField;
        
        private double TokenFilterUsageTimeField;
        
        private double TokenUsageTimeField;
        
        private double UsageTimeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double FilterUsageTime {
            get {
                return this.FilterUsageTimeField;
            }
            set {
                this.FilterUsageTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double TokenFilterUsageTime {
            get {
                return this.TokenFilterUsageTimeField;
            }
            set {
                this.TokenFilterUsageTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double TokenUsageTime {
            get {
                return this.TokenUsageTimeField;
            }
            set {
                this.TokenUsageTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double UsageTime {
            get {
                return this.UsageTimeField;
            }
            set {
                this.UsageTimeField = value;
            }
        }
    }
}
