/*
 * Holds a WCF response with an array of license statistics and a long total count; nothing ties
 * the count to the array's length.
 */
namespace SaasService {
    
    
    /// <summary>
    /// The serializer maps incoming data onto this type only if these contract names match the
    /// service's.
    /// </summary>
    [System.CodeDom.Compiler. GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicensesResponse", Namespace="http://schemas.datacontract.org/2004/07/BravaTia.Server.Services.DataContracts" +
        "")]
    public class LicensesResponse : BaseResponse {
        
        private LicenseStatistics[] LicensesField;
        
        private long TotalNumberOfLicensesField;
        
        /// <summary>
        /// The wire element name is the property name, so renaming the property breaks
        /// deserialization.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LicenseStatistics[] Licenses {
            get {
                return this.LicensesField;
            }
            set {
                this.LicensesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalNumberOfLicenses {
            get {
                return this.TotalNumberOfLicensesField;
            }
            set {
                this.TotalNumberOfLicensesField = value;
            }
        }
    }
}
