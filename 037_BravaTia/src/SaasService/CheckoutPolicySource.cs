namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CheckoutPolicySource", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Shared.Public.Enums")]
    public enum CheckoutPolicySource : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseFile = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Manual = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Output = 3,
    }
}
