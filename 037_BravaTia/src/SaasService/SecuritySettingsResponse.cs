namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SecuritySettingsResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class SecuritySettingsResponse : BaseResponse {
        
        private bool AllowTrustedAuthenticationField;
        
        private bool BlockOnLoginFailureField;
        
        private bool CheckPasswordAgeField;
        
        private int LoginFailureAllowedField;
        
        private int LoginTimeoutField;
        
        private int MaxPasswordAgeField;
        
        private bool NotifyAdminByEmailField;
        
        private int PasswordHistoryLengthField;
        
        private bool SavePasswordHistoryField;
        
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
        public bool BlockOnLoginFailure {
            get {
                return this.BlockOnLoginFailureField;
            }
            set {
                this.BlockOnLoginFailureField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CheckPasswordAge {
            get {
                return this.CheckPasswordAgeField;
            }
            set {
                this.CheckPasswordAgeField = value;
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
        public bool SavePasswordHistory {
            get {
                return this.SavePasswordHistoryField;
            }
            set {
                this.SavePasswordHistoryField = value;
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
}
