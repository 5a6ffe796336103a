namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AlertRuleComponentsResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class AlertRuleComponentsResponse : BaseResponse {
        
        private AlertRuleCondition[] ConditionsField;
        
        private AlertRuleDestination[] DestinationsField;
        
        private int RuleIDField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AlertRuleCondition[] Conditions {
            get {
                return this.ConditionsField;
            }
            set {
                this.ConditionsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AlertRuleDestination[] Destinations {
            get {
                return this.DestinationsField;
            }
            set {
                this.DestinationsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RuleID {
            get {
                return this.RuleIDField;
            }
            set {
                this.RuleIDField = value;
            }
        }
    }
}
