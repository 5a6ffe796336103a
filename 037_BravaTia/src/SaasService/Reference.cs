namespace SaasService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExportRouteInstructionsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Rout" +
        "er")]
    public partial class ExportRouteInstructionsRequest : BaseRequest {
        
        private int RouterGroupIDField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RouterGroupID {
            get {
                return this.RouterGroupIDField;
            }
            set {
                this.RouterGroupIDField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ImportRouteInstructionsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Rout" +
        "er")]
    public partial class ImportRouteInstructionsRequest : BaseRequest {
        
        private string FileContentField;
        
        private int RouterGroupIDField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileContent {
            get {
                return this.FileContentField;
            }
            set {
                this.FileContentField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RouterGroupID {
            get {
                return this.RouterGroupIDField;
            }
            set {
                this.RouterGroupIDField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RouterGroupsResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Rout" +
        "er")]
    public partial class RouterGroupsResponse : BaseResponse {
        
        private RouterGroup[] RouterGroupsField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterGroup[] RouterGroups {
            get {
                return this.RouterGroupsField;
            }
            set {
                this.RouterGroupsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RouterMonitoringResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Rout" +
        "er")]
    public partial class RouterMonitoringResponse : BaseResponse {
        
        private RouterGroupMonitoring[] RouterGroupMonitorsField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterGroupMonitoring[] RouterGroupMonitors {
            get {
                return this.RouterGroupMonitorsField;
            }
            set {
                this.RouterGroupMonitorsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RouterGroupMonitoring", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Rout" +
        "er")]
    public partial class RouterGroupMonitoring {
        
        private string RouterDescriptionField;
        
        private int RouterGroupIDField;

        private string RouterGroupNameField;

        private RouterMonitoringDetails[] RoutersMonitoringDetailsField;
        
        private RouterStatus StatusField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RouterDescription {
            get {
                return this.RouterDescriptionField;
            }
            set {
                this.RouterDescriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RouterGroupID {
            get {
                return this.RouterGroupIDField;
            }
            set {
                this.RouterGroupIDField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RouterGroupName {
            get {
                return this.RouterGroupNameField;
            }
            set {
                this.RouterGroupNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterMonitoringDetails[] RoutersMonitoringDetails {
            get {
                return this.RoutersMonitoringDetailsField;
            }
            set {
                this.RoutersMonitoringDetailsField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterStatus Status {
            get {
                return this.StatusField;
            }
            set {
                this.StatusField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RouterMonitoringDetails", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Rout" +
        "er")]
    public partial class RouterMonitoringDetails {
        
        private string DescriptionField;
        
        private SlimDateTime LastActivityDateField;
        
        private SlimDateTime LastKeepAliveDateField;
        
        private SlimDateTime LastRestartedField;
        
        private int LoadInIntervalField;
        
        private SlimDateTime LoadInTimestampField;
        
        private SlimDateTime MachineTimeField;
        
        private RouterPortStatistics[] PortsStatisticsField;
        
        private SlimDateTime RouteInstructionsLastAppliedField;
        
        private SlimDateTime RouteInstructionsLastSentField;
        
        private RouterConfig RouterConfigField;
        
        private RouterDetails RouterDetailsField;
        
        private int RouterIDField;
        
        private RouterStatus StatusField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                this.DescriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime LastActivityDate {
            get {
                return this.LastActivityDateField;
            }
            set {
                this.LastActivityDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime LastKeepAliveDate {
            get {
                return this.LastKeepAliveDateField;
            }
            set {
                this.LastKeepAliveDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime LastRestarted {
            get {
                return this.LastRestartedField;
            }
            set {
                this.LastRestartedField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LoadInInterval {
            get {
                return this.LoadInIntervalField;
            }
            set {
                this.LoadInIntervalField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime LoadInTimestamp {
            get {
                return this.LoadInTimestampField;
            }
            set {
                this.LoadInTimestampField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime MachineTime {
            get {
                return this.MachineTimeField;
            }
            set {
                this.MachineTimeField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterPortStatistics[] PortsStatistics {
            get {
                return this.PortsStatisticsField;
            }
            set {
                this.PortsStatisticsField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime RouteInstructionsLastApplied {
            get {
                return this.RouteInstructionsLastAppliedField;
            }
            set {
                this.RouteInstructionsLastAppliedField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime RouteInstructionsLastSent {
            get {
                return this.RouteInstructionsLastSentField;
            }
            set {
                this.RouteInstructionsLastSentField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterConfig RouterConfig {
            get {
                return this.RouterConfigField;
            }
            set {
                this.RouterConfigField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterDetails RouterDetails {
            get {
                return this.RouterDetailsField;
            }
            set {
                this.RouterDetailsField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RouterID {
            get {
                return this.RouterIDField;
            }
            set {
                this.RouterIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterStatus Status {
            get {
                return this.StatusField;
            }
            set {
                this.StatusField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RouterPortStatistics", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Rout" +
        "er")]
    public partial class RouterPortStatistics {
        
        private int DenialsInIntervalField;
        
        private string ErrorMsgField;
        
        private RouterListenerPortProtocol PortProtocolReportedField;
        
        private int PortReportedField;
        
        private RouterListenerPortStatus PortStatusField;
        
        private int RouteInIntervalField;
        
        private SlimDateTime TimestampField;
        
        private System.DateTime TimestampUTCField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DenialsInInterval {
            get {
                return this.DenialsInIntervalField;
            }
            set {
                this.DenialsInIntervalField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ErrorMsg {
            get {
                return this.ErrorMsgField;
            }
            set {
                this.ErrorMsgField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterListenerPortProtocol PortProtocolReported {
            get {
                return this.PortProtocolReportedField;
            }
            set {
                this.PortProtocolReportedField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PortReported {
            get {
                return this.PortReportedField;
            }
            set {
                this.PortReportedField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RouterListenerPortStatus PortStatus {
            get {
                return this.PortStatusField;
            }
            set {
                this.PortStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RouteInInterval {
            get {
                return this.RouteInIntervalField;
            }
            set {
                this.RouteInIntervalField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime Timestamp {
            get {
                return this.TimestampField;
            }
            set {
                this.TimestampField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime TimestampUTC {
            get {
                return this.TimestampUTCField;
            }
            set {
                this.TimestampUTCField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexStructureRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class TokenFlexStructureRequest : BaseRequest {
        
        private bool ExcludeFamiliesFeaturesField;
        
        private string VendorField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ExcludeFamiliesFeatures {
            get {
                return this.ExcludeFamiliesFeaturesField;
            }
            set {
                this.ExcludeFamiliesFeaturesField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResetTokenFlexTreeRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class ResetTokenFlexTreeRequest : BaseRequest {
        
        private string VendorField;
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateTokenFlexStructureRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class UpdateTokenFlexStructureRequest : BaseRequest {
        
        private TokenFlexProductFamily[] AddedProductFamiliesField;
        
        private int[] DeletedProductFamiliesField;
        
        private int GraceTimeField;
        
        private TokenFlexProductFamily[] UpdatedProductFamiliesField;
        
        private string VendorField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexProductFamily[] AddedProductFamilies {
            get {
                return this.AddedProductFamiliesField;
            }
            set {
                this.AddedProductFamiliesField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] DeletedProductFamilies {
            get {
                return this.DeletedProductFamiliesField;
            }
            set {
                this.DeletedProductFamiliesField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int GraceTime {
            get {
                return this.GraceTimeField;
            }
            set {
                this.GraceTimeField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexProductFamily[] UpdatedProductFamilies {
            get {
                return this.UpdatedProductFamiliesField;
            }
            set {
                this.UpdatedProductFamiliesField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexProductFamily", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class TokenFlexProductFamily {
        
        private string FamilyNameField;
        
        private TokenFlexProductFamilyFeature[] FeaturesField;
        
        private System.Nullable<int> IDField;
        
        private bool IsDefaultField;
        
        private bool IsPendingField;

        private bool IsUnassignedField;

        private int TokenRateField;

        private string VendorField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FamilyName {
            get {
                return this.FamilyNameField;
            }
            set {
                this.FamilyNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexProductFamilyFeature[] Features {
            get {
                return this.FeaturesField;
            }
            set {
                this.FeaturesField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsDefault {
            get {
                return this.IsDefaultField;
            }
            set {
                this.IsDefaultField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsPending {
            get {
                return this.IsPendingField;
            }
            set {
                this.IsPendingField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsUnassigned {
            get {
                return this.IsUnassignedField;
            }
            set {
                this.IsUnassignedField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TokenRate {
            get {
                return this.TokenRateField;
            }
            set {
                this.TokenRateField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexProductFamilyFeature", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class TokenFlexProductFamilyFeature {
        
        private string FeatureNameField;
        
        private System.Nullable<int> IDField;
        
        private bool IsPendingField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeatureName {
            get {
                return this.FeatureNameField;
            }
            set {
                this.FeatureNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsPending {
            get {
                return this.IsPendingField;
            }
            set {
                this.IsPendingField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateTokenFlexProductFamilyRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class UpdateTokenFlexProductFamilyRequest : BaseRequest {
        
        private TokenFlexProductFamily ProductFamilyField;
        
        private string VendorField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexProductFamily ProductFamily {
            get {
                return this.ProductFamilyField;
            }
            set {
                this.ProductFamilyField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeleteTokenFlexProductFamilyRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class DeleteTokenFlexProductFamilyRequest : BaseRequest {
        
        private int ProductFamilyIDField;
        
        private string VendorField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductFamilyID {
            get {
                return this.ProductFamilyIDField;
            }
            set {
                this.ProductFamilyIDField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateTokenFlexTokensSettingsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class UpdateTokenFlexTokensSettingsRequest : BaseRequest {
        
        private int GraceTimeField;
        
        private string VendorField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int GraceTime {
            get {
                return this.GraceTimeField;
            }
            set {
                this.GraceTimeField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateTokenRatesRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class UpdateTokenRatesRequest : BaseRequest {
        
        private ProductFamilyTokenRate[] ProductFamilesTokenRatesField;
        
        private string VendorField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProductFamilyTokenRate[] ProductFamilesTokenRates {
            get {
                return this.ProductFamilesTokenRatesField;
            }
            set {
                this.ProductFamilesTokenRatesField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductFamilyTokenRate", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class ProductFamilyTokenRate {
        
        private int FamilyIDField;

        private int TokenRateField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FamilyID {
            get {
                return this.FamilyIDField;
            }
            set {
                this.FamilyIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TokenRate {
            get {
                return this.TokenRateField;
            }
            set {
                this.TokenRateField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExportTokenFlexProductsFamiliesRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class ExportTokenFlexProductsFamiliesRequest : BaseRequest {
        
        private string VendorField;
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateTokenFlexProductsDefaultFamiliesRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class UpdateTokenFlexProductsDefaultFamiliesRequest : BaseRequest {
        
        private string FileContentField;
        
        private bool IsOnlineUpdateField;
        
        private string VendorField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileContent {
            get {
                return this.FileContentField;
            }
            set {
                this.FileContentField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOnlineUpdate {
            get {
                return this.IsOnlineUpdateField;
            }
            set {
                this.IsOnlineUpdateField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexLicenseServersRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class TokenFlexLicenseServersRequest : BaseRequest {
        
        private string VendorField;
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexUsageRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class TokenFlexUsageRequest : BaseRequest {
        
        private TokenFlexUsageChartType ChartTypeField;
        
        private SlimDateTime EndDateField;
        
        private string[] FamiliesField;
        
        private TokenFlexGroupByPeriod GroupByPeriodField;
        
        private TokenFlexGroupByType GroupByTypeField;
        
        private bool IsChartField;
        
        private int[] LicenseServersIDsField;
        
        private SlimDateTime StartDateField;
        
        private int[] UserIDsField;
        
        private string VendorField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexUsageChartType ChartType {
            get {
                return this.ChartTypeField;
            }
            set {
                this.ChartTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime EndDate {
            get {
                return this.EndDateField;
            }
            set {
                this.EndDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Families {
            get {
                return this.FamiliesField;
            }
            set {
                this.FamiliesField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexGroupByPeriod GroupByPeriod {
            get {
                return this.GroupByPeriodField;
            }
            set {
                this.GroupByPeriodField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TokenFlexGroupByType GroupByType {
            get {
                return this.GroupByTypeField;
            }
            set {
                this.GroupByTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsChart {
            get {
                return this.IsChartField;
            }
            set {
                this.IsChartField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] LicenseServersIDs {
            get {
                return this.LicenseServersIDsField;
            }
            set {
                this.LicenseServersIDsField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime StartDate {
            get {
                return this.StartDateField;
            }
            set {
                this.StartDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] UserIDs {
            get {
                return this.UserIDsField;
            }
            set {
                this.UserIDsField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexDoubleConsumptionRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class TokenFlexDoubleConsumptionRequest : BaseRequest {
        
        private SlimDateTime EndDateField;
        
        private int[] LicenseServersIDsField;
        
        private int ReccurencePercentageField;
        
        private SlimDateTime StartDateField;
        
        private int[] UserIDsField;
        
        private string VendorField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime EndDate {
            get {
                return this.EndDateField;
            }
            set {
                this.EndDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] LicenseServersIDs {
            get {
                return this.LicenseServersIDsField;
            }
            set {
                this.LicenseServersIDsField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ReccurencePercentage {
            get {
                return this.ReccurencePercentageField;
            }
            set {
                this.ReccurencePercentageField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime StartDate {
            get {
                return this.StartDateField;
            }
            set {
                this.StartDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] UserIDs {
            get {
                return this.UserIDsField;
            }
            set {
                this.UserIDsField = value;
            }
        }
        
        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TokenFlexComputationRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class TokenFlexComputationRequest : BaseRequest {
        
        private SlimDateTime StartDateField;

        private string VendorField;

        private string WhoAMIField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime StartDate {
            get {
                return this.StartDateField;
            }
            set {
                this.StartDateField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string WhoAMI {
            get {
                return this.WhoAMIField;
            }
            set {
                this.WhoAMIField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetVendorDistinctFamiliesRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts.Toke" +
        "nFlex")]
    public partial class GetVendorDistinctFamiliesRequest : BaseRequest {
        
        private string VendorField;
        
        /// <remarks/>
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
