namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BravaTiaLicensingProduct", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.LicenseManager.BravaTiaShared.Enums")]
    public enum BravaTiaLicensingProduct : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BravaTiaServer = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BravaTiaOptionsFile = 1,
    }
}
