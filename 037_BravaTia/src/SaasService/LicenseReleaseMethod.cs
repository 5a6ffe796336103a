namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseReleaseMethod", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Shared.Enums")]
    public enum LicenseReleaseMethod : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Extension = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Suspension = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Procedure = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WMExtension = 4,
    }
}
