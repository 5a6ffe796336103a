namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NotificationType", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
    public enum NotificationType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClosedForMaintenance = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MaintenanceInfo = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Information = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RegisterValidationResult", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos.Registration")]
    public enum RegisterValidationResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failed = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IncorrectArguments = 2,
    }
}
