namespace SaasService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexVendorsResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class TokenFlexVendorsResponse : BaseResponse {
        
        private TokenFlexVendor[] TokenFlexVendorsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexVendor[] TokenFlexVendors {
            get {
                return this.TokenFlexVendorsField;
            }
            set {
                this.TokenFlexVendorsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexVendor", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class TokenFlexVendor : object {
        private string DefaultFamiliesURLField;
        private string DescriptionField;
        private int GraceTimeField;
        private bool IsInitializedField;
        private string VendorNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DefaultFamiliesURL {
            get {
                return this.DefaultFamiliesURLField;
            }
            set {
                this.DefaultFamiliesURLField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                this.DescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int GraceTime {
            get {
                return this.GraceTimeField;
            }
            set {
                this.GraceTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsInitialized {
            get {
                return this.IsInitializedField;
            }
            set {
                this.IsInitializedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VendorName {
            get {
                return this.VendorNameField;
            }
            set {
                this.VendorNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexStructureResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class TokenFlexStructureResponse : BaseResponse {
        
        private TokenFlexLicenseServer[] LicenseServersField;
        
        private TokenFlexProductFamily[] ProductFamiliesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexLicenseServer[] LicenseServers {
            get {
                return this.LicenseServersField;
            }
            set {
                this.LicenseServersField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexProductFamily[] ProductFamilies {
            get {
                return this.ProductFamiliesField;
            }
            set {
                this.ProductFamiliesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateTokenFlexProductFamilyResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class UpdateTokenFlexProductFamilyResponse : BaseResponse {
        
        private TokenFlexProductFamily UpdatedFamilyField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexProductFamily UpdatedFamily {
            get {
                return this.UpdatedFamilyField;
            }
            set {
                this.UpdatedFamilyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateTokenRatesResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class UpdateTokenRatesResponse : BaseResponse {
        
        private UpdatedFamilyID[] FamiliesIDsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UpdatedFamilyID[] FamiliesIDs {
            get {
                return this.FamiliesIDsField;
            }
            set {
                this.FamiliesIDsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdatedFamilyID", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class UpdatedFamilyID : object {
        private int NewIDField;
        private int OldIDField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NewID {
            get {
                return this.NewIDField;
            }
            set {
                this.NewIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int OldID {
            get {
                return this.OldIDField;
            }
            set {
                this.OldIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexLicenseServersResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class TokenFlexLicenseServersResponse : BaseResponse {
        
        private TokenFlexLicenseServer[] LicenseServersField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexLicenseServer[] LicenseServers {
            get {
                return this.LicenseServersField;
            }
            set {
                this.LicenseServersField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexUsageResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class TokenFlexUsageResponse : BaseResponse {
        
        private int TotalCountField;
        
        private TokenFlexAggregatedUsage[] UsagesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalCount {
            get {
                return this.TotalCountField;
            }
            set {
                this.TotalCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexAggregatedUsage[] Usages {
            get {
                return this.UsagesField;
            }
            set {
                this.UsagesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexDoubleConsumptionResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class TokenFlexDoubleConsumptionResponse : BaseResponse {
        
        private TokenFlexDoubleConsumption[] DoubleConsumptionsField;
        
        private int TotalCountField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexDoubleConsumption[] DoubleConsumptions {
            get {
                return this.DoubleConsumptionsField;
            }
            set {
                this.DoubleConsumptionsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalCount {
            get {
                return this.TotalCountField;
            }
            set {
                this.TotalCountField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="VendorDistinctFamiliesResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.TokenFlex")]
    public partial class VendorDistinctFamiliesResponse : BaseResponse {
        
        private TokenFlexDistinctFamily[] FamiliesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexDistinctFamily[] Families {
            get {
                return this.FamiliesField;
            }
            set {
                this.FamiliesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SetFullLoggingRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetLMServerFullLoggingRequest))]
    public partial class SetFullLoggingRequest : BaseRequest {
        private int LoggingPeriodInMinutesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LoggingPeriodInMinutes {
            get {
                return this.LoggingPeriodInMinutesField;
            }
            set {
                this.LoggingPeriodInMinutesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="BaseRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetNNUUsageRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetNNULicenseServersRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetNNUAssetInfoListRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.RouterGroupsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateRouterGroupsAndComponentsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.RouterMonitoringRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ExportRouteInstructionsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ImportRouteInstructionsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexStructureRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ResetTokenFlexTreeRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateTokenFlexStructureRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateTokenFlexProductFamilyRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DeleteTokenFlexProductFamilyRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateTokenFlexTokensSettingsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateTokenRatesRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ExportTokenFlexProductsFamiliesRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateTokenFlexProductsDefaultFamiliesRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexLicenseServersRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexUsageRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexDoubleConsumptionRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexComputationRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetVendorDistinctFamiliesRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetFullLoggingRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetLMServerFullLoggingRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetAdminRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.IsUserInAdminRoleRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SendSupportSummaryReportRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetLoggerConfigFileRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ImportUsersRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateSecuritySettingsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LoginFormSettingsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AddUserEmailRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.CheckVerificationCodeRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UserAuthenticationRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ResetPasswordRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ChangePasswordRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateEmailNotificationsSettingsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetLicenseServersRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ApproveLicenseServerRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.IgnoreLicenseServerRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.FeatureUsageStatusRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AlertRuleRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AlertRuleComponentsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateAlertRuleComponentsDataRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.EmailSettingsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SMSSettingsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TestSmsSettingsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateEmailSMSSettingsDataRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateDefaultTimeZoneSettingRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AlertDescriptionRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetUnmanagedVendorRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UnmanagedProcessVendorRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetLmFilesRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DownloadLmFileRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.FileFetchStatusRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateFileFetchConfigRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UploadLicenseFileRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LDAPResetSyncRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicenseUsageReportRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GroupsListRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GroupTotalUsersRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LogsUploadingBaseRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LogsUploadingStartRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LogsUploadingEndRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LogsUploadingKeepAliveRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AddLicenseInfoRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AddLicenseUsageRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.OptFileFeatureValidKeywordsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.OptFileContentRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.RecalculateLicenseFileRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetProjectToUsageSessionRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetProjectToUsageSessionByProcessRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetProjectToUsageSessionByFeatureRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetProjectsUsageRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AgentProcedureTmplRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ClearCleanupProcessesRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateCheckoutPolicyRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TrustedAuthenticationConfigurationRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DenialsSettingsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ExcludedDenialsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetUniqueUsersWorkStationsPerVendorRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AnonymizeUserRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.CurrentlyConsumedLicensesRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicenseInfoRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.PackageLicensesRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicensesActivityRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicensesProcurementRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GroupDetailsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ProjectsListRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DenialsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DenialSeriesRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DenialChartRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UsersForPageRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UserDetailsRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetNNUAllocationRequest))]
    public partial class BaseRequest : object {
        private RequestBaseInfo BaseInfoField;
        private string SaasTokenField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RequestBaseInfo BaseInfo {
            get {
                return this.BaseInfoField;
            }
            set {
                this.BaseInfoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SaasToken {
            get {
                return this.SaasTokenField;
            }
            set {
                this.SaasTokenField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestBaseInfo", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class RequestBaseInfo : object {
        private SessionRefresh SessionDataField;
        private PagingData PagingDataField;
        private UserLocalSettings UserLocalSettingsField;
        private bool IsExportField;
        private string CustomerIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SessionRefresh SessionData {
            get {
                return this.SessionDataField;
            }
            set {
                this.SessionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public PagingData PagingData {
            get {
                return this.PagingDataField;
            }
            set {
                this.PagingDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public UserLocalSettings UserLocalSettings {
            get {
                return this.UserLocalSettingsField;
            }
            set {
                this.UserLocalSettingsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public bool IsExport {
            get {
                return this.IsExportField;
            }
            set {
                this.IsExportField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string CustomerId {
            get {
                return this.CustomerIdField;
            }
            set {
                this.CustomerIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserLocalSettings", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class UserLocalSettings : object {
        private string DecimalSeparatorField;
        private string ThousandsSeparatorField;
        private string TimeFormatField;
        private string TimezoneStandardNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DecimalSeparator {
            get {
                return this.DecimalSeparatorField;
            }
            set {
                this.DecimalSeparatorField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ThousandsSeparator {
            get {
                return this.ThousandsSeparatorField;
            }
            set {
                this.ThousandsSeparatorField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TimeFormat {
            get {
                return this.TimeFormatField;
            }
            set {
                this.TimeFormatField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TimezoneStandardName {
            get {
                return this.TimezoneStandardNameField;
            }
            set {
                this.TimezoneStandardNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SetLMServerFullLoggingRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class SetLMServerFullLoggingRequest : SetFullLoggingRequest {
        private int ServerIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ServerId {
            get {
                return this.ServerIdField;
            }
            set {
                this.ServerIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SetAdminRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class SetAdminRequest : BaseRequest {
        private string UserNameField;
        private string EmailField;
        private bool ChangeUserField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName {
            get {
                return this.UserNameField;
            }
            set {
                this.UserNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string Email {
            get {
                return this.EmailField;
            }
            set {
                this.EmailField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public bool ChangeUser {
            get {
                return this.ChangeUserField;
            }
            set {
                this.ChangeUserField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="IsUserInAdminRoleRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class IsUserInAdminRoleRequest : BaseRequest {
        private string UserNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName {
            get {
                return this.UserNameField;
            }
            set {
                this.UserNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SendSupportSummaryReportRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class SendSupportSummaryReportRequest : BaseRequest {
        private string FilePathField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FilePath {
            get {
                return this.FilePathField;
            }
            set {
                this.FilePathField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SetLoggerConfigFileRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class SetLoggerConfigFileRequest : BaseRequest {
        private string LoggerConfigFileField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LoggerConfigFile {
            get {
                return this.LoggerConfigFileField;
            }
            set {
                this.LoggerConfigFileField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ImportUsersRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class ImportUsersRequest : BaseRequest {
        private string FileBinaryField;
        private string FileIdField;
        private int FilePartNumberField;
        private int TotalFilePartsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileBinary {
            get {
                return this.FileBinaryField;
            }
            set {
                this.FileBinaryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileId {
            get {
                return this.FileIdField;
            }
            set {
                this.FileIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FilePartNumber {
            get {
                return this.FilePartNumberField;
            }
            set {
                this.FilePartNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalFileParts {
            get {
                return this.TotalFilePartsField;
            }
            set {
                this.TotalFilePartsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateSecuritySettingsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class UpdateSecuritySettingsRequest : BaseRequest {
        private bool AllowTrustedAuthenticationField;
        private int LoginFailureAllowedField;
        private int LoginTimeoutField;
        private int MaxPasswordAgeField;
        private bool NotifyAdminByEmailField;
        private int PasswordHistoryLengthField;
        private bool StrongPasswordNeededField;
        private string[] TrustedDomainsField;
        private bool UseACLField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowTrustedAuthentication {
            get {
                return this.AllowTrustedAuthenticationField;
            }
            set {
                this.AllowTrustedAuthenticationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LoginFailureAllowed {
            get {
                return this.LoginFailureAllowedField;
            }
            set {
                this.LoginFailureAllowedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LoginTimeout {
            get {
                return this.LoginTimeoutField;
            }
            set {
                this.LoginTimeoutField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxPasswordAge {
            get {
                return this.MaxPasswordAgeField;
            }
            set {
                this.MaxPasswordAgeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NotifyAdminByEmail {
            get {
                return this.NotifyAdminByEmailField;
            }
            set {
                this.NotifyAdminByEmailField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PasswordHistoryLength {
            get {
                return this.PasswordHistoryLengthField;
            }
            set {
                this.PasswordHistoryLengthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool StrongPasswordNeeded {
            get {
                return this.StrongPasswordNeededField;
            }
            set {
                this.StrongPasswordNeededField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] TrustedDomains {
            get {
                return this.TrustedDomainsField;
            }
            set {
                this.TrustedDomainsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseACL {
            get {
                return this.UseACLField;
            }
            set {
                this.UseACLField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LoginFormSettingsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public partial class LoginFormSettingsRequest : BaseRequest {
        private string OldSessionIDField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OldSessionID {
            get {
                return this.OldSessionIDField;
            }
            set {
                this.OldSessionIDField = value;
            }
        }
    }
}
