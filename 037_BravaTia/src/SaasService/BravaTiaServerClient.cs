namespace SaasService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PermissibleEntityType", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum PermissibleEntityType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        User = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Group = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Role = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Project = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Workstation = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ParentGroup = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Filter = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FileFetchCommand", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum FileFetchCommand : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Download = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Upload = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LogicalOperator", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum LogicalOperator : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        And = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Or = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Not = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExportContentType", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum ExportContentType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Link = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseUsageReportType", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public enum LicenseUsageReportType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Aggregate = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateQuantities = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FetchStatus", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public enum FetchStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Complete = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cancel = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Working = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pending = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 5,
    }
}
