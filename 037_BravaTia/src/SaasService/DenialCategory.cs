namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DenialCategory", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Shared.Public.Enums")]
    public enum DenialCategory : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnspecifiedReason = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LimitReached = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseServerError = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RestrictionOrAuthorization = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProblemWithLicense = 5,
    }
}
