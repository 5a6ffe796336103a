namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FeaturePolicies", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.LicenseManager.Shared.Enums")]
    public enum FeaturePolicies : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        overwrite = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        increment = 1,
    }
}
