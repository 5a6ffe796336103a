namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DenialStatus", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum DenialStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TrueDenial = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FalseDenial = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Duplicate = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServerJumpFalse = 4,
    }
}
