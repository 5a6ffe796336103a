// Data contracts that the generated client (Saas.cs, SaasClient.cs and the Reference*/Response files) names
// but that were left out of it: each in its plainest form, with only the members that the client and
// the LDAP Service's SaasApiWorker use.
namespace SaasService
{
    using System.Runtime.Serialization;

    // Base types of the SaasService.Dtos operations, and their fault detail
    [DataContract]
    public class SaasRequest
    {
        /// <summary>
        /// Every request contract below inherits this member; when serialized it comes before the
        /// subclass's own members, because base-class data members are written first.
        /// </summary>
        [DataMember] public string SaasToken { get; set; }
    }
    /// <summary>
    /// Response contracts derive from this, so each reply exposes Error; a reply without an Error
    /// element leaves the property null after deserialization.
    /// </summary>
    [DataContract]
    public class SaasResponse
    {
        /// <summary>
        /// Declared once here rather than on each SaasResponseOf type, so all of them read the same
        /// fault detail through one member.
        /// </summary>
        [DataMember] public ErrorDetails Error { get; set; }
    }
    /// <summary>
    /// With no Order set, the members of one class serialize sorted by name: Cause, Details,
    /// RecoveryStrategy, ShortDescription, whatever order they are declared in.
    /// </summary>
    [DataContract]
    public class ErrorDetails
    {
        [DataMember] public ErrorDetailsErrorCause Cause { get; set; }
        /// <summary>
        /// ShortDescription and Details are plain strings; an absent element leaves null, so a
        /// reply may carry a Cause with no text.
        /// </summary>
        [DataMember] public string ShortDescription { get; set; }
        [DataMember] public string Details { get; set; }
        [DataMember] public ErrorDetailsErrorRecoveryStrategy RecoveryStrategy { get; set; }
    }

    // SaasResponseOfX: a SaasResponse that carries its X as Data
    [DataContract]
    public class SaasResponseOfAccountLicenseResponsec_P_PKiGox : SaasResponse
    {
        /// <summary>
        /// Written after the inherited Error; when the Data element is absent, the property stays
        /// null.
        /// </summary>
        [DataMember] public AccountLicenseResponse Data { get; set; }
    }
    /// <summary>
    /// AccountEmailAlert has no data members, so each array item serializes as an empty element and
    /// only the count survives a round trip: three alerts read back as three empty objects.
    /// </summary>
    [DataContract]
    public class SaasResponseOfArrayOfAccountEmailAlertc_P_PKiGox : SaasResponse
    {
        [DataMember] public AccountEmailAlert[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfCountryWUeOuCFA : SaasResponse
    {
        /// <summary>
        /// An absent Data element gives a null array, while an empty one gives a zero-length array.
        /// </summary>
        [DataMember] public Country[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfNotificationbckwsqdY : SaasResponse
    {
        [DataMember] public Notification[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfOverusedAccountResponsec_P_PKiGox : SaasResponse
    {
        [DataMember] public OverusedAccountResponse[] Data { get; set; }
    }
    /// <summary>
    /// Unlike the empty item contracts here, each SaasAccountShortInfo item keeps its AccountId
    /// across a round trip.
    /// </summary>
    [DataContract]
    public class SaasResponseOfArrayOfSaasAccountShortInfoc_P_PKiGox : SaasResponse
    {
        [DataMember] public SaasAccountShortInfo[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfSaasAccountc_P_PKiGox : SaasResponse
    {
        /// <summary>
        /// SaasAccount declares no members, so unlike the SaasAccountShortInfo array above, only
        /// the item count comes through.
        /// </summary>
        [DataMember] public SaasAccount[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfSaasAudit_SsbTFtFO : SaasResponse
    {
        [DataMember] public SaasAudit[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfSaasJalderenServeruKJRcv6d : SaasResponse
    {
        [DataMember] public SaasJalderenServer[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfSaasLicenseServercFnLKezn : SaasResponse
    {
        [DataMember] public SaasLicenseServer[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfSaasPersonWscvO_Pyi : SaasResponse
    {
        /// <summary>
        /// Uses the same SaasPerson class as the single-object response below, so a change to that
        /// class affects both.
        /// </summary>
        [DataMember] public SaasPerson[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfSaasRegistrationN_SBGgTee : SaasResponse
    {
        [DataMember] public SaasRegistration[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfSaasUserGroupWscvO_Pyi : SaasResponse
    {
        /// <summary>
        /// SaasUserGroup items hold no values, so the array conveys only how many groups were
        /// returned.
        /// </summary>
        [DataMember] public SaasUserGroup[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfSecurityDescriptorJNMq6c8J : SaasResponse
    {
        [DataMember] public SecurityDescriptor[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfSysParamDetailsbckwsqdY : SaasResponse
    {
        [DataMember] public SysParamDetails[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfUserGetProvidersReplyWscvO_Pyi : SaasResponse
    {
        [DataMember] public UserGetProvidersReply[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfbooleanuHEDJ7Dj : SaasResponse
    {
        /// <summary>
        /// Items are plain booleans, so their values survive in the order sent; a missing Data
        /// element still gives null rather than an empty array.
        /// </summary>
        [DataMember] public bool[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfArrayOfstringuHEDJ7Dj : SaasResponse
    {
        /// <summary>
        /// Null entries are allowed and are written as nil elements, so the array length is kept.
        /// </summary>
        [DataMember] public string[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfBillingAccountDetailsWscvO_Pyi : SaasResponse
    {
        /// <summary>
        /// The element name is the property name, Data, because DataMember sets no Name; renaming
        /// the property changes the wire format.
        /// </summary>
        [DataMember] public BillingAccountDetails Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfEmailNotificationcFnLKezn : SaasResponse
    {
        [DataMember] public EmailNotification Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfSaasPersonWscvO_Pyi : SaasResponse
    {
        /// <summary>
        /// SaasPerson has no members: a present Data element reads as a non-null empty object and
        /// an absent one as null, which is the only difference callers can see.
        /// </summary>
        [DataMember] public SaasPerson Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfSaasRegistrationDetailsN_SBGgTee : SaasResponse
    {
        /// <summary>
        /// Error and Data are independent members, so a reply may carry both, either one, or
        /// neither.
        /// </summary>
        [DataMember] public SaasRegistrationDetails Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfSaasUserLoginInfoWscvO_Pyi : SaasResponse
    {
        [DataMember] public SaasUserLoginInfo Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfUserCurrentStatusWscvO_Pyi : SaasResponse
    {
        [DataMember] public UserCurrentStatus Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfanyType : SaasResponse
    {
        /// <summary>
        /// Because Data is typed object, the serializer records the value's runtime type with it
        /// and handles only types it knows, such as primitives or declared known types; any other
        /// type throws when written.
        /// </summary>
        [DataMember] public object Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfbase64Binary : SaasResponse
    {
        /// <summary>
        /// Byte arrays are written as base64 text: the bytes 1, 2, 3 become "AQID".
        /// </summary>
        [DataMember] public byte[] Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfboolean : SaasResponse
    {
        /// <summary>
        /// This is a value type, so a reply without a Data element reads as false, the same as an
        /// explicit false.
        /// </summary>
        [DataMember] public bool Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfdateTime : SaasResponse
    {
        /// <summary>
        /// Spelled out as System.DateTime because this namespace imports only
        /// System.Runtime.Serialization; an absent element leaves DateTime.MinValue.
        /// </summary>
        [DataMember] public System.DateTime Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfint : SaasResponse
    {
        /// <summary>
        /// An absent Data element reads as 0, which cannot be told apart from a zero that was sent.
        /// </summary>
        [DataMember] public int Data { get; set; }
    }
    [DataContract]
    public class SaasResponseOfstring : SaasResponse
    {
        /// <summary>
        /// A present but empty Data element reads as an empty string, and an absent one as null.
        /// </summary>
        [DataMember] public string Data { get; set; }
    }

    // The types the SaasResponseOfX carry
    [DataContract]
    public class AccountEmailAlert { }
    /// <summary>
    /// Has no data members, so only the element itself is written; its contract name defaults to
    /// the class name, AccountLicenseResponse, in the namespace derived from SaasService.
    /// </summary>
    [DataContract]
    public class AccountLicenseResponse { }
    /// <summary>
    /// The DataContract attribute makes serialization opt-in: only members marked DataMember are
    /// written, so any public property added here stays out of the wire format until it is marked.
    /// </summary>
    [DataContract]
    public class BillingAccountDetails { }
    [DataContract]
    public class Country { }
    [DataContract]
    public class EmailNotification { }
    [DataContract]
    public class Notification { }
    [DataContract]
    public class OverusedAccountResponse { }
    [DataContract]
    public class SaasAccount { }
    [DataContract]
    public class SaasAccountShortInfo
    {
        /// <summary>
        /// Not marked IsRequired, so a reply that lacks AccountId deserializes with it null instead
        /// of failing.
        /// </summary>
        [DataMember] public string AccountId { get; set; }
    }
    [DataContract]
    public class SaasAudit { }
    [DataContract]
    public class SaasJalderenServer { }
    [DataContract]
    public class SaasLicenseServer { }
    [DataContract]
    public class SaasRegistrationDetails { }
    [DataContract]
    public class SaasUserGroup { }
    [DataContract]
    public class SaasUserLoginInfo { }
    [DataContract]
    public class SecurityDescriptor { }
    [DataContract]
    public class UserGetProvidersReply { }

    // Requests and responses of the SaasService.Dtos operations
    [DataContract]
    public class AccountCreateRequest : SaasRequest { }
    /// <summary>
    /// Adds no members, so it serializes only the inherited SaasToken; its base also carries
    /// DataContract, which the serializer requires of a data contract's base class.
    /// </summary>
    [DataContract]
    public class AccountGetLicenseRequest : SaasRequest { }
    [DataContract]
    public class AccountGetNamesRequest : SaasRequest { }
    [DataContract]
    public class AccountIdIsAvailableRequest : SaasRequest { }
    [DataContract]
    public class AccountMapJalderenServersAccountsRequest : SaasRequest { }
    [DataContract]
    public class AccountPortsUpdateRequest : SaasRequest { }
    [DataContract]
    public class AccountUpdateEvalRequest : SaasRequest { }
    [DataContract]
    public class AssociateProviderLoginByTokenRequest : SaasRequest { }
    [DataContract]
    public class AssociateProviderLoginRequest : SaasRequest { }
    [DataContract]
    public class BackupBravatiaServerDbsRequest : SaasRequest { }
    [DataContract]
    public class BackupSaasDbRequest : SaasRequest { }
    [DataContract]
    public class BravaTiaBrokerRequest : SaasRequest { }
    [DataContract]
    public class BravaTiaGetObjectRequest : SaasRequest { }
    [DataContract]
    public class BravaTiaRequest2Request : SaasRequest { }
    [DataContract]
    public class BravaTiaRequestRequest : SaasRequest { }
    [DataContract]
    public class BravaTiaUploadRequest : SaasRequest { }
    [DataContract]
    public class BravatiaCreateRequest : SaasRequest { }
    [DataContract]
    public class BravatiaIdRequest : SaasRequest { }
    [DataContract]
    public class ChangeAccountStatusRequest : SaasRequest { }
    [DataContract]
    public class ChangeCommercialAccountStatusRequest : SaasRequest { }
    [DataContract]
    public class ConfigDbBackupRequest : SaasRequest { }
    [DataContract]
    public class ConfigDbCreateRequest : SaasRequest { }
    [DataContract]
    public class ConfigDbExistsRequest : SaasRequest { }
    [DataContract]
    public class ConfigDbRemoveRequest : SaasRequest { }
    [DataContract]
    public class ConfigDbStatusRequest : SaasRequest { }
    [DataContract]
    public class ConfigDbUpgradeAllRequest : SaasRequest { }
    [DataContract]
    public class ConfigDbUpgradeRequest : SaasRequest { }
    [DataContract]
    public class ConfigGetLmPathsRequest : SaasRequest { }
    [DataContract]
    public class ConfigGetLmServersRequest : SaasRequest { }
    [DataContract]
    public class ConfigLmServerCreateRequest : SaasRequest { }
    [DataContract]
    public class ConfigLmServerDeleteRequest : SaasRequest { }
    [DataContract]
    public class ConfigLmServerUpdateRequest : SaasRequest { }
    [DataContract]
    public class ConfigLmToolsCreateRequest : SaasRequest { }
    [DataContract]
    public class ConfigLmToolsDeleteRequest : SaasRequest { }
    [DataContract]
    public class ConfigLmToolsUpdateRequest : SaasRequest { }
    [DataContract]
    public class ConfigNotificationGetRequest : SaasRequest { }
    [DataContract]
    public class ConfigNotificationSetRequest : SaasRequest { }
    [DataContract]
    public class ConfigSendRequestRequest : SaasRequest { }
    [DataContract]
    public class ConfigSendTestEmailRequest : SaasRequest { }
    [DataContract]
    public class DeleteAccountRequest : SaasRequest { }
    [DataContract]
    public class DocumentRequest : SaasRequest { }
    [DataContract]
    public class EmailIsAvailableRequest : SaasRequest { }
    [DataContract]
    public class ExpiringCustomersRequest : SaasRequest { }
    [DataContract]
    public class GetAccountAdminRequest : SaasRequest { }
    [DataContract]
    public class GetAccountRequest : SaasRequest { }
    [DataContract]
    public class GetAccountShortInfo : SaasRequest
    {
        /// <summary>
        /// Written after the inherited SaasToken; if left unset it is sent as false, the bool
        /// default.
        /// </summary>
        [DataMember] public bool OnlyLdapActive { get; set; }
    }
    [DataContract]
    public class GetAuditDetailsRequest : SaasRequest { }
    [DataContract]
    public class GetDatabaseVersionRequest : SaasRequest { }
    [DataContract]
    public class GetDatbaseScriptRequest : SaasRequest { }
    [DataContract]
    public class IsNewLoginRequest : SaasRequest { }
    [DataContract]
    public class IsPermittedRequest : SaasRequest { }
    [DataContract]
    public class JalderenServerCheckStatusRequest : SaasRequest { }
    [DataContract]
    public class JalderenServerSyncCustomersRequest : SaasRequest { }
    [DataContract]
    public class LicenceFeaturesRequest : SaasRequest { }
    [DataContract]
    public class LoadPersonRequest : SaasRequest { }
    /// <summary>
    /// Derives from SaasResponse, so besides its own SaasToken it carries Error, which is written
    /// first: the order is Error, then SaasToken.
    /// </summary>
    [DataContract]
    public class LoginResponse : SaasResponse
    {
        /// <summary>
        /// This is a separate member from SaasRequest.SaasToken; nothing in these types copies one
        /// into the other.
        /// </summary>
        [DataMember] public string SaasToken { get; set; }
    }
    [DataContract]
    public class NotificationRequest : SaasRequest { }
    [DataContract]
    public class NotificationTypeRequest : SaasRequest { }
    [DataContract]
    public class OauthLoginRequest : SaasRequest { }
    [DataContract]
    public class PersonalizationGetRequest : SaasRequest { }
    [DataContract]
    public class PersonalizationResetAllRequest : SaasRequest { }
    [DataContract]
    public class PersonalizationResetRequest : SaasRequest { }
    [DataContract]
    public class PersonalizationSetRequest : SaasRequest { }
    [DataContract]
    public class PurgeAuditTableRequest : SaasRequest { }
    [DataContract]
    public class QuoteRequest : SaasRequest { }
    [DataContract]
    public class RegistrationDeleteRequest : SaasRequest { }
    [DataContract]
    public class RegistrationGenerateIdRequest : SaasRequest { }
    [DataContract]
    public class RegistrationListRequest : SaasRequest { }
    [DataContract]
    public class RegistrationSetIgnoreRequest : SaasRequest { }
    [DataContract]
    public class RegistrationValidationRequest : SaasRequest { }
    /// <summary>
    /// A separate contract from ResetPasswordRequest, which derives from BaseRequest; because the
    /// contract name defaults to the class name, this one is written as ResetPasswordRequest1.
    /// </summary>
    [DataContract]
    public class ResetPasswordRequest1 : SaasRequest { }
    [DataContract]
    public class SaasJalderenServerUpdateRequest : SaasRequest { }
    /// <summary>
    /// Carries credentials beside the inherited SaasToken; the members of one class are sorted by
    /// name, so the written order is SaasToken, Password, Username.
    /// </summary>
    [DataContract]
    public class SaasLoginRequest : SaasRequest
    {
        [DataMember] public string Username { get; set; }
        /// <summary>
        /// The serializer reads and writes this auto-property, so a DataMember property has to keep
        /// both its get and its set accessor.
        /// </summary>
        [DataMember] public string Password { get; set; }
    }
    [DataContract]
    public class SaasPersonIdRequest : SaasRequest { }
    [DataContract]
    public class SaasSecurityChangeMyPasswordRequest : SaasRequest { }
    [DataContract]
    public class SecurityGetDescriptorsForGroupRequest : SaasRequest { }
    [DataContract]
    public class SecurityGetPermissionsForGroupRequest : SaasRequest { }
    [DataContract]
    public class SecurityReplaceDescriptorsForGroupRequest : SaasRequest { }
    [DataContract]
    public class SecurityReplacePermissionsForGroupRequest : SaasRequest { }
    [DataContract]
    public class SendEmailMsgRequest : SaasRequest { }
    [DataContract]
    public class SendEmailMsgViaPhpRequest : SaasRequest { }
    [DataContract]
    public class SysParamNameRequest : SaasRequest { }
    [DataContract]
    public class SysParamRequest : SaasRequest { }
    [DataContract]
    public class UnsubscribeExpiredMailsRequest : SaasRequest { }
    [DataContract]
    public class UpdateAccountRequest : SaasRequest { }
    [DataContract]
    public class UserGroupCreateRequest : SaasRequest { }
    [DataContract]
    public class UserGroupDeleteRequest : SaasRequest { }
    [DataContract]
    public class UserGroupGetRequest : SaasRequest { }
    [DataContract]
    public class UserGroupUpdateRequest : SaasRequest { }
    [DataContract]
    public class UserNameIsAvailableRequest : SaasRequest { }
    [DataContract]
    public class UserRequest : SaasRequest { }
    [DataContract]
    public class UserUpdateLoginDetailsRequest : SaasRequest { }

    // Requests and responses of the server's data contracts (BaseRequest / BaseResponse)
    [DataContract]
    public class AddLicenseInfoRequest : BaseRequest { }
    /// <summary>
    /// These contracts declare no members of their own, so each one serializes exactly the data
    /// members it inherits from BaseRequest or BaseResponse.
    /// </summary>
    [DataContract]
    public class AddLicenseInfoResponse : BaseResponse { }
    [DataContract]
    public class AddLicenseUsageRequest : BaseRequest { }
    [DataContract]
    public class AddLicenseUsageResponse : BaseResponse { }
    [DataContract]
    public class AddUnmanagedVendorResponse : BaseResponse { }
    [DataContract]
    public class AddUserEmailRequest : BaseRequest { }
    [DataContract]
    public class AgentProcedureTmplResponse : BaseResponse { }
    [DataContract]
    public class AlertDescriptionRequest : BaseRequest { }
    [DataContract]
    public class AlertDescriptionResponse : BaseResponse { }
    [DataContract]
    public class AlertRuleComponentsRequest : BaseRequest { }
    [DataContract]
    public class AlertRuleRequest : BaseRequest { }
    [DataContract]
    public class ApproveLicenseServerRequest : BaseRequest { }
    [DataContract]
    public class BravaTiaLicenseFileResponse : BaseResponse { }
    [DataContract]
    public class BravaTiaLicenseOverviewResponse : BaseResponse { }
    [DataContract]
    public class CTASettingsResponse : BaseResponse { }
    [DataContract]
    public class ChangePasswordRequest : BaseRequest { }
    [DataContract]
    public class CheckVerificationCodeRequest : BaseRequest { }
    [DataContract]
    public class DenialsChartResponse : BaseResponse { }
    [DataContract]
    public class DenialsResponse : BaseResponse { }
    [DataContract]
    public class DenialsSettingsResponse : BaseResponse { }
    [DataContract]
    public class DownloadLmFileRequest : BaseRequest { }
    [DataContract]
    public class DownloadLmFileResponse : BaseResponse { }
    [DataContract]
    public class EmailSettingsRequest : BaseRequest { }
    [DataContract]
    public class ExcludedDenialsResponse : BaseResponse { }
    [DataContract]
    public class FeatureUsageStatusRequest : BaseRequest { }
    [DataContract]
    public class FileFetchStatusRequest : BaseRequest { }
    [DataContract]
    public class FileFetchStatusResponse : BaseResponse { }
    [DataContract]
    public class FullLoggingSettingsResponse : BaseResponse { }
    [DataContract]
    public class GetFileFetchConfigResponse : BaseResponse { }
    [DataContract]
    public class GetLicenseServersRequest : BaseRequest { }
    [DataContract]
    public class GetLmFilesRequest : BaseRequest { }
    [DataContract]
    public class GetNNUAllocationRequest : BaseRequest { }
    [DataContract]
    public class GetNNUAllocationResponse : BaseResponse { }
    [DataContract]
    public class GetNNUAssetInfoListRequest : BaseRequest { }
    [DataContract]
    public class GetNNUAssetInfoListResponse : BaseResponse { }
    [DataContract]
    public class GetNNULicenseServersRequest : BaseRequest { }
    [DataContract]
    public class GetNNULicenseServersResponse : BaseResponse { }
    [DataContract]
    public class GetNNUUsageRequest : BaseRequest { }
    [DataContract]
    public class GetNNUUsageResponse : BaseResponse { }
    [DataContract]
    public class GetNNUVendorsResponse : BaseResponse { }
    [DataContract]
    public class GetProjectsUsageResponse : BaseResponse { }
    /// <summary>
    /// Like the other request and response pairs here, the two types share nothing beyond their
    /// separate bases, so no type links this request to its response.
    /// </summary>
    [DataContract]
    public class GetUnmanagedVendorRequest : BaseRequest { }
    [DataContract]
    public class GetUnmanagedVendorResponse : BaseResponse { }
    [DataContract]
    public class GroupDetailsResponse : BaseResponse { }
    [DataContract]
    public class GroupTotalUsersRequest : BaseRequest { }
    [DataContract]
    public class GroupsListRequest : BaseRequest { }
    [DataContract]
    public class GroupsListResponse : BaseResponse { }
    [DataContract]
    public class IgnoreLicenseServerRequest : BaseRequest { }
    [DataContract]
    public class LDAPResetSyncRequest : BaseRequest { }
    [DataContract]
    public class LDAPResetSyncResponse : BaseResponse { }
    [DataContract]
    public class LMFilesResponse : BaseResponse { }
    [DataContract]
    public class LicenseTypesResponse : BaseResponse { }
    [DataContract]
    public class LicenseUsageReportRequest : BaseRequest { }
    [DataContract]
    public class LicenseUsageReportResponse : BaseResponse { }
    /// <summary>
    /// A second-level base: the End, KeepAlive and Start requests below derive from it rather than
    /// from BaseRequest directly, so a member added here reaches all three.
    /// </summary>
    [DataContract]
    public class LogsUploadingBaseRequest : BaseRequest { }
    [DataContract]
    public class LogsUploadingBaseResponse : BaseResponse { }
    /// <summary>
    /// Serializes BaseRequest's members first, then any of LogsUploadingBaseRequest's, and adds
    /// none of its own.
    /// </summary>
    [DataContract]
    public class LogsUploadingEndRequest : LogsUploadingBaseRequest { }
    [DataContract]
    public class LogsUploadingKeepAliveRequest : LogsUploadingBaseRequest { }
    [DataContract]
    public class LogsUploadingStartRequest : LogsUploadingBaseRequest { }
    /// <summary>
    /// Derives through LogsUploadingBaseResponse and has no members of its own, so its serialized
    /// content matches that type's and only the contract name differs.
    /// </summary>
    [DataContract]
    public class LogsUploadingStartResponse : LogsUploadingBaseResponse { }
    [DataContract]
    public class MonitoredProcessesResponse : BaseResponse { }
    [DataContract]
    public class OptFileContentRequest : BaseRequest { }
    [DataContract]
    public class OptFileFeatureValidKeywordsRequest : BaseRequest { }
    [DataContract]
    public class OptFileFeatureValidKeywordsResponse : BaseResponse { }
    [DataContract]
    public class PortsSettingsResponse : BaseResponse { }
    [DataContract]
    public class ProjectsListResponse : BaseResponse { }
    /// <summary>
    /// Separate from ResetPasswordRequest1 above, which derives from SaasRequest; neither type
    /// converts to the other, so each operation must be given its own type.
    /// </summary>
    [DataContract]
    public class ResetPasswordRequest : BaseRequest { }
    [DataContract]
    public class RouterGroupsRequest : BaseRequest { }
    [DataContract]
    public class RouterMonitoringRequest : BaseRequest { }
    [DataContract]
    public class SMSSettingsRequest : BaseRequest { }
    [DataContract]
    public class SystemMessagesResponse : BaseResponse { }
    [DataContract]
    public class TestSmsSettingsRequest : BaseRequest { }
    [DataContract]
    public class TrustedAuthenticationConfigurationResponse : BaseResponse { }
    [DataContract]
    public class UniqueUsersWorkStationsPerVendorResponse : BaseResponse { }
    [DataContract]
    public class UnmanagedProcessVendorRequest : BaseRequest { }
    [DataContract]
    public class UpdateAlertRuleComponentsDataRequest : BaseRequest { }
    [DataContract]
    public class UpdateDefaultTimeZoneSettingRequest : BaseRequest { }
    [DataContract]
    public class UpdateEmailNotificationsSettingsRequest : BaseRequest { }
    [DataContract]
    public class UpdateEmailSMSSettingsDataRequest : BaseRequest { }
    [DataContract]
    public class UpdateFileFetchConfigRequest : BaseRequest { }
    [DataContract]
    public class UpdateFileFetchConfigResponse : BaseResponse { }
    [DataContract]
    public class UpdateRouterGroupsAndComponentsRequest : BaseRequest { }
    [DataContract]
    public class UploadLicenseFileRequest : BaseRequest { }
    [DataContract]
    public class UploadLicenseFileResponse : BaseResponse { }
    [DataContract]
    public class UserAuthenticationRequest : BaseRequest { }
    [DataContract]
    public class UserDetailsResponse : BaseResponse { }
    [DataContract]
    public class UsersResponse : BaseResponse { }

    // Other data contracts that the operations and generated types name
    [DataContract]
    public class AlertRule { }
    /// <summary>
    /// When this type is read, incoming child elements are skipped, since the class declares no
    /// data members to receive them.
    /// </summary>
    [DataContract]
    public class AlertRuleCondition { }
    [DataContract]
    public class AlertRuleConditionDefinition { }
    [DataContract]
    public class AlertRuleDestination { }
    [DataContract]
    public class LicenseActivityByGroupResponse { }
    [DataContract]
    public class LoadAuditRecords { }
    [DataContract]
    public class PagingData { }
    [DataContract]
    public class RouterConfig { }
    [DataContract]
    public class RouterDetails { }
    [DataContract]
    public class RouterGroup { }
    [DataContract]
    public class SaasLogin2Value { }
    /// <summary>
    /// The item type of the SaasPerson responses above; adding DataMember properties here would
    /// carry those values in both the single and the array replies.
    /// </summary>
    [DataContract]
    public class SaasPerson { }
    [DataContract]
    public class SaasRegistration { }
    [DataContract]
    public class SaasULMMessage { }
    [DataContract]
    public class SaveNotificationDto { }
    [DataContract]
    public class SelectedStatisticsResponse { }
    [DataContract]
    public class SessionRefresh { }
    /// <summary>
    /// A class, unlike System.DateTime, so a member typed SlimDateTime can be null.
    /// </summary>
    [DataContract]
    public class SlimDateTime { }
    [DataContract]
    public class SysParamDetails { }
    [DataContract]
    public class SysParamSaveDto { }
    /// <summary>
    /// Inside namespace SaasService an unqualified TimeZone binds to this class rather than to
    /// System.TimeZone, because a type in the enclosing namespace is found before any
    /// using-imported one.
    /// </summary>
    [DataContract]
    public class TimeZone { }
    [DataContract]
    public class TokenFlexAggregatedUsage { }
    [DataContract]
    public class TokenFlexDistinctFamily { }
    [DataContract]
    public class TokenFlexDoubleConsumption { }
    [DataContract]
    public class TokenFlexLicenseServer { }

    // Enums that the generated types name
    [DataContract]
    public enum AgentScriptRunAt { }
    /// <summary>
    /// Declares no members, so the only value it holds by default is 0, which has no name: ToString
    /// returns "0".
    /// </summary>
    [DataContract]
    public enum AgentStepKind { }
    [DataContract]
    public enum AgentStepPrereq { }
    /// <summary>
    /// Casting any integer to it compiles, since C# enums accept undeclared values; default
    /// initialisation gives 0.
    /// </summary>
    [DataContract]
    public enum AlertConditionOperator { }
    [DataContract]
    public enum AlertRuleConditionMatch { }
    /// <summary>
    /// When an enum carries DataContract, only fields marked EnumMember are serialized by name, and
    /// this enum declares none.
    /// </summary>
    [DataContract]
    public enum BrokerCommands { }
}
