namespace SaasService
{
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "SaasAccountCommercialStatus", Namespace = "http://schemas.datacontract.org/2004/07/SaasService.Dtos.Account")]
    public enum SaasAccountCommercialStatus : int
    {
        [System.Runtime.Serialization.EnumMember]
        Evaluation = 0,
        [System.Runtime.Serialization.EnumMember]
        Customer = 1,
        [System.Runtime.Serialization.EnumMember]
        Grace = 2,
        [System.Runtime.Serialization.EnumMember]
        Suspended = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "SaasAccountStatus", Namespace = "http://schemas.datacontract.org/2004/07/SaasService.Dtos.Account")]
    public enum SaasAccountStatus : int
    {
        [System.Runtime.Serialization.EnumMember]
        Normal = 0,
        [System.Runtime.Serialization.EnumMember]
        Suspend = 1,
        [System.Runtime.Serialization.EnumMember]
        Close = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "SaasAuditCategory", Namespace = "http://schemas.datacontract.org/2004/07/SaasService.Dtos.Audit")]
    public enum SaasAuditCategory : int
    {
        [System.Runtime.Serialization.EnumMember]
        All = 0,
        [System.Runtime.Serialization.EnumMember]
        Management = 1,
        [System.Runtime.Serialization.EnumMember]
        BravaTia = 2,
        [System.Runtime.Serialization.EnumMember]
        Registration = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "SaasSysParamType", Namespace = "http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
    public enum SaasSysParamType : int
    {
        [System.Runtime.Serialization.EnumMember]
        Integer = 0,
        [System.Runtime.Serialization.EnumMember]
        Double = 1,
        [System.Runtime.Serialization.EnumMember]
        TimeSpan = 2,
        [System.Runtime.Serialization.EnumMember]
        String = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Flags]
    [System.Runtime.Serialization.DataContract(Name = "SecurityAccess", Namespace = "http://schemas.datacontract.org/2004/07/ServiceInfra.Dto")]
    public enum SecurityAccess : int
    {
        [System.Runtime.Serialization.EnumMember]
        Query = 1,
        [System.Runtime.Serialization.EnumMember]
        Read = 2,
        [System.Runtime.Serialization.EnumMember]
        Write = 4,
        [System.Runtime.Serialization.EnumMember]
        Create = 8,
        [System.Runtime.Serialization.EnumMember]
        Delete = 16,
        [System.Runtime.Serialization.EnumMember]
        Invoke = 32,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "TokenFlexGroupByPeriod", Namespace = "http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum TokenFlexGroupByPeriod : int
    {
        [System.Runtime.Serialization.EnumMember]
        Off = 0,
        [System.Runtime.Serialization.EnumMember]
        Day = 1,
        [System.Runtime.Serialization.EnumMember]
        Week = 2,
        [System.Runtime.Serialization.EnumMember]
        Month = 3,
        [System.Runtime.Serialization.EnumMember]
        Year = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "TokenFlexGroupByType", Namespace = "http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum TokenFlexGroupByType : int
    {
        [System.Runtime.Serialization.EnumMember]
        Family = 0,
        [System.Runtime.Serialization.EnumMember]
        User = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "TokenFlexUsageChartType", Namespace = "http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum TokenFlexUsageChartType : int
    {
        [System.Runtime.Serialization.EnumMember]
        MostExpensive = 0,
        [System.Runtime.Serialization.EnumMember]
        MostUsed = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "UpdateAction", Namespace = "http://schemas.datacontract.org/2004/07/BravaTia.Server.Enums")]
    public enum UpdateAction : int
    {
        [System.Runtime.Serialization.EnumMember]
        None = 0,
        [System.Runtime.Serialization.EnumMember]
        Add = 1,
        [System.Runtime.Serialization.EnumMember]
        Update = 2,
        [System.Runtime.Serialization.EnumMember]
        Delete = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "UserCurrentStatus", Namespace = "http://schemas.datacontract.org/2004/07/SaasService.Dtos.Users")]
    public enum UserCurrentStatus : int
    {
        [System.Runtime.Serialization.EnumMember]
        Normal = 0,
        [System.Runtime.Serialization.EnumMember]
        LockedByAdmin = 1,
        [System.Runtime.Serialization.EnumMember]
        LockedByPolicy = 2,
        [System.Runtime.Serialization.EnumMember]
        MustChangePassword = 3,
        [System.Runtime.Serialization.EnumMember]
        Unlocked = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "UserRequestedStatus", Namespace = "http://schemas.datacontract.org/2004/07/SaasService.Dtos.Users")]
    public enum UserRequestedStatus : int
    {
        [System.Runtime.Serialization.EnumMember]
        DontChange = 0,
        [System.Runtime.Serialization.EnumMember]
        Lock = 1,
        [System.Runtime.Serialization.EnumMember]
        Unlock = 2,
        [System.Runtime.Serialization.EnumMember]
        MustChangePassword = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContract(Name = "UserStatus", Namespace = "http://schemas.datacontract.org/2004/07/SaasService.Dtos.Users")]
    public enum UserStatus : int
    {
        [System.Runtime.Serialization.EnumMember]
        Normal = 0,
        [System.Runtime.Serialization.EnumMember]
        Locked = 1,
        [System.Runtime.Serialization.EnumMember]
        Unlocked = 2,
        [System.Runtime.Serialization.EnumMember]
        ForceChangePassword = 3,
    }
}
