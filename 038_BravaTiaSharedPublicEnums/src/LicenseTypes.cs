namespace BravaTia.Shared.Public.Enums {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseTypes", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Shared.Public.Enums")]
    public enum LicenseTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Floating = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NodeLocked = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NamedUser = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SingleUse = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NamedUserCasual = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HostBased = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unmanaged = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserNameLocked = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Token = 8,
    }
}
