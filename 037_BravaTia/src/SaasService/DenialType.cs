namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DenialType", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Shared.Public.Enums")]
    public enum DenialType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoLicenseAvailable = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllLicensesAreReservedForOthers = 2,
    }
}
