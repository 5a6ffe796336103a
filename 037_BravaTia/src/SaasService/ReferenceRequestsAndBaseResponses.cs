/*
 * Defines the request and response data contracts that WCF's DataContractSerializer reads and
 * writes when talking to a remote service. Request types derive from BaseRequest and response
 * types from BaseResponse, and helper types such as templates, steps, policies, denials and errors
 * appear as their members. Each class keeps private backing fields behind plain get/set properties
 * marked DataMember, so the serializer reads and writes through the properties. The contract Name
 * and Namespace on each class set the XML names, and these must match the other side exactly. No
 * accessor checks or converts anything. KnownType lists on SetProjectToUsageSessionRequest,
 * ResultResponse and BaseResponse tell the serializer which derived types may stand in for the
 * declared base. Every class also carries DebuggerStepThrough, so the debugger steps over these
 * accessors.
 */
namespace SaasService
{
    /// <summary>
    /// Carries a single server id on top of whatever BaseRequest contributes. The serializer writes
    /// BaseRequest's members first and then ServerId, because each level of a contract hierarchy is
    /// written base first.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="RecalculateLicenseFileRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class RecalculateLicenseFileRequest : BaseRequest
    {
        
        /// <summary>
        /// An unset id stays 0. DataMember leaves EmitDefaultValue on, so that 0 is still written.
        /// The receiving side therefore sees the same element whether the caller chose 0 or never
        /// set the id.
        /// </summary>
        private int ServerIdField;
        
        /// <summary>
        /// The attribute sits on the property, not the field, so the element is named ServerId.
        /// Renaming the property renames the element and breaks the match with the other side,
        /// unless the attribute is given an explicit Name.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ServerId
        {
            get
            {
                return this.ServerIdField;
            }
            set
            {
                this.ServerIdField = value;
            }
        }
    }
    
    /// <summary>
    /// Base of two request shapes that add either a process name or a feature name to the same four
    /// members. The KnownType attributes let an instance of either subclass be sent or received
    /// where this base type is declared. In that case the serializer tags the element with the
    /// derived contract name. A further subclass would need its own KnownType entry here, or the
    /// serializer rejects it when it meets it through the base type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="SetProjectToUsageSessionRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetProjectToUsageSessionByFeatureRequest))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetProjectToUsageSessionByProcessRequest))]
    public class SetProjectToUsageSessionRequest : BaseRequest
    {
        
        /// <summary>
        /// No Order is given, so members are written alphabetically after BaseRequest's.
        /// ProcessStartTimeUTC comes first because "Proc" sorts before "Proj", then ProjectID,
        /// Username and Workstation. The declaration order here matches that order.
        /// </summary>
        private SlimDateTime ProcessStartTimeUTCField;
        
        /// <summary>
        /// A plain int, so 0 is both the default and a value that is always sent.
        /// </summary>
        private int ProjectIDField;

        /// <summary>
        /// Username and Workstation pass through unchanged. Null goes out as a nil element and an
        /// empty string as an empty one, and nothing in this class checks either.
        /// </summary>
        private string UsernameField;

        private string WorkstationField;

        /// <summary>
        /// The SlimDateTime value is serialized through that type's own contract. This property
        /// does no conversion, so only the callers can make sure the value really is in UTC.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime ProcessStartTimeUTC {
            get {
                return this.ProcessStartTimeUTCField;
            }
            set {
                this.ProcessStartTimeUTCField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ProjectID {
            get {
                return this.ProjectIDField;
            }
            set {
                this.ProjectIDField = value;
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Username {
            get {
                return this.UsernameField;
            }
            set {
                this.UsernameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Workstation {
            get {
                return this.WorkstationField;
            }
            set {
                this.WorkstationField = value;
            }
        }
    }
    
    /// <summary>
    /// Adds ProcessName to the inherited members. A full message is written as BaseRequest's
    /// members, then ProcessStartTimeUTC, ProjectID, Username and Workstation, and ProcessName
    /// last. The derived level always follows the base level, whatever the alphabet says.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="SetProjectToUsageSessionByProcessRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class SetProjectToUsageSessionByProcessRequest : SetProjectToUsageSessionRequest
    {
        
        /// <summary>
        /// Stays null unless set. DataMember leaves IsRequired off, so a message without this
        /// element still deserializes and leaves it null.
        /// </summary>
        private string ProcessNameField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ProcessName {
            get {
                return this.ProcessNameField;
            }
            set {
                this.ProcessNameField = value;
            }
        }
    }
    
    /// <summary>
    /// Same layout as the process variant, with FeatureName in place of ProcessName. The two
    /// classes are siblings, so one instance can carry only one of the two names, never both.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="SetProjectToUsageSessionByFeatureRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class SetProjectToUsageSessionByFeatureRequest : SetProjectToUsageSessionRequest
    {
        
        /// <summary>
        /// As with ProcessName, nothing here makes a caller supply a feature name before the
        /// request is sent.
        /// </summary>
        private string FeatureNameField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FeatureName {
            get {
                return this.FeatureNameField;
            }
            set {
                this.FeatureNameField = value;
            }
        }
    }
    
    /// <summary>
    /// Sends a flag and a session id side by side. Neither property reads the other, so any
    /// pairing, for example IsCurrent true with UsageSessionID 42, is passed on exactly as set.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="GetProjectsUsageRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class GetProjectsUsageRequest : BaseRequest {
        
        /// <summary>
        /// Defaults to false and is always written, so an unset flag and an explicit false look the
        /// same on the wire. Alphabetically it is written before UsageSessionID.
        /// </summary>
        private bool IsCurrentField;
        
        private int UsageSessionIDField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsCurrent {
            get {
                return this.IsCurrentField;
            }
            set {
                this.IsCurrentField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int UsageSessionID {
            get {
                return this.UsageSessionIDField;
            }
            set {
                this.UsageSessionIDField = value;
            }
        }
    }
    
    /// <summary>
    /// Wraps exactly one AgentProcedureTmpl. A null Template is written as a nil element rather
    /// than left out, because EmitDefaultValue stays on.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="AgentProcedureTmplRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class AgentProcedureTmplRequest : BaseRequest
    {
        
        private AgentProcedureTmpl TemplateField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public AgentProcedureTmpl Template {
            get {
                return this.TemplateField;
            }
            set {
                this.TemplateField = value;
            }
        }
    }
    
    /// <summary>
    /// A nested type, not a request, so it does not derive from BaseRequest and has no KnownType
    /// list. Its members are written in the order Enabled, ID, Name, Steps, which is alphabetical
    /// and also the declaration order.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="AgentProcedureTmpl", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class AgentProcedureTmpl {
        
        /// <summary>
        /// Defaults to false and is always written.
        /// </summary>
        private bool EnabledField;
        
        /// <summary>
        /// A template built without setting ID goes out with ID 0.
        /// </summary>
        private int IDField;
        
        private string NameField;
        
        /// <summary>
        /// The array order is kept exactly as given. Nothing here sorts the steps by Ordinal or
        /// checks for gaps or repeats, so steps with ordinals 2 then 1 travel in that order. A null
        /// array and an empty array are written differently.
        /// </summary>
        private AgentProcStep[] StepsField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool Enabled {
            get {
                return this.EnabledField;
            }
            set {
                this.EnabledField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        /// <summary>
        /// The property hands out the stored array itself. Changing an element through the getter
        /// therefore changes what this template will serialize.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public AgentProcStep[] Steps {
            get {
                return this.StepsField;
            }
            set {
                this.StepsField = value;
            }
        }
    }
    
    /// <summary>
    /// One step of a template. Its members are written alphabetically: Active, ID, Kind, Ordinal,
    /// Prereq, RunScriptAt, ScriptInfo, which matches the declaration order here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="AgentProcStep", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class AgentProcStep {
        
        private bool ActiveField;
        
        private int IDField;
        
        /// <summary>
        /// A non-nullable enum, so a step built without a Kind still sends the enum's zero value
        /// rather than leaving the element out.
        /// </summary>
        private AgentStepKind KindField;
        
        /// <summary>
        /// Stored as given, with no range check, so negative or repeated ordinals are sent
        /// unchanged.
        /// </summary>
        private int OrdinalField;
        
        /// <summary>
        /// Like Kind, this falls back to the enum's zero value when it is not set.
        /// </summary>
        private AgentStepPrereq PrereqField;

        /// <summary>
        /// Unlike Kind and Prereq, this is nullable, so a step can carry no run point at all. Null
        /// is written as a nil element, which is distinct from every member of AgentScriptRunAt.
        /// </summary>
        private System.Nullable<AgentScriptRunAt> RunScriptAtField;

        /// <summary>
        /// A free-form string that this class neither parses nor checks.
        /// </summary>
        private string ScriptInfoField;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool Active {
            get {
                return this.ActiveField;
            }
            set {
                this.ActiveField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public AgentStepKind Kind {
            get {
                return this.KindField;
            }
            set {
                this.KindField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Ordinal {
            get {
                return this.OrdinalField;
            }
            set {
                this.OrdinalField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public AgentStepPrereq Prereq {
            get {
                return this.PrereqField;
            }
            set {
                this.PrereqField = value;
            }
        }

        /// <summary>
        /// On deserialization, a missing element and a nil element both leave this null, because
        /// the attribute does not mark the member as required.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<AgentScriptRunAt> RunScriptAt {
            get {
                return this.RunScriptAtField;
            }
            set {
                this.RunScriptAtField = value;
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ScriptInfo {
            get {
                return this.ScriptInfoField;
            }
            set {
                this.ScriptInfoField = value;
            }
        }
    }
    
    /// <summary>
    /// Carries a list of integer process ids. Duplicates, zeros and negatives pass through
    /// unchanged. A null array and an empty array reach the other side differently, so the choice
    /// between them is visible there.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ClearCleanupProcessesRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class ClearCleanupProcessesRequest : BaseRequest {
        
        private int[] ProcessesIDsField;
        
        /// <summary>
        /// Returns the stored array reference as it is, so changes made through it show up in what
        /// is serialized.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int[] ProcessesIDs {
            get {
                return this.ProcessesIDsField;
            }
            set {
                this.ProcessesIDsField = value;
            }
        }
    }
    
    /// <summary>
    /// Carries checkout policy changes at two levels in two independent arrays: one keyed by
    /// license id and one keyed by vendor name. Either array may be null or empty. Nothing here
    /// checks that entries in the two arrays agree with each other.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="UpdateCheckoutPolicyRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class UpdateCheckoutPolicyRequest : BaseRequest {
        
        /// <summary>
        /// Written before VendorCheckoutPoliciesField because of alphabetical member order. The
        /// order of entries inside each array is kept as given.
        /// </summary>
        private LicenseCheckoutPolicy[] LicenseCheckoutPoliciesField;
        
        private VendorCheckoutPolicy[] VendorCheckoutPoliciesField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseCheckoutPolicy[] LicenseCheckoutPolicies {
            get {
                return this.LicenseCheckoutPoliciesField;
            }
            set {
                this.LicenseCheckoutPoliciesField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public VendorCheckoutPolicy[] VendorCheckoutPolicies {
            get {
                return this.VendorCheckoutPoliciesField;
            }
            set {
                this.VendorCheckoutPoliciesField = value;
            }
        }
    }
    
    /// <summary>
    /// Pairs a license id with an optional policy. Members are written CheckoutPolicy first, then
    /// LicenseID.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="LicenseCheckoutPolicy", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class LicenseCheckoutPolicy {
        
        /// <summary>
        /// The member shares its name with its enum type. In this generic argument, CheckoutPolicy
        /// still names the enum, because a type position only looks up types and not properties.
        /// Null is sent as a nil element, distinct from every enum member.
        /// </summary>
        private System.Nullable<CheckoutPolicy> CheckoutPolicyField;
        
        /// <summary>
        /// A plain int that defaults to 0. The 0 is always written, so an entry built without a
        /// license id still goes out.
        /// </summary>
        private int LicenseIDField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<CheckoutPolicy> CheckoutPolicy {
            get {
                return this.CheckoutPolicyField;
            }
            set {
                this.CheckoutPolicyField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int LicenseID {
            get {
                return this.LicenseIDField;
            }
            set {
                this.LicenseIDField = value;
            }
        }
    }
    
    /// <summary>
    /// Same shape as LicenseCheckoutPolicy, but keyed by a vendor string. Members are written
    /// CheckoutPolicy, then Vendor.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="VendorCheckoutPolicy", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class VendorCheckoutPolicy {
        
        private System.Nullable<CheckoutPolicy> CheckoutPolicyField;
        
        /// <summary>
        /// May be null or empty. This class does not trim or normalize the string.
        /// </summary>
        private string VendorField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<CheckoutPolicy> CheckoutPolicy {
            get {
                return this.CheckoutPolicyField;
            }
            set {
                this.CheckoutPolicyField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
    }
    
    /// <summary>
    /// Wraps a single TrustedAuthenticationConfiguration under the element name Config. The wrapped
    /// object is written through its own contract, and a null one becomes a nil element.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="TrustedAuthenticationConfigurationRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class TrustedAuthenticationConfigurationRequest : BaseRequest {
        
        private TrustedAuthenticationConfiguration ConfigField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public TrustedAuthenticationConfiguration Config {
            get {
                return this.ConfigField;
            }
            set {
                this.ConfigField = value;
            }
        }
    }
    
    /// <summary>
    /// Both settings are always sent together, since neither is nullable. A caller that sets only
    /// TrackTrueDenialsOnly still sends LicenseConsumptionToleranceInterval as 0.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="DenialsSettingsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class DenialsSettingsRequest : BaseRequest {
        
        /// <summary>
        /// No range check is made here, so 0 and negative values are serialized as given.
        /// </summary>
        private int LicenseConsumptionToleranceIntervalField;
        
        /// <summary>
        /// Alphabetically written after LicenseConsumptionToleranceInterval, and defaults to false.
        /// </summary>
        private bool TrackTrueDenialsOnlyField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int LicenseConsumptionToleranceInterval {
            get {
                return this.LicenseConsumptionToleranceIntervalField;
            }
            set {
                this.LicenseConsumptionToleranceIntervalField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool TrackTrueDenialsOnly {
            get {
                return this.TrackTrueDenialsOnlyField;
            }
            set {
                this.TrackTrueDenialsOnlyField = value;
            }
        }
    }
    
    /// <summary>
    /// Sends the whole set of exclusions as one array. Nothing in this class merges, sorts or
    /// de-duplicates the entries.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ExcludedDenialsRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class ExcludedDenialsRequest : BaseRequest {
        
        private ExcludedDenial[] ExcludedDenialsField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public ExcludedDenial[] ExcludedDenials {
            get {
                return this.ExcludedDenialsField;
            }
            set {
                this.ExcludedDenialsField = value;
            }
        }
    }
    
    /// <summary>
    /// Describes one excluded denial by license server id, error message and optional major error
    /// code. Members are written in the order DenialErrorMsg, DenialMajorErr, LicenseServerID.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ExcludedDenial", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class ExcludedDenial {
        
        /// <summary>
        /// Copied as given. Null and empty are both allowed and are written differently.
        /// </summary>
        private string DenialErrorMsgField;
        
        /// <summary>
        /// Nullable, so "no code" can be told apart from code 0. An entry with null here and one
        /// with 0 produce different elements.
        /// </summary>
        private System.Nullable<int> DenialMajorErrField;
        
        /// <summary>
        /// Defaults to 0 when not set, and the 0 is still written.
        /// </summary>
        private int LicenseServerIDField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string DenialErrorMsg {
            get {
                return this.DenialErrorMsgField;
            }
            set {
                this.DenialErrorMsgField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> DenialMajorErr {
            get {
                return this.DenialMajorErrField;
            }
            set {
                this.DenialMajorErrField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int LicenseServerID {
            get {
                return this.LicenseServerIDField;
            }
            set {
                this.LicenseServerIDField = value;
            }
        }
    }
    
    /// <summary>
    /// A time window plus a vendor filter. The start is a non-nullable DateTime and the end is
    /// nullable, so a request can leave the window open at the end. For example, a set start with a
    /// null end goes out with a nil end element. Nothing here checks that the end comes after the
    /// start.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="GetUniqueUsersWorkStationsPerVendorRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class GetUniqueUsersWorkStationsPerVendorRequest : BaseRequest {
        
        /// <summary>
        /// DataContractSerializer writes a DateTime according to its Kind: a Utc value gets a Z
        /// suffix, a Local value an offset, and an Unspecified value neither. The setter does not
        /// convert the value, so it is UTC only if callers pass Utc values.
        /// </summary>
        private System.Nullable<System.DateTime> EndTimeUTCField;
        
        /// <summary>
        /// When not set, this is DateTime.MinValue, and that value is still sent.
        /// </summary>
        private System.DateTime StartTimeUTCField;
        
        /// <summary>
        /// Passed through unchanged, null included.
        /// </summary>
        private string VendorField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> EndTimeUTC {
            get {
                return this.EndTimeUTCField;
            }
            set {
                this.EndTimeUTCField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime StartTimeUTC {
            get {
                return this.StartTimeUTCField;
            }
            set {
                this.StartTimeUTCField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Vendor {
            get {
                return this.VendorField;
            }
            set {
                this.VendorField = value;
            }
        }
    }
    
    /// <summary>
    /// Names one user by integer id. As with every non-nullable int in these contracts, forgetting
    /// to set UserID sends 0.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="AnonymizeUserRequest", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class AnonymizeUserRequest : BaseRequest {
        
        private int UserIDField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int UserID {
            get {
                return this.UserIDField;
            }
            set {
                this.UserIDField = value;
            }
        }
    }
    
    // Root of the response hierarchy. Every type in the KnownType list derives from it, directly
    // or through an intermediate such as ResultResponse. The list lets the serializer accept any
    // of them where BaseResponse is declared, and a new response type needs its own entry here.
    // Every response inherits the four members below, written before its own members.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="BaseResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetNNUUsageResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetNNUVendorsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetNNULicenseServersResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetNNUAssetInfoListResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.RouterGroupsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.RouterMonitoringResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexVendorsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexStructureResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateTokenFlexProductFamilyResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateTokenRatesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexLicenseServersResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexUsageResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TokenFlexDoubleConsumptionResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.VendorDistinctFamiliesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SetAdminResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ResultResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ResetPasswordResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ImportUsersResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SecuritySettingsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicenseServersListResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LoginFormSettingsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UserAuthenticationResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UserResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.EmailNotificationsSettingsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.CurrentlyConsumedLicensesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicenseServersResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicensesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.PackageLicensesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicensesActivityResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicensesActivityByGroupResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicensesTotalUsageTimeResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicensesActivityGroupColumnsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicensesProcurementResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.FeatureUsageStatusResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AlertsRulesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AlertRuleResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AlertRuleComponentsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AlertRuleConditionDefinitionsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.EmailSMSSettingsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DefaultTimeZoneSettingsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.PortsSettingsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AlertDescriptionResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.SystemMessagesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetUnmanagedVendorResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AddUnmanagedVendorResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.BravaTiaLicenseOverviewResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LMFilesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DownloadLmFileResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.FileFetchStatusResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetFileFetchConfigResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UpdateFileFetchConfigResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UploadLicenseFileResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LDAPResetSyncResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicenseUsageReportResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GroupsListResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GroupDetailsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UsersResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LogsUploadingBaseResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LogsUploadingStartResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AddLicenseInfoResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AddLicenseUsageResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.OptFileFeatureValidKeywordsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.LicenseTypesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.FullLoggingSettingsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetProjectsUsageResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ProjectsListResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.MonitoredProcessesResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.AgentProcedureTmplResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.TrustedAuthenticationConfigurationResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DenialsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DenialsChartResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.DenialsSettingsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ExcludedDenialsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UserDetailsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.UniqueUsersWorkStationsPerVendorResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.CTASettingsResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.BravaTiaLicenseFileResponse))]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.GetNNUAllocationResponse))]
    public class BaseResponse {
        
        // Null unless set, and then written as a nil element. Error and a subclass's own data are
        // independent members here, so one response can carry both.
        private Error ErrorField;
        
        // A non-nullable enum, so a response that never sets it reports the enum's zero value.
        private ExportContentType ExportContentTypeField;
        
        // A plain string with no size limit or encoding applied by this class.
        private string ExportStringField;
        
        // Written last of the four base members, because it sorts after ExportString. The property
        // stores and returns the string without any processing.
        private string SaasTokenField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Error Error {
            get {
                return this.ErrorField;
            }
            set {
                this.ErrorField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public ExportContentType ExportContentType {
            get {
                return this.ExportContentTypeField;
            }
            set {
                this.ExportContentTypeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ExportString {
            get {
                return this.ExportStringField;
            }
            set {
                this.ExportStringField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string SaasToken {
            get {
                return this.SaasTokenField;
            }
            set {
                this.SaasTokenField = value;
            }
        }
    }
    
    /// <summary>
    /// Holds a numeric code, a message and a list of string pairs. Code defaults to 0 and is always
    /// written, so a receiver that reads 0 cannot tell whether it was set.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="Error", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class Error {
        
        private int CodeField;
        
        private string MessageField;
        
        /// <summary>
        /// An array of pairs rather than a dictionary, so duplicate keys and their order survive
        /// the round trip. Two entries that share a Key both arrive, in their original order.
        /// </summary>
        private KeyValueStringPair[] ParametersField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Code {
            get {
                return this.CodeField;
            }
            set {
                this.CodeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public KeyValueStringPair[] Parameters {
            get {
                return this.ParametersField;
            }
            set {
                this.ParametersField = value;
            }
        }
    }
    
    /// <summary>
    /// A plain key and value, both strings, and either may be null. Members are written Key first,
    /// then Value.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="KeyValueStringPair", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class KeyValueStringPair {
        
        private string KeyField;
        
        private string ValueField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Key {
            get {
                return this.KeyField;
            }
            set {
                this.KeyField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                this.ValueField = value;
            }
        }
    }
    
    /// <summary>
    /// Adds one string, UserAuthenticationID, after the four inherited BaseResponse members.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="SetAdminResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class SetAdminResponse : BaseResponse {
        
        private string UserAuthenticationIDField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string UserAuthenticationID {
            get {
                return this.UserAuthenticationIDField;
            }
            set {
                this.UserAuthenticationIDField = value;
            }
        }
    }
    
    /// <summary>
    /// Adds a Status flag and also serves as a base type. Its KnownType entry lets
    /// ResetPasswordResponse appear where ResultResponse is declared, alongside the matching entry
    /// on BaseResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ResultResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    [global::System.Runtime.Serialization.KnownTypeAttribute(typeof(SaasService.ResetPasswordResponse))]
    public class ResultResponse : BaseResponse {
        
        /// <summary>
        /// Defaults to false and is always written, so a response built without setting Status
        /// arrives as false.
        /// </summary>
        private bool StatusField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool Status {
            get {
                return this.StatusField;
            }
            set {
                this.StatusField = value;
            }
        }
    }
    
    /// <summary>
    /// Sits two levels deep, so it is written as the BaseResponse members, then Status, then
    /// Message. This Message is separate from the Message inside the inherited Error, and the two
    /// can hold different text.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ResetPasswordResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class ResetPasswordResponse : ResultResponse {
        
        private string MessageField;
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
    }
    
    /// <summary>
    /// Four string members, written FileId, Message, Result, Rows. Each one is stored and returned
    /// as given.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ImportUsersResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class ImportUsersResponse : BaseResponse {
        
        private string FileIdField;
        
        private string MessageField;

        private string ResultField;

        /// <summary>
        /// Rows is declared as a string rather than a count or an array, so it carries whatever
        /// text the sender supplied. Nothing here parses it.
        /// </summary>
        private string RowsField;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FileId {
            get {
                return this.FileIdField;
            }
            set {
                this.FileIdField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Result {
            get {
                return this.ResultField;
            }
            set {
                this.ResultField = value;
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Rows {
            get {
                return this.RowsField;
            }
            set {
                this.RowsField = value;
            }
        }
    }
}
