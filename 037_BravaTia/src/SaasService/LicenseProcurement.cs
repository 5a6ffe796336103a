namespace SaasService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseProcurement", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts")]
    public class LicenseProcurement {
        
        private string AssetInfoField;
        
        private string ComponentsInfoField;
        
        private SlimDateTime ExpirationDateField;
        
        private string FeatureNameField;
        
        private string HostIDsField;
        
        private int IDField;
        
        private bool IsCloseToExpirationField;
        
        private bool IsFutureField;
        
        private bool IsPackageField;
        
        private SlimDateTime IssuedDateField;
        
        private LicenseTypes LicenseTypeField;
        
        private string NoticeField;
        
        private string ProductNameField;
        
        private int QuantityField;
        
        private string SNField;
        
        private string ServerField;
        
        private SlimDateTime StartDateField;
        
        private string VendorField;
        
        private string VendorInfoField;
        
        private string VendorStringField;
        
        private string VersionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AssetInfo {
            get {
                return this.AssetInfoField;
            }
            set {
                this.AssetInfoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ComponentsInfo {
            get {
                return this.ComponentsInfoField;
            }
            set {
                this.ComponentsInfoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime ExpirationDate {
            get {
                return this.ExpirationDateField;
            }
            set {
                this.ExpirationDateField = value;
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
        public string HostIDs {
            get {
                return this.HostIDsField;
            }
            set {
                this.HostIDsField = value;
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
        public bool IsCloseToExpiration {
            get {
                return this.IsCloseToExpirationField;
            }
            set {
                this.IsCloseToExpirationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsFuture {
            get {
                return this.IsFutureField;
            }
            set {
                this.IsFutureField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsPackage {
            get {
                return this.IsPackageField;
            }
            set {
                this.IsPackageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SlimDateTime IssuedDate {
            get {
                return this.IssuedDateField;
            }
            set {
                this.IssuedDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseTypes LicenseType {
            get {
                return this.LicenseTypeField;
            }
            set {
                this.LicenseTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Notice {
            get {
                return this.NoticeField;
            }
            set {
                this.NoticeField = value;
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
        public int Quantity {
            get {
                return this.QuantityField;
            }
            set {
                this.QuantityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SN {
            get {
                return this.SNField;
            }
            set {
                this.SNField = value;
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
        public SlimDateTime StartDate {
            get {
                return this.StartDateField;
            }
            set {
                this.StartDateField = value;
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
        public string VendorInfo {
            get {
                return this.VendorInfoField;
            }
            set {
                this.VendorInfoField = value;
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
}
