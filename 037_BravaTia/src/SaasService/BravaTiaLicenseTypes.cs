namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BravaTiaLicenseTypes", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.LicenseManager.BravaTiaShared.Enums")]
    public enum BravaTiaLicenseTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Evaluation = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Light = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SingleVendor = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pro = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Enterprise = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Academic = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Legacy = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotLicensed = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SiteLicense = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standard = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LiveMonitoring = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Trial = 11,
    }
}
