namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AlertRuleConditionDefinitionsResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class AlertRuleConditionDefinitionsResponse : BaseResponse {
        
        private AlertRuleConditionDefinition[] RuleConditionDefinitionsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AlertRuleConditionDefinition[] RuleConditionDefinitions {
            get {
                return this.RuleConditionDefinitionsField;
            }
            set {
                this.RuleConditionDefinitionsField = value;
            }
        }
    }
}
