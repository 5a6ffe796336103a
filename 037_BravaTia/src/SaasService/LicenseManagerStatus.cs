namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseManagerStatus", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Shared.Public.Enums")]
    public enum LicenseManagerStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UNKNOWN = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DOWN = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UP = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PARTIAL = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NO_VALID_LIC_FILE = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DATA_ERROR = 6,
    }
}
