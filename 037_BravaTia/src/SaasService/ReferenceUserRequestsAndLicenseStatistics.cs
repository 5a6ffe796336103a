namespace SaasService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UsersForPageRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public class UsersForPageRequest : BaseRequest {
        
        private System.Nullable<int> GroupIDField;
        
        private System.Nullable<int> ProjectIDField;
        
        private System.Nullable<int> RoleIDField;
        
        private bool ShowDisabledField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> GroupID {
            get {
                return this.GroupIDField;
            }
            set {
                this.GroupIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ProjectID {
            get {
                return this.ProjectIDField;
            }
            set {
                this.ProjectIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> RoleID {
            get {
                return this.RoleIDField;
            }
            set {
                this.RoleIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowDisabled {
            get {
                return this.ShowDisabledField;
            }
            set {
                this.ShowDisabledField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserDetailsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public class UserDetailsRequest : BaseRequest {
        
        private int UserIDField;
        
        private string UsernameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UserID {
            get {
                return this.UserIDField;
            }
            set {
                this.UserIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Username {
            get {
                return this.UsernameField;
            }
            set {
                this.UsernameField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="CurrentlyConsumedLicense", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public class CurrentlyConsumedLicense {
        
        private string AdditionalKeyField;
        
        private SlimDateTime AgentUserLastHearbeatField;
        
        private int BorrowedField;
        
        private bool CloseAppEnabledField;
        
        private string DurationField;
        
        private string EmailField;
        
        private string FeatureNameField;
        
        private string FirstNameField;
        
        private string GroupNameField;
        
        private int HandleField;
        
        private string HostIdsField;
        
        private string HostNameField;
        
        private string IPField;
        
        private string IdleTimeField;
        
        private bool IsAgentUserOnlineField;
        
        private char IsFeatureAccurateField;
        
        private string LastNameField;
        
        private string LicenseTypeField;
        
        private string LingerDueDateField;
        
        private int LingerTimeField;
        
        private int NumOfLicsField;
        
        private string PasswordField;
        
        private string PhoneNumberField;
        
        private string ProductNameField;
        
        private string ProjectNameField;
        
        private int QuantityField;
        
        private string RecentIdleTimeField;
        
        private bool RemoveLicenseEnabledField;
        
        private string ServerNameField;
        
        private int SessionIDField;
        
        private SlimDateTime StartTimeField;
        
        private string UserIdleTimeField;
        
        private string UserNameField;
        
        private string VendorField;
        
        private string VersionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime AgentUserLastHearbeat {
            get {
                return this.AgentUserLastHearbeatField;
            }
            set {
                this.AgentUserLastHearbeatField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Borrowed {
            get {
                return this.BorrowedField;
            }
            set {
                this.BorrowedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CloseAppEnabled {
            get {
                return this.CloseAppEnabledField;
            }
            set {
                this.CloseAppEnabledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Duration {
            get {
                return this.DurationField;
            }
            set {
                this.DurationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Email {
            get {
                return this.EmailField;
            }
            set {
                this.EmailField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeatureName {
            get {
                return this.FeatureNameField;
            }
            set {
                this.FeatureNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FirstName {
            get {
                return this.FirstNameField;
            }
            set {
                this.FirstNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GroupName {
            get {
                return this.GroupNameField;
            }
            set {
                this.GroupNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Handle {
            get {
                return this.HandleField;
            }
            set {
                this.HandleField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostIds {
            get {
                return this.HostIdsField;
            }
            set {
                this.HostIdsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostName {
            get {
                return this.HostNameField;
            }
            set {
                this.HostNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IP {
            get {
                return this.IPField;
            }
            set {
                this.IPField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IdleTime {
            get {
                return this.IdleTimeField;
            }
            set {
                this.IdleTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsAgentUserOnline {
            get {
                return this.IsAgentUserOnlineField;
            }
            set {
                this.IsAgentUserOnlineField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public char IsFeatureAccurate {
            get {
                return this.IsFeatureAccurateField;
            }
            set {
                this.IsFeatureAccurateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LastName {
            get {
                return this.LastNameField;
            }
            set {
                this.LastNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseType {
            get {
                return this.LicenseTypeField;
            }
            set {
                this.LicenseTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LingerDueDate {
            get {
                return this.LingerDueDateField;
            }
            set {
                this.LingerDueDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LingerTime {
            get {
                return this.LingerTimeField;
            }
            set {
                this.LingerTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NumOfLics {
            get {
                return this.NumOfLicsField;
            }
            set {
                this.NumOfLicsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Password {
            get {
                return this.PasswordField;
            }
            set {
                this.PasswordField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PhoneNumber {
            get {
                return this.PhoneNumberField;
            }
            set {
                this.PhoneNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductName {
            get {
                return this.ProductNameField;
            }
            set {
                this.ProductNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProjectName {
            get {
                return this.ProjectNameField;
            }
            set {
                this.ProjectNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Quantity {
            get {
                return this.QuantityField;
            }
            set {
                this.QuantityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RecentIdleTime {
            get {
                return this.RecentIdleTimeField;
            }
            set {
                this.RecentIdleTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RemoveLicenseEnabled {
            get {
                return this.RemoveLicenseEnabledField;
            }
            set {
                this.RemoveLicenseEnabledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                this.ServerNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SessionID {
            get {
                return this.SessionIDField;
            }
            set {
                this.SessionIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime StartTime {
            get {
                return this.StartTimeField;
            }
            set {
                this.StartTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserIdleTime {
            get {
                return this.UserIdleTimeField;
            }
            set {
                this.UserIdleTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName {
            get {
                return this.UserNameField;
            }
            set {
                this.UserNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version {
            get {
                return this.VersionField;
            }
            set {
                this.VersionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseServerStatistics", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public class LicenseServerStatistics {
        
        private char ConfigurationIsDirtyField;
        
        private LicenseServerEnableStatus EnableStatusField;
        
        private bool ExistTokenPendingProductFamiliesField;
        
        private bool ExistTokenPendingUnassignedFeaturesField;
        
        private bool HasLicenseFileField;
        
        private LicenseServerHostDetails[] HostsField;
        
        private bool IsCandidateField;
        
        private bool IsTokenEnabledField;
        
        private bool IsUnlimitedField;
        
        private string LMHandlerStateField;
        
        private string LicenseTypeField;
        
        private bool PermissionToAdministerServerField;
        
        private SlimDateTime RecentSuccessfulQueryDateField;
        
        private bool RelatedServersExistField;
        
        private string ServerDescriptionField;
        
        private int ServerIDField;
        
        private string ServerLMField;
        
        private LicenseManagerStatus ServerStatusField;
        
        private SlimDateTime ServerStatusDateField;
        
        private string ServerStatusDescField;
        
        private string TimeZoneField;
        
        private int TotalBorrowedField;
        
        private System.Nullable<long> TotalQuantityField;
        
        private int TotalUsedField;
        
        private double UsagePercentField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public char ConfigurationIsDirty {
            get {
                return this.ConfigurationIsDirtyField;
            }
            set {
                this.ConfigurationIsDirtyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseServerEnableStatus EnableStatus {
            get {
                return this.EnableStatusField;
            }
            set {
                this.EnableStatusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ExistTokenPendingProductFamilies {
            get {
                return this.ExistTokenPendingProductFamiliesField;
            }
            set {
                this.ExistTokenPendingProductFamiliesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ExistTokenPendingUnassignedFeatures {
            get {
                return this.ExistTokenPendingUnassignedFeaturesField;
            }
            set {
                this.ExistTokenPendingUnassignedFeaturesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool HasLicenseFile {
            get {
                return this.HasLicenseFileField;
            }
            set {
                this.HasLicenseFileField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseServerHostDetails[] Hosts {
            get {
                return this.HostsField;
            }
            set {
                this.HostsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsCandidate {
            get {
                return this.IsCandidateField;
            }
            set {
                this.IsCandidateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsTokenEnabled {
            get {
                return this.IsTokenEnabledField;
            }
            set {
                this.IsTokenEnabledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsUnlimited {
            get {
                return this.IsUnlimitedField;
            }
            set {
                this.IsUnlimitedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LMHandlerState {
            get {
                return this.LMHandlerStateField;
            }
            set {
                this.LMHandlerStateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseType {
            get {
                return this.LicenseTypeField;
            }
            set {
                this.LicenseTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PermissionToAdministerServer {
            get {
                return this.PermissionToAdministerServerField;
            }
            set {
                this.PermissionToAdministerServerField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime RecentSuccessfulQueryDate {
            get {
                return this.RecentSuccessfulQueryDateField;
            }
            set {
                this.RecentSuccessfulQueryDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RelatedServersExist {
            get {
                return this.RelatedServersExistField;
            }
            set {
                this.RelatedServersExistField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerDescription {
            get {
                return this.ServerDescriptionField;
            }
            set {
                this.ServerDescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ServerID {
            get {
                return this.ServerIDField;
            }
            set {
                this.ServerIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerLM {
            get {
                return this.ServerLMField;
            }
            set {
                this.ServerLMField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseManagerStatus ServerStatus {
            get {
                return this.ServerStatusField;
            }
            set {
                this.ServerStatusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime ServerStatusDate {
            get {
                return this.ServerStatusDateField;
            }
            set {
                this.ServerStatusDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerStatusDesc {
            get {
                return this.ServerStatusDescField;
            }
            set {
                this.ServerStatusDescField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TimeZone {
            get {
                return this.TimeZoneField;
            }
            set {
                this.TimeZoneField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalBorrowed {
            get {
                return this.TotalBorrowedField;
            }
            set {
                this.TotalBorrowedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> TotalQuantity {
            get {
                return this.TotalQuantityField;
            }
            set {
                this.TotalQuantityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalUsed {
            get {
                return this.TotalUsedField;
            }
            set {
                this.TotalUsedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double UsagePercent {
            get {
                return this.UsagePercentField;
            }
            set {
                this.UsagePercentField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseServerHostDetails", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public class LicenseServerHostDetails {
        
        private string BrokerInstallPathField;
        
        private string BrokerVersionField;
        
        private PortCommandConfig[] ConfiguredCommandsField;
        
        private bool EnableAdministrationField;
        
        private bool EnableFileFetchField;
        
        private int HostIDField;
        
        private string HostLocalTimeField;
        
        private string HostNameField;
        
        private string HostTimeZoneField;
        
        private string JavaVersionField;
        
        private string LmUptimeField;
        
        private int PortField;
        
        private string PortStatusField;
        
        private System.Nullable<System.DateTime> PortStatusSendTimeField;
        
        private string VendorStatusMessageField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BrokerInstallPath {
            get {
                return this.BrokerInstallPathField;
            }
            set {
                this.BrokerInstallPathField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BrokerVersion {
            get {
                return this.BrokerVersionField;
            }
            set {
                this.BrokerVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public PortCommandConfig[] ConfiguredCommands {
            get {
                return this.ConfiguredCommandsField;
            }
            set {
                this.ConfiguredCommandsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableAdministration {
            get {
                return this.EnableAdministrationField;
            }
            set {
                this.EnableAdministrationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableFileFetch {
            get {
                return this.EnableFileFetchField;
            }
            set {
                this.EnableFileFetchField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int HostID {
            get {
                return this.HostIDField;
            }
            set {
                this.HostIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostLocalTime {
            get {
                return this.HostLocalTimeField;
            }
            set {
                this.HostLocalTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostName {
            get {
                return this.HostNameField;
            }
            set {
                this.HostNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostTimeZone {
            get {
                return this.HostTimeZoneField;
            }
            set {
                this.HostTimeZoneField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string JavaVersion {
            get {
                return this.JavaVersionField;
            }
            set {
                this.JavaVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LmUptime {
            get {
                return this.LmUptimeField;
            }
            set {
                this.LmUptimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Port {
            get {
                return this.PortField;
            }
            set {
                this.PortField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PortStatus {
            get {
                return this.PortStatusField;
            }
            set {
                this.PortStatusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> PortStatusSendTime {
            get {
                return this.PortStatusSendTimeField;
            }
            set {
                this.PortStatusSendTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VendorStatusMessage {
            get {
                return this.VendorStatusMessageField;
            }
            set {
                this.VendorStatusMessageField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PortCommandConfig", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public class PortCommandConfig {
        
        private BrokerCommands CommandField;
        
        private bool IsEnabledField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public BrokerCommands Command {
            get {
                return this.CommandField;
            }
            set {
                this.CommandField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsEnabled {
            get {
                return this.IsEnabledField;
            }
            set {
                this.IsEnabledField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseStatistics", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public class LicenseStatistics {
        
        private string AdditionalKeyField;
        
        private long AvailableLicensesField;
        
        private System.Nullable<CheckoutPolicy> CheckoutPolicyField;
        
        private System.Nullable<CheckoutPolicySource> CheckoutPolicySourceField;
        
        private string FeatureNameField;
        
        private string HostIdsField;
        
        private bool IsJALDERENLicensedField;
        
        private bool IsObsoleteField;
        
        private int LicenseIdField;
        
        private string LicenseTypeField;
        
        private System.Nullable<int> NamedQuantityField;
        
        private long NumOfBorrowedLicensesField;
        
        private long NumOfLicensesInUseField;
        
        private int NumOfTokensField;
        
        private System.Nullable<int> PackageIDField;
        
        private string ProductNameField;
        
        private string ServerField;
        
        private System.Nullable<int> SortOrderField;
        
        private int TotalNumOfLicensesField;
        
        private string VendorField;
        
        private string VendorStringField;
        
        private string VersionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long AvailableLicenses {
            get {
                return this.AvailableLicensesField;
            }
            set {
                this.AvailableLicensesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<CheckoutPolicy> CheckoutPolicy {
            get {
                return this.CheckoutPolicyField;
            }
            set {
                this.CheckoutPolicyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<CheckoutPolicySource> CheckoutPolicySource {
            get {
                return this.CheckoutPolicySourceField;
            }
            set {
                this.CheckoutPolicySourceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeatureName {
            get {
                return this.FeatureNameField;
            }
            set {
                this.FeatureNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostIds {
            get {
                return this.HostIdsField;
            }
            set {
                this.HostIdsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsJALDERENLicensed {
            get {
                return this.IsJALDERENLicensedField;
            }
            set {
                this.IsJALDERENLicensedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsObsolete {
            get {
                return this.IsObsoleteField;
            }
            set {
                this.IsObsoleteField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LicenseId {
            get {
                return this.LicenseIdField;
            }
            set {
                this.LicenseIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseType {
            get {
                return this.LicenseTypeField;
            }
            set {
                this.LicenseTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> NamedQuantity {
            get {
                return this.NamedQuantityField;
            }
            set {
                this.NamedQuantityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long NumOfBorrowedLicenses {
            get {
                return this.NumOfBorrowedLicensesField;
            }
            set {
                this.NumOfBorrowedLicensesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long NumOfLicensesInUse {
            get {
                return this.NumOfLicensesInUseField;
            }
            set {
                this.NumOfLicensesInUseField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NumOfTokens {
            get {
                return this.NumOfTokensField;
            }
            set {
                this.NumOfTokensField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> PackageID {
            get {
                return this.PackageIDField;
            }
            set {
                this.PackageIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductName {
            get {
                return this.ProductNameField;
            }
            set {
                this.ProductNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Server {
            get {
                return this.ServerField;
            }
            set {
                this.ServerField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> SortOrder {
            get {
                return this.SortOrderField;
            }
            set {
                this.SortOrderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalNumOfLicenses {
            get {
                return this.TotalNumOfLicensesField;
            }
            set {
                this.TotalNumOfLicensesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VendorString {
            get {
                return this.VendorStringField;
            }
            set {
                this.VendorStringField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version {
            get {
                return this.VersionField;
            }
            set {
                this.VersionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseActivity", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public class LicenseActivity {
        
        private string AdditionalKeyField;
        
        private int BorrowedField;
        
        private string EmailField;
        
        private SlimDateTime EndTimeField;
        
        private string FeatureNameField;
        
        private string FeatureVersionField;
        
        private double FilterUsageTimeField;
        
        private string FirstNameField;
        
        private string GroupNameField;
        
        private string HostIdField;
        
        private string HostnameField;
        
        private int IDField;
        
        private string IPField;
        
        private string IdleTimeField;
        
        private char IsFeatureAccurateField;
        
        private string LastNameField;
        
        private string LicenseTypeField;
        
        private int NumberOfLicensesField;
        
        private string ProductNameField;
        
        private string ProjectNameField;
        
        private string ServerDescriptionField;
        
        private string SourceField;
        
        private SlimDateTime StartTimeField;
        
        private double TokenFilterUsageTimeField;
        
        private double TokenUsageTimeField;
        
        private double UsageTimeField;
        
        private string UserNameField;
        
        private string VendorField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Borrowed {
            get {
                return this.BorrowedField;
            }
            set {
                this.BorrowedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Email {
            get {
                return this.EmailField;
            }
            set {
                this.EmailField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime EndTime {
            get {
                return this.EndTimeField;
            }
            set {
                this.EndTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeatureName {
            get {
                return this.FeatureNameField;
            }
            set {
                this.FeatureNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeatureVersion {
            get {
                return this.FeatureVersionField;
            }
            set {
                this.FeatureVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double FilterUsageTime {
            get {
                return this.FilterUsageTimeField;
            }
            set {
                this.FilterUsageTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FirstName {
            get {
                return this.FirstNameField;
            }
            set {
                this.FirstNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GroupName {
            get {
                return this.GroupNameField;
            }
            set {
                this.GroupNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostId {
            get {
                return this.HostIdField;
            }
            set {
                this.HostIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Hostname {
            get {
                return this.HostnameField;
            }
            set {
                this.HostnameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IP {
            get {
                return this.IPField;
            }
            set {
                this.IPField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IdleTime {
            get {
                return this.IdleTimeField;
            }
            set {
                this.IdleTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public char IsFeatureAccurate {
            get {
                return this.IsFeatureAccurateField;
            }
            set {
                this.IsFeatureAccurateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LastName {
            get {
                return this.LastNameField;
            }
            set {
                this.LastNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseType {
            get {
                return this.LicenseTypeField;
            }
            set {
                this.LicenseTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NumberOfLicenses {
            get {
                return this.NumberOfLicensesField;
            }
            set {
                this.NumberOfLicensesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductName {
            get {
                return this.ProductNameField;
            }
            set {
                this.ProductNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProjectName {
            get {
                return this.ProjectNameField;
            }
            set {
                this.ProjectNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerDescription {
            get {
                return this.ServerDescriptionField;
            }
            set {
                this.ServerDescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Source {
            get {
                return this.SourceField;
            }
            set {
                this.SourceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime StartTime {
            get {
                return this.StartTimeField;
            }
            set {
                this.StartTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double TokenFilterUsageTime {
            get {
                return this.TokenFilterUsageTimeField;
            }
            set {
                this.TokenFilterUsageTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double TokenUsageTime {
            get {
                return this.TokenUsageTimeField;
            }
            set {
                this.TokenUsageTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double UsageTime {
            get {
                return this.UsageTimeField;
            }
            set {
                this.UsageTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName {
            get {
                return this.UserNameField;
            }
            set {
                this.UserNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
    }
}
