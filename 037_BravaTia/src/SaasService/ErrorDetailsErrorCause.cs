namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorDetails.ErrorCause", Namespace="http://schemas.datacontract.org/2004/07/SaasCommon.Error")]
    public enum ErrorDetailsErrorCause : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClientBug = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServiceBug = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DeploymentIssues = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Permission = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Login = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ApplicationSpecific = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Transient = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DataIntegrityFault = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BravatiaNotConfigured = 9,
    }
}
