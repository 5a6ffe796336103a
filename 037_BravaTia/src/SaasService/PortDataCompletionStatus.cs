namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PortDataCompletionStatus", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum PortDataCompletionStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Busy = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Free = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 2,
    }
}
