namespace SaasService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SelectedStatisticsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class SelectedStatisticsRequest : object {
        
        private string AdditionalKeyField;
        
        private string FeatureNameField;
        
        private string FeatureVersionField;
        
        private LicenseTypes? LicenseTypeField;
        
        private string ServerNameField;
        
        private string VendorNameField;
        
        /// <summary>
        /// Get or set additional key.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        /// <summary>
        /// Get or set feature name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeatureName {
            get {
                return this.FeatureNameField;
            }
            set {
                this.FeatureNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set feature version.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeatureVersion {
            get {
                return this.FeatureVersionField;
            }
            set {
                this.FeatureVersionField = value;
            }
        }
        
        /// <summary>
        /// Get or set license type.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseTypes? LicenseType {
            get {
                return this.LicenseTypeField;
            }
            set {
                this.LicenseTypeField = value;
            }
        }
        
        /// <summary>
        /// Get or set server name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                this.ServerNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set vendor.
        /// </summary>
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
    
    /// <summary>
    /// Describes conditional parameters for alert rule of different types
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AlertRuleConditionParameters", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class AlertRuleConditionParameters : object {
        
        private string AdditionalKeyField;
        
        private bool BooleanConditionField;
        
        private AlertRuleConditionMatch ConditionMatchField;
        
        private AlertRuleConditionMatch ConditionMatch2Field;
        
        private ConditionalParameter[] ConditionalParamsField;
        
        private FeatureVendorServer[] FeaturesField;
        
        private LicenseTypes[] LicenseTypesField;
        
        private string[] ServersField;
        
        private string[] UsersField;
        
        private string[] VendorsField;
        
        /// <summary>
        /// Getter and setter of 'additional_key' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }

        /// <summary>
        /// Getter and setter of 'condition_match_boolean' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool BooleanCondition {
            get {
                return this.BooleanConditionField;
            }
            set {
                this.BooleanConditionField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'condition_match' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AlertRuleConditionMatch ConditionMatch {
            get {
                return this.ConditionMatchField;
            }
            set {
                this.ConditionMatchField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AlertRuleConditionMatch ConditionMatch2 {
            get {
                return this.ConditionMatch2Field;
            }
            set {
                this.ConditionMatch2Field = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of conditional parameters
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ConditionalParameter[] ConditionalParams {
            get {
                return this.ConditionalParamsField;
            }
            set {
                this.ConditionalParamsField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'features' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FeatureVendorServer[] Features {
            get {
                return this.FeaturesField;
            }
            set {
                this.FeaturesField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'license_types' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseTypes[] LicenseTypes {
            get {
                return this.LicenseTypesField;
            }
            set {
                this.LicenseTypesField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'servers' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Servers {
            get {
                return this.ServersField;
            }
            set {
                this.ServersField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'users' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Users {
            get {
                return this.UsersField;
            }
            set {
                this.UsersField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'vendors' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Vendors {
            get {
                return this.VendorsField;
            }
            set {
                this.VendorsField = value;
            }
        }
    }
    
    /// <summary>
    /// Describes the conditional parameter used in base and conditional alert rules
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConditionalParameter", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class ConditionalParameter : object {
        
        private double LevelField;
        
        private string NameField;
        
        private AlertConditionOperator OperatorField;

        /// <summary>
        /// Getter and setter of 'level' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Level {
            get {
                return this.LevelField;
            }
            set {
                this.LevelField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'name' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'operator' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AlertConditionOperator Operator {
            get {
                return this.OperatorField;
            }
            set {
                this.OperatorField = value;
            }
        }
    }
    
    /// <summary>
    /// Describes a feature, license type, vendor and server
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FeatureVendorServer", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class FeatureVendorServer : object {
        
        private string AdditionalKeyField;
        
        private string FeatureField;
        
        private LicenseTypes? LicenseTypeField;
        
        private string ServerField;
        
        private int? ServerIdField;
        
        private string VendorField;
        
        private string VersionField;

        /// <summary>
        /// Getter and setter of 'additional_key' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'feature' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Feature {
            get {
                return this.FeatureField;
            }
            set {
                this.FeatureField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'license_type' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseTypes? LicenseType {
            get {
                return this.LicenseTypeField;
            }
            set {
                this.LicenseTypeField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'server' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Server {
            get {
                return this.ServerField;
            }
            set {
                this.ServerField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'server_id' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int? ServerId {
            get {
                return this.ServerIdField;
            }
            set {
                this.ServerIdField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'vendor' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'version' field
        /// </summary>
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
    
    /// <summary>
    /// Describes the current file fetch configuration
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FileFetchConfig", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class FileFetchConfig : object {
        
        private string DownloadFileDirectoryField;
        
        private bool EnableFileFetchingField;
        
        private string FileFetchTimeoutField;
        
        private string FileFetchUrlField;

        /// <summary>
        /// Getter and setter of 'download_file_directory' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DownloadFileDirectory {
            get {
                return this.DownloadFileDirectoryField;
            }
            set {
                this.DownloadFileDirectoryField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'enable_file_fetching' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableFileFetching {
            get {
                return this.EnableFileFetchingField;
            }
            set {
                this.EnableFileFetchingField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'file_fetch_timeout' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileFetchTimeout {
            get {
                return this.FileFetchTimeoutField;
            }
            set {
                this.FileFetchTimeoutField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of 'file_fetch_url' field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileFetchUrl {
            get {
                return this.FileFetchUrlField;
            }
            set {
                this.FileFetchUrlField = value;
            }
        }
    }
    
    /// <summary>
    /// Describes the trusted_authentication data
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TrustedAuthenticationConfiguration", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class TrustedAuthenticationConfiguration : object {
        
        private bool IsTrustedAuthenticationSupportedField;
        
        private string[] TrustedDomainsField;
        
        private bool UseTrustedAuthenticationField;

        /// <summary>
        /// Getter and setter of "isTrustedAuthentication" supported field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsTrustedAuthenticationSupported {
            get {
                return this.IsTrustedAuthenticationSupportedField;
            }
            set {
                this.IsTrustedAuthenticationSupportedField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of "trustedDomains" field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] TrustedDomains {
            get {
                return this.TrustedDomainsField;
            }
            set {
                this.TrustedDomainsField = value;
            }
        }
        
        /// <summary>
        /// Getter and setter of "useTrustedAuthentication" field
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseTrustedAuthentication {
            get {
                return this.UseTrustedAuthenticationField;
            }
            set {
                this.UseTrustedAuthenticationField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CurrentlyConsumedLicensesRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class CurrentlyConsumedLicensesRequest : BaseRequest {
        
        private string[] AdditionalKeyField;
        
        private FeatureVendorServer[] FeaturesField;
        
        private int[] GroupIDSField;
        
        private LicenseTypes[] LicenseTypesField;
        
        private FeatureVendorServer[] ProductsField;
        
        private string ServerNameField;
        
        private int[] UserIDsField;
        
        private string VendorNameField;
        
        private string[] WorkstationsField;
        
        /// <summary>
        /// Get or set additional key.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        /// <summary>
        /// Get or set features.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FeatureVendorServer[] Features {
            get {
                return this.FeaturesField;
            }
            set {
                this.FeaturesField = value;
            }
        }
        
        /// <summary>
        /// Get or set group Ids
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] GroupIDS {
            get {
                return this.GroupIDSField;
            }
            set {
                this.GroupIDSField = value;
            }
        }
        
        /// <summary>
        /// Get or set license types.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseTypes[] LicenseTypes {
            get {
                return this.LicenseTypesField;
            }
            set {
                this.LicenseTypesField = value;
            }
        }
        
        /// <summary>
        /// Get or set products.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FeatureVendorServer[] Products {
            get {
                return this.ProductsField;
            }
            set {
                this.ProductsField = value;
            }
        }
        
        /// <summary>
        /// Get or set server name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                this.ServerNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set user Ids.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] UserIDs {
            get {
                return this.UserIDsField;
            }
            set {
                this.UserIDsField = value;
            }
        }
        
        /// <summary>
        /// Get or set vendor.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VendorName {
            get {
                return this.VendorNameField;
            }
            set {
                this.VendorNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set Workstations.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Workstations {
            get {
                return this.WorkstationsField;
            }
            set {
                this.WorkstationsField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseInfoRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class LicenseInfoRequest : BaseRequest {
        
        private string[] AdditionalKeyField;
        
        private int[] ExcludeLicenseIdsField;
        
        private FeatureVendorServer[] FeaturesField;
        
        private bool IncludeObsoleteField;
        
        private LicenseTypes[] LicenseTypesField;
        
        private FeatureVendorServer[] ProductsField;
        
        private string ServerNameField;
        
        private string VendorNameField;
        
        /// <summary>
        /// Get or set additional keys
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        /// <summary>
        /// Get or set license ids that should be excluded from the result.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] ExcludeLicenseIds {
            get {
                return this.ExcludeLicenseIdsField;
            }
            set {
                this.ExcludeLicenseIdsField = value;
            }
        }
        
        /// <summary>
        /// Get or set features.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FeatureVendorServer[] Features {
            get {
                return this.FeaturesField;
            }
            set {
                this.FeaturesField = value;
            }
        }
        
        /// <summary>
        /// Get or set include obsolete licenses.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IncludeObsolete {
            get {
                return this.IncludeObsoleteField;
            }
            set {
                this.IncludeObsoleteField = value;
            }
        }
        
        /// <summary>
        /// Get or set license types.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseTypes[] LicenseTypes {
            get {
                return this.LicenseTypesField;
            }
            set {
                this.LicenseTypesField = value;
            }
        }
        
        /// <summary>
        /// Get or set Products.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FeatureVendorServer[] Products {
            get {
                return this.ProductsField;
            }
            set {
                this.ProductsField = value;
            }
        }
        
        /// <summary>
        /// Get or set server name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                this.ServerNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set vendor.
        /// </summary>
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

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PackageLicensesRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class PackageLicensesRequest : BaseRequest {
        
        private bool IncludeObsoleteField;
        
        private int PackageIDField;
        
        /// <summary>
        /// Get or set include obsolete licenses.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IncludeObsolete {
            get {
                return this.IncludeObsoleteField;
            }
            set {
                this.IncludeObsoleteField = value;
            }
        }
        
        /// <summary>
        /// Get or set package id.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PackageID {
            get {
                return this.PackageIDField;
            }
            set {
                this.PackageIDField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicensesActivityRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class LicensesActivityRequest : BaseRequest {
        
        private bool IncludeCurrentUsageField;
        
        private SlimDateTime StartTimeField;
        
        private SlimDateTime EndTimeField;
        
        private string ServerNameField;
        
        private string VendorField;
        
        private FeatureVendorServer[] FeaturesField;
        
        private FeatureVendorServer[] ProductsField;
        
        private int[] UserIDsField;
        
        private int[] ProjectIDsField;
        
        private int[] GroupIDsField;
        
        private bool ConsiderNestedGroupsField;
        
        private string[] WorkstationsField;
        
        private LicenseTypes[] LicenseTypesField;
        
        private string[] AdditionalKeyField;
        
        private string GroupByField;
        
        private string[] ExcludedWorkstationsField;
        
        /// <summary>
        /// Get or set include current usage.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IncludeCurrentUsage {
            get {
                return this.IncludeCurrentUsageField;
            }
            set {
                this.IncludeCurrentUsageField = value;
            }
        }
        
        /// <summary>
        /// Get or set start time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime StartTime {
            get {
                return this.StartTimeField;
            }
            set {
                this.StartTimeField = value;
            }
        }
        
        /// <summary>
        /// Get or set end time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public SlimDateTime EndTime {
            get {
                return this.EndTimeField;
            }
            set {
                this.EndTimeField = value;
            }
        }
        
        /// <summary>
        /// Get or set server name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                this.ServerNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set vendor.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
        
        /// <summary>
        /// Get of set features.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public FeatureVendorServer[] Features {
            get {
                return this.FeaturesField;
            }
            set {
                this.FeaturesField = value;
            }
        }
        
        /// <summary>
        /// Get or set Products.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public FeatureVendorServer[] Products {
            get {
                return this.ProductsField;
            }
            set {
                this.ProductsField = value;
            }
        }
        
        /// <summary>
        /// Get user ids.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public int[] UserIDs {
            get {
                return this.UserIDsField;
            }
            set {
                this.UserIDsField = value;
            }
        }
        
        /// <summary>
        /// Get project ids.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public int[] ProjectIDs {
            get {
                return this.ProjectIDsField;
            }
            set {
                this.ProjectIDsField = value;
            }
        }
        
        /// <summary>
        /// Get group ids.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public int[] GroupIDs {
            get {
                return this.GroupIDsField;
            }
            set {
                this.GroupIDsField = value;
            }
        }
        
        /// <summary>
        /// Get consider nested groups.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public bool ConsiderNestedGroups {
            get {
                return this.ConsiderNestedGroupsField;
            }
            set {
                this.ConsiderNestedGroupsField = value;
            }
        }
        
        /// <summary>
        /// Get or set workstations.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public string[] Workstations {
            get {
                return this.WorkstationsField;
            }
            set {
                this.WorkstationsField = value;
            }
        }
        
        /// <summary>
        /// Get or set license types.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public LicenseTypes[] LicenseTypes {
            get {
                return this.LicenseTypesField;
            }
            set {
                this.LicenseTypesField = value;
            }
        }
        
        /// <summary>
        /// Get or set additional keys.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public string[] AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        /// <summary>
        /// Get or set field to group by.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public string GroupBy {
            get {
                return this.GroupByField;
            }
            set {
                this.GroupByField = value;
            }
        }
        
        /// <summary>
        /// Get or set exclude workstations in result.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public string[] ExcludedWorkstations {
            get {
                return this.ExcludedWorkstationsField;
            }
            set {
                this.ExcludedWorkstationsField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicensesProcurementRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class LicensesProcurementRequest : BaseRequest {
        
        private string AssetInfoField;
        
        private SlimDateTime ExpiresBeforeField;
        
        private FeatureVendorServer[] FeaturesField;
        
        private bool IncludeObsoleteField;
        
        private LicenseTypes[] LicenseTypesField;
        
        private string ServerNameField;
        
        private string VendorNameField;
        
        /// <summary>
        /// Get or set asset information.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AssetInfo {
            get {
                return this.AssetInfoField;
            }
            set {
                this.AssetInfoField = value;
            }
        }
        
        /// <summary>
        /// Get or set expires before. .
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime ExpiresBefore {
            get {
                return this.ExpiresBeforeField;
            }
            set {
                this.ExpiresBeforeField = value;
            }
        }
        
        /// <summary>
        /// Get or set features.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FeatureVendorServer[] Features {
            get {
                return this.FeaturesField;
            }
            set {
                this.FeaturesField = value;
            }
        }
        
        /// <summary>
        /// Get or set include obsolete licenses.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IncludeObsolete {
            get {
                return this.IncludeObsoleteField;
            }
            set {
                this.IncludeObsoleteField = value;
            }
        }
        
        /// <summary>
        /// Get or set license types.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseTypes[] LicenseTypes {
            get {
                return this.LicenseTypesField;
            }
            set {
                this.LicenseTypesField = value;
            }
        }
        
        /// <summary>
        /// Get or set server name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                this.ServerNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set vendor.
        /// </summary>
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

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GroupDetailsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class GroupDetailsRequest : BaseRequest {
        
        private int GroupIDField;
        
        /// <summary>
        /// Get or set group ID.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int GroupID {
            get {
                return this.GroupIDField;
            }
            set {
                this.GroupIDField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProjectsListRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class ProjectsListRequest : BaseRequest {
        
        private ProjectSource? CreationSourceField;
        
        private SlimDateTime EndTimeField;
        
        private ProjectPriority? PriorityField;
        
        private int[] ProjectIDsField;
        
        private string ProjectNameField;
        
        private bool ShowDisabledField;
        
        private SlimDateTime StartTimeField;
        
        /// <summary>
        /// Get or set project source.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProjectSource? CreationSource {
            get {
                return this.CreationSourceField;
            }
            set {
                this.CreationSourceField = value;
            }
        }
        
        /// <summary>
        /// Get or set end time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime EndTime {
            get {
                return this.EndTimeField;
            }
            set {
                this.EndTimeField = value;
            }
        }
        
        /// <summary>
        /// Get or set project priority.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProjectPriority? Priority {
            get {
                return this.PriorityField;
            }
            set {
                this.PriorityField = value;
            }
        }
        
        /// <summary>
        /// Get or set project ids.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] ProjectIDs {
            get {
                return this.ProjectIDsField;
            }
            set {
                this.ProjectIDsField = value;
            }
        }
        
        /// <summary>
        /// Get or set project name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProjectName {
            get {
                return this.ProjectNameField;
            }
            set {
                this.ProjectNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set show disabled projects.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowDisabled {
            get {
                return this.ShowDisabledField;
            }
            set {
                this.ShowDisabledField = value;
            }
        }
        
        /// <summary>
        /// Get or set start time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime StartTime {
            get {
                return this.StartTimeField;
            }
            set {
                this.StartTimeField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DenialsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class DenialsRequest : BaseRequest {
        
        private string[] AdditionalKeyField;
        
        private DenialCategory[] DenialCategoriesField;
        
        private SlimDateTime EndTimeField;
        
        private FeatureVendorServer[] FeaturesField;
        
        private bool GetTrueDenialsOnlyField;
        
        private int[] GroupIDSField;
        
        private LicenseTypes[] LicenseTypesField;
        
        private string SearchByErrorField;
        
        private string ServerNameField;
        
        private SlimDateTime StartTimeField;
        
        private string[] UserNamesField;
        
        private string VendorField;
        
        private string[] WorkstationsField;
        
        /// <summary>
        /// Get or set additional keys.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        /// <summary>
        /// Get or set denial categories.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DenialCategory[] DenialCategories {
            get {
                return this.DenialCategoriesField;
            }
            set {
                this.DenialCategoriesField = value;
            }
        }
       
        /// <summary>
        /// Get or set end time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime EndTime {
            get {
                return this.EndTimeField;
            }
            set {
                this.EndTimeField = value;
            }
        }
        
        /// <summary>
        /// Get or set features
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FeatureVendorServer[] Features {
            get {
                return this.FeaturesField;
            }
            set {
                this.FeaturesField = value;
            }
        }
        
        /// <summary>
        /// Get or set only return true denials.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool GetTrueDenialsOnly {
            get {
                return this.GetTrueDenialsOnlyField;
            }
            set {
                this.GetTrueDenialsOnlyField = value;
            }
        }
        
        /// <summary>
        /// Get or set group Ids
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] GroupIDS {
            get {
                return this.GroupIDSField;
            }
            set {
                this.GroupIDSField = value;
            }
        }
        
        /// <summary>
        /// Get or set license type.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseTypes[] LicenseTypes {
            get {
                return this.LicenseTypesField;
            }
            set {
                this.LicenseTypesField = value;
            }
        }
        
        /// <summary>
        /// Get or set an error test by which the denials are searched.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SearchByError {
            get {
                return this.SearchByErrorField;
            }
            set {
                this.SearchByErrorField = value;
            }
        }
        
        /// <summary>
        /// Get or set server name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                this.ServerNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set start time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime StartTime {
            get {
                return this.StartTimeField;
            }
            set {
                this.StartTimeField = value;
            }
        }
        
        /// <summary>
        /// Get or set usernames.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] UserNames {
            get {
                return this.UserNamesField;
            }
            set {
                this.UserNamesField = value;
            }
        }
        
        /// <summary>
        /// Get or set vendor.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
        
        /// <summary>
        /// Get or set workstations.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Workstations {
            get {
                return this.WorkstationsField;
            }
            set {
                this.WorkstationsField = value;
            }
        }
    }
    
    /// <summary>
    /// This request provides more information for a given denial series.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DenialSeriesRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class DenialSeriesRequest : BaseRequest {
        
        private int IDField;
        
        /// <summary>
        /// Id of the denial series.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DenialChartRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.VO")]
    public partial class DenialChartRequest : BaseRequest {
        
        private string[] AdditionalKeyField;
        
        private DenialCategory[] DenialCategoriesField;
        
        private SlimDateTime EndTimeField;
        
        private FeatureVendorServer[] FeaturesField;
        
        private bool GetTrueDenialsOnlyField;
        
        private string GroupByField;
        
        private int[] GroupIDSField;
        
        private LicenseTypes[] LicenseTypesField;
        
        private string SearchByErrorField;
        
        private string ServerNameField;
        
        private SlimDateTime StartTimeField;
        
        private string[] UserNamesField;
        
        private string VendorField;
        
        private string[] WorkstationsField;
        
        /// <summary>
        /// Get or set additional keys.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] AdditionalKey {
            get {
                return this.AdditionalKeyField;
            }
            set {
                this.AdditionalKeyField = value;
            }
        }
        
        /// <summary>
        /// Get or set denial categories.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DenialCategory[] DenialCategories {
            get {
                return this.DenialCategoriesField;
            }
            set {
                this.DenialCategoriesField = value;
            }
        }
        
        /// <summary>
        /// Get or set end time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime EndTime {
            get {
                return this.EndTimeField;
            }
            set {
                this.EndTimeField = value;
            }
        }
        
        /// <summary>
        /// Get or set features
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public FeatureVendorServer[] Features {
            get {
                return this.FeaturesField;
            }
            set {
                this.FeaturesField = value;
            }
        }
        
        /// <summary>
        /// Get or set only return true denials.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool GetTrueDenialsOnly {
            get {
                return this.GetTrueDenialsOnlyField;
            }
            set {
                this.GetTrueDenialsOnlyField = value;
            }
        }
        
        /// <summary>
        /// Get or set field to group by.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GroupBy {
            get {
                return this.GroupByField;
            }
            set {
                this.GroupByField = value;
            }
        }
        
        /// <summary>
        /// Get or set group Ids
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] GroupIDS {
            get {
                return this.GroupIDSField;
            }
            set {
                this.GroupIDSField = value;
            }
        }
        
        /// <summary>
        /// Get or set license type.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseTypes[] LicenseTypes {
            get {
                return this.LicenseTypesField;
            }
            set {
                this.LicenseTypesField = value;
            }
        }
        
        /// <summary>
        /// Get or set an error test by which the denials are searched.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SearchByError {
            get {
                return this.SearchByErrorField;
            }
            set {
                this.SearchByErrorField = value;
            }
        }
        
        /// <summary>
        /// Get or set server name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                this.ServerNameField = value;
            }
        }
        
        /// <summary>
        /// Get or set start time.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime StartTime {
            get {
                return this.StartTimeField;
            }
            set {
                this.StartTimeField = value;
            }
        }
        
        /// <summary>
        /// Get or set usernames.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] UserNames {
            get {
                return this.UserNamesField;
            }
            set {
                this.UserNamesField = value;
            }
        }
        
        /// <summary>
        /// Get or set vendor.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
        
        /// <summary>
        /// Get or set Workstations.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Workstations {
            get {
                return this.WorkstationsField;
            }
            set {
                this.WorkstationsField = value;
            }
        }
    }
}
