namespace BravaTia.Shared.Public.Enums {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CheckoutPolicy", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Shared.Public.Enums")]
    public enum CheckoutPolicy : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        User = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Display = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserAndDisplay = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Host = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserAndHost = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DisplayAndHost = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserAndDisplayAndHost = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Vendor = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserAndVendor = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DisplayAndVendor = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserAndDisplayAndVendor = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HostAndVendor = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserAndHostAndVendor = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DisplayAndHostAndVendor = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserAndDisplayAndHostAndVendor = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Site = 16,
    }
}
