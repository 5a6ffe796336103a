namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LoginFormSettingsResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class LoginFormSettingsResponse : BaseResponse {
        
        private string DefaultTimeZoneField;
        
        private bool EnableGuestAccountField;
        
        private string SessionIDField;
        
        private bool ShowWinAuthField;
        
        private bool UseDefaultTimeZoneField;
        
        private bool UserAuthenticationRequiredField;
        
        private int UserIDField;
        
        private string UserNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DefaultTimeZone {
            get {
                return this.DefaultTimeZoneField;
            }
            set {
                this.DefaultTimeZoneField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableGuestAccount {
            get {
                return this.EnableGuestAccountField;
            }
            set {
                this.EnableGuestAccountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SessionID {
            get {
                return this.SessionIDField;
            }
            set {
                this.SessionIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowWinAuth {
            get {
                return this.ShowWinAuthField;
            }
            set {
                this.ShowWinAuthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseDefaultTimeZone {
            get {
                return this.UseDefaultTimeZoneField;
            }
            set {
                this.UseDefaultTimeZoneField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UserAuthenticationRequired {
            get {
                return this.UserAuthenticationRequiredField;
            }
            set {
                this.UserAuthenticationRequiredField = value;
            }
        }
        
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
        public string UserName {
            get {
                return this.UserNameField;
            }
            set {
                this.UserNameField = value;
            }
        }
    }
}
