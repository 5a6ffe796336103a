namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorDetails.ErrorRecoveryStrategy", Namespace="http://schemas.datacontract.org/2004/07/SaasCommon.Error")]
    public enum ErrorDetailsErrorRecoveryStrategy : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Bug = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Continue = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Relogin = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RequiresAdmin = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 4,
    }
}
