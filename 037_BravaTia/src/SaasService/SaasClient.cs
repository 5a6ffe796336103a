namespace SaasService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    public class SaasClient : System.ServiceModel.ClientBase<SaasService.Saas>, SaasService.Saas {
        public SaasClient(SaasClient.EndpointConfiguration endpointConfiguration) : 
                base(GetBindingForEndpoint(endpointConfiguration), GetEndpointAddress(endpointConfiguration)) {
            base.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public SaasClient(SaasClient.EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            base.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public SaasClient(SaasClient.EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            base.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public SaasClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public enum EndpointConfiguration {
            
            BasicHttpBinding_Saas,
            
            gzip,
            
            gzip2,
            
            mtop,
            
            BasicHttpBinding_Saas1,
            
            gzip1,
            
            gzip21,
            
            mtop1,
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> GetUserUniqueIdAsync(SaasService.SaasRequest request) {
            return base.Channel.GetUserUniqueIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> GetUserNameAsync(SaasService.SaasRequest request) {
            return base.Channel.GetUserNameAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> GetUserAccountNameAsync(SaasService.SaasRequest request) {
            return base.Channel.GetUserAccountNameAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> GetIsNewLoginAsync(SaasService.IsNewLoginRequest request) {
            return base.Channel.GetIsNewLoginAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> SecurityChangeMyPasswordAsync(SaasService.SaasSecurityChangeMyPasswordRequest request) {
            return base.Channel.SecurityChangeMyPasswordAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ResetPasswordAsync(SaasService.ResetPasswordRequest1 request) {
            return base.Channel.ResetPasswordAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> SaasLogOutAsync(SaasService.SaasRequest request) {
            return base.Channel.SaasLogOutAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> SaasEaImpersonateAsAsync(SaasService.SaasRequest request) {
            return base.Channel.SaasEaImpersonateAsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfbooleanuHEDJ7Dj> IsPermittedAsync(SaasService.IsPermittedRequest request) {
            return base.Channel.IsPermittedAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSecurityDescriptorJNMq6c8J> SecurityGetDescriptorsForGroupAsync(SaasService.SecurityGetDescriptorsForGroupRequest request) {
            return base.Channel.SecurityGetDescriptorsForGroupAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> SecurityReplaceDescriptorsForGroupAsync(SaasService.SecurityReplaceDescriptorsForGroupRequest request) {
            return base.Channel.SecurityReplaceDescriptorsForGroupAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> SecurityGetPermissionsAsync(SaasService.SaasRequest request) {
            return base.Channel.SecurityGetPermissionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> SecurityGetPermissionsForGroupAsync(SaasService.SecurityGetPermissionsForGroupRequest request) {
            return base.Channel.SecurityGetPermissionsForGroupAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> SecurityReplacePermissionsForGroupAsync(SaasService.SecurityReplacePermissionsForGroupRequest request) {
            return base.Channel.SecurityReplacePermissionsForGroupAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> PersonalizationGetAsync(SaasService.PersonalizationGetRequest request) {
            return base.Channel.PersonalizationGetAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> PersonalizationSetAsync(SaasService.PersonalizationSetRequest request) {
            return base.Channel.PersonalizationSetAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> PersonalizationResetAsync(SaasService.PersonalizationResetRequest request) {
            return base.Channel.PersonalizationResetAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> PersonalizationResetAllAsync(SaasService.PersonalizationResetAllRequest request) {
            return base.Channel.PersonalizationResetAllAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfint> UserGroupCreateAsync(SaasService.UserGroupCreateRequest request) {
            return base.Channel.UserGroupCreateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> UserGroupDeleteAsync(SaasService.UserGroupDeleteRequest request) {
            return base.Channel.UserGroupDeleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> UserGroupUpdateAsync(SaasService.UserGroupUpdateRequest request) {
            return base.Channel.UserGroupUpdateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasUserGroupWscvO_Pyi> UserGroupGetInfoAsync(SaasService.UserGroupGetRequest request) {
            return base.Channel.UserGroupGetInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasUserGroupWscvO_Pyi> UserGroupOfUserAsync(SaasService.UserRequest request) {
            return base.Channel.UserGroupOfUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfint> AccountCreateAsync(SaasService.AccountCreateRequest createRequest) {
            return base.Channel.AccountCreateAsync(createRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> AccountPortsUpdateAsync(SaasService.AccountPortsUpdateRequest accountPortsUpdateRequest) {
            return base.Channel.AccountPortsUpdateAsync(accountPortsUpdateRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> AccountChangeStatusAsync(SaasService.ChangeAccountStatusRequest request) {
            return base.Channel.AccountChangeStatusAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ChangeCommercialStatusAsync(SaasService.ChangeCommercialAccountStatusRequest request) {
            return base.Channel.ChangeCommercialStatusAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> AccountDeleteAsync(SaasService.DeleteAccountRequest request) {
            return base.Channel.AccountDeleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> AccountUpdateAsync(SaasService.UpdateAccountRequest request) {
            return base.Channel.AccountUpdateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> AccountMapJalderenServersAccountsAsync(SaasService.AccountMapJalderenServersAccountsRequest request) {
            return base.Channel.AccountMapJalderenServersAccountsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasAccountc_P_PKiGox> AccountGetInfoAsync(SaasService.GetAccountRequest request) {
            return base.Channel.AccountGetInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasAccountShortInfoc_P_PKiGox> AccountGetShortInfoAsync(SaasService.GetAccountShortInfo request) {
            return base.Channel.AccountGetShortInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfAccountEmailAlertc_P_PKiGox> AccountGetEvalAsync(SaasService.ExpiringCustomersRequest request) {
            return base.Channel.AccountGetEvalAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfAccountEmailAlertc_P_PKiGox> AccountGetExpiringCustomersAsync(SaasService.ExpiringCustomersRequest request) {
            return base.Channel.AccountGetExpiringCustomersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> AccountUpdateEvalAsync(SaasService.AccountUpdateEvalRequest request) {
            return base.Channel.AccountUpdateEvalAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfSaasPersonWscvO_Pyi> AccountGetAdminUserAsync(SaasService.GetAccountAdminRequest request) {
            return base.Channel.AccountGetAdminUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfBillingAccountDetailsWscvO_Pyi> GetBillingAccountDetailsAsync(SaasService.AccountIdIsAvailableRequest request) {
            return base.Channel.GetBillingAccountDetailsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfAccountLicenseResponsec_P_PKiGox> GetLicenseFeaturesAsync(SaasService.SaasRequest request) {
            return base.Channel.GetLicenseFeaturesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfOverusedAccountResponsec_P_PKiGox> GetOverusedAccountsAsync(SaasService.SaasRequest request) {
            return base.Channel.GetOverusedAccountsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> UpdateLicenseFeaturesAsync(SaasService.LicenceFeaturesRequest request) {
            return base.Channel.UpdateLicenseFeaturesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> AddQuoteToCRMAsync(SaasService.QuoteRequest request) {
            return base.Channel.AddQuoteToCRMAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> AddDocumentToCRMAsync(SaasService.DocumentRequest request) {
            return base.Channel.AddDocumentToCRMAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> AccounIdIsAvailableAsync(SaasService.AccountIdIsAvailableRequest request) {
            return base.Channel.AccounIdIsAvailableAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> AccountGetNamesAsync(SaasService.AccountGetNamesRequest request) {
            return base.Channel.AccountGetNamesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> AccountGetLicensesAsync(SaasService.AccountGetLicenseRequest request) {
            return base.Channel.AccountGetLicensesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> AccountGetLicenseAsync(SaasService.AccountGetLicenseRequest request) {
            return base.Channel.AccountGetLicenseAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> DbScriptGetAsync(SaasService.GetDatbaseScriptRequest request) {
            return base.Channel.DbScriptGetAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfbase64Binary> SaasBravaTiaRequestAsync(SaasService.BravaTiaRequestRequest request) {
            return base.Channel.SaasBravaTiaRequestAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> SaasOpenLMRUploadAsync(SaasService.BravaTiaUploadRequest request) {
            return base.Channel.SaasOpenLMRUploadAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> SaasBravaTiaRequest2Async(SaasService.BravaTiaRequest2Request request) {
            return base.Channel.SaasBravaTiaRequest2Async(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> SaasBravaTiaBrokerRequestAsync(SaasService.BravaTiaBrokerRequest request) {
            return base.Channel.SaasBravaTiaBrokerRequestAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> SaasBravaTiaGetObjectAsync(SaasService.BravaTiaGetObjectRequest saasRequest) {
            return base.Channel.SaasBravaTiaGetObjectAsync(saasRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfint> PurgeAuditTableAsync(SaasService.PurgeAuditTableRequest request) {
            return base.Channel.PurgeAuditTableAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> SendEmailMsgViaPhpAsync(SaasService.SendEmailMsgViaPhpRequest request) {
            return base.Channel.SendEmailMsgViaPhpAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> SendEmailMsgAsync(SaasService.SendEmailMsgRequest request) {
            return base.Channel.SendEmailMsgAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LoginResponse> SaasLogInAsync(SaasService.SaasLoginRequest request) {
            return base.Channel.SaasLogInAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasLogin2Value> SaasLogIn2Async(SaasService.SaasLoginRequest request) {
            return base.Channel.SaasLogIn2Async(request);
        }
        
        public System.Threading.Tasks.Task<string[]> GetAssociatedAccountsAsync(SaasService.SaasRequest request) {
            return base.Channel.GetAssociatedAccountsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> SetFullLoggingAsync(SaasService.SetFullLoggingRequest request) {
            return base.Channel.SetFullLoggingAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> SetLDAPLoggingLevelAsync(SaasService.SetFullLoggingRequest request) {
            return base.Channel.SetLDAPLoggingLevelAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> SetLMServerFullLoggingAsync(SaasService.SetLMServerFullLoggingRequest request) {
            return base.Channel.SetLMServerFullLoggingAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResultResponse> SetLoggerConfigFileAsync(SaasService.SetLoggerConfigFileRequest request) {
            return base.Channel.SetLoggerConfigFileAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> SetProjectToUsageSessionByFeatureAsync(SaasService.SetProjectToUsageSessionByFeatureRequest request) {
            return base.Channel.SetProjectToUsageSessionByFeatureAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> SetProjectToUsageSessionByProcessAsync(SaasService.SetProjectToUsageSessionByProcessRequest request) {
            return base.Channel.SetProjectToUsageSessionByProcessAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LogsUploadingStartResponse> StartLogsUploadingAsync(SaasService.LogsUploadingStartRequest request) {
            return base.Channel.StartLogsUploadingAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> TestEmailSettingsAsync(SaasService.EmailSettingsRequest request) {
            return base.Channel.TestEmailSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> TestSMSSettingsAsync(SaasService.TestSmsSettingsRequest request) {
            return base.Channel.TestSMSSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateAlertRuleAsync(SaasService.AlertRuleRequest request) {
            return base.Channel.UpdateAlertRuleAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateAlertRuleComponentsAsync(SaasService.UpdateAlertRuleComponentsDataRequest request) {
            return base.Channel.UpdateAlertRuleComponentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateCheckoutPolicyAsync(SaasService.UpdateCheckoutPolicyRequest request) {
            return base.Channel.UpdateCheckoutPolicyAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResultResponse> UpdateDefaultTimeZoneSettingsAsync(SaasService.UpdateDefaultTimeZoneSettingRequest request) {
            return base.Channel.UpdateDefaultTimeZoneSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateDenialsSettingsAsync(SaasService.DenialsSettingsRequest request) {
            return base.Channel.UpdateDenialsSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResultResponse> UpdateEmailNotificationsSettingsAsync(SaasService.UpdateEmailNotificationsSettingsRequest request) {
            return base.Channel.UpdateEmailNotificationsSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateEmailSMSSettingsAsync(SaasService.UpdateEmailSMSSettingsDataRequest request) {
            return base.Channel.UpdateEmailSMSSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateExcludedDenialsAsync(SaasService.ExcludedDenialsRequest request) {
            return base.Channel.UpdateExcludedDenialsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UpdateFileFetchConfigResponse> UpdateFileFetchConfigAsync(SaasService.UpdateFileFetchConfigRequest request) {
            return base.Channel.UpdateFileFetchConfigAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateRouterGroupsAndComponentsAsync(SaasService.UpdateRouterGroupsAndComponentsRequest request) {
            return base.Channel.UpdateRouterGroupsAndComponentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResultResponse> UpdateSecuritySettingsAsync(SaasService.UpdateSecuritySettingsRequest request) {
            return base.Channel.UpdateSecuritySettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UpdateTokenFlexProductFamilyResponse> UpdateTokenFlexProductFamilyAsync(SaasService.UpdateTokenFlexProductFamilyRequest request) {
            return base.Channel.UpdateTokenFlexProductFamilyAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateTokenFlexProductsDefaultFamiliesAsync(SaasService.UpdateTokenFlexProductsDefaultFamiliesRequest request) {
            return base.Channel.UpdateTokenFlexProductsDefaultFamiliesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateTokenFlexStructureAsync(SaasService.UpdateTokenFlexStructureRequest request) {
            return base.Channel.UpdateTokenFlexStructureAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateTokenFlexTokensSettingsAsync(SaasService.UpdateTokenFlexTokensSettingsRequest request) {
            return base.Channel.UpdateTokenFlexTokensSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UpdateTokenRatesResponse> UpdateTokenRatesAsync(SaasService.UpdateTokenRatesRequest request) {
            return base.Channel.UpdateTokenRatesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateTrustedAuthenticationConfigurationAsync(SaasService.TrustedAuthenticationConfigurationRequest request) {
            return base.Channel.UpdateTrustedAuthenticationConfigurationAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> UpgradeLicenseFileAsync(SaasService.BaseRequest request) {
            return base.Channel.UpgradeLicenseFileAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UploadLicenseFileResponse> UploadLicenseFileAsync(SaasService.UploadLicenseFileRequest request) {
            return base.Channel.UploadLicenseFileAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfint> PersonCreateAsync(SaasService.SaasPerson personDetails) {
            return base.Channel.PersonCreateAsync(personDetails);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> PersonDeleteAsync(SaasService.SaasPersonIdRequest request) {
            return base.Channel.PersonDeleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> PersonUpdateAsync(SaasService.SaasPerson personDetails) {
            return base.Channel.PersonUpdateAsync(personDetails);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasPersonWscvO_Pyi> PersonGetInfoAsync(SaasService.LoadPersonRequest request) {
            return base.Channel.PersonGetInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfint> RegistrationCreateAsync(SaasService.SaasRegistration register) {
            return base.Channel.RegistrationCreateAsync(register);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> RegistrationDeleteAsync(SaasService.RegistrationDeleteRequest request) {
            return base.Channel.RegistrationDeleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfSaasRegistrationDetailsN_SBGgTee> RegistrationValidateAsync(SaasService.RegistrationValidationRequest request) {
            return base.Channel.RegistrationValidateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasRegistrationN_SBGgTee> RegistrationGetInfoAsync(SaasService.RegistrationListRequest request) {
            return base.Channel.RegistrationGetInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfCountryWUeOuCFA> GetCountriesAsync(SaasService.SaasRequest request) {
            return base.Channel.GetCountriesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> RegistrationSetIgnoreAsync(SaasService.RegistrationSetIgnoreRequest request) {
            return base.Channel.RegistrationSetIgnoreAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> RegistrationGenerateIdAsync(SaasService.RegistrationGenerateIdRequest request) {
            return base.Channel.RegistrationGenerateIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfNotificationbckwsqdY> LoadNotificationsAsync(SaasService.SaasRequest saasRequest) {
            return base.Channel.LoadNotificationsAsync(saasRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> MarkAsReadAsync(SaasService.NotificationRequest request) {
            return base.Channel.MarkAsReadAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> RemoveNotificationAsync(SaasService.NotificationRequest request) {
            return base.Channel.RemoveNotificationAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> RemoveNotificationByTypeAsync(SaasService.NotificationTypeRequest request) {
            return base.Channel.RemoveNotificationByTypeAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> SaveNotificationAsync(SaasService.SaveNotificationDto notification) {
            return base.Channel.SaveNotificationAsync(notification);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> SysParamDeleteAsync(SaasService.SysParamRequest request) {
            return base.Channel.SysParamDeleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfint> SysParamCreateAsync(SaasService.SysParamDetails sysParam) {
            return base.Channel.SysParamCreateAsync(sysParam);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> SysParamSaveAsync(SaasService.SysParamSaveDto parameter) {
            return base.Channel.SysParamSaveAsync(parameter);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> SysParamUpdateAsync(SaasService.SysParamDetails sysParam) {
            return base.Channel.SysParamUpdateAsync(sysParam);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSysParamDetailsbckwsqdY> SysParamGetInfoAsync(SaasService.SysParamRequest request) {
            return base.Channel.SysParamGetInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfanyType> SysParamGetValueAsync(SaasService.SysParamNameRequest request) {
            return base.Channel.SysParamGetValueAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfUserCurrentStatusWscvO_Pyi> UserGetStatusAsync(SaasService.UserRequest request) {
            return base.Channel.UserGetStatusAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> UserUpdateLoginDetailsAsync(SaasService.UserUpdateLoginDetailsRequest request) {
            return base.Channel.UserUpdateLoginDetailsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfSaasUserLoginInfoWscvO_Pyi> UserGetLoginInfoAsync(SaasService.UserRequest request) {
            return base.Channel.UserGetLoginInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> UserNameIsAvailableAsync(SaasService.UserNameIsAvailableRequest request) {
            return base.Channel.UserNameIsAvailableAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> EmailIsAvailableAsync(SaasService.EmailIsAvailableRequest request) {
            return base.Channel.EmailIsAvailableAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfUserGetProvidersReplyWscvO_Pyi> UserGetProvidersAsync(SaasService.SaasRequest request) {
            return base.Channel.UserGetProvidersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> UnsubscribeExpiredMailsAsync(SaasService.UnsubscribeExpiredMailsRequest request) {
            return base.Channel.UnsubscribeExpiredMailsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> CancelGDPRAsync(SaasService.UnsubscribeExpiredMailsRequest request) {
            return base.Channel.CancelGDPRAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> DeleteUnmanagedProcessVendorAsync(SaasService.UnmanagedProcessVendorRequest request) {
            return base.Channel.DeleteUnmanagedProcessVendorAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> DowngradeLicenseFileAsync(SaasService.BaseRequest request) {
            return base.Channel.DowngradeLicenseFileAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LogsUploadingBaseResponse> EndLogsUploadingAsync(SaasService.LogsUploadingEndRequest request) {
            return base.Channel.EndLogsUploadingAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> ExportRouteInstructionsAsync(SaasService.ExportRouteInstructionsRequest request) {
            return base.Channel.ExportRouteInstructionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> ExportTokenFlexProductsFamiliesAsync(SaasService.ExportTokenFlexProductsFamiliesRequest request) {
            return base.Channel.ExportTokenFlexProductsFamiliesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.DownloadLmFileResponse> FileFetchSpecificFileAsync(SaasService.DownloadLmFileRequest request) {
            return base.Channel.FileFetchSpecificFileAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.AlertDescriptionResponse> GetAlertDescriptionAsync(SaasService.AlertDescriptionRequest request) {
            return base.Channel.GetAlertDescriptionAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.AlertRuleComponentsResponse> GetAlertRuleComponentsAsync(SaasService.AlertRuleComponentsRequest request) {
            return base.Channel.GetAlertRuleComponentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.AlertRuleConditionDefinitionsResponse> GetAlertRuleConditionDefinitionsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetAlertRuleConditionDefinitionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.AlertsRulesResponse> GetAlertsRulesAsync(SaasService.BaseRequest request) {
            return base.Channel.GetAlertsRulesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SecuritySettingsResponse> GetAllSecuritySettingsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetAllSecuritySettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.CTASettingsResponse> GetCTASettingsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetCTASettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.CurrentlyConsumedLicensesResponse> GetCurrentlyConsumedLicensesAsync(SaasService.CurrentlyConsumedLicensesRequest request) {
            return base.Channel.GetCurrentlyConsumedLicensesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.DefaultTimeZoneSettingsResponse> GetDefaultTimeZoneSettingsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetDefaultTimeZoneSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.DenialsResponse> GetDenialSeriesAsync(SaasService.DenialSeriesRequest request) {
            return base.Channel.GetDenialSeriesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.DenialsResponse> GetDenialsAsync(SaasService.DenialsRequest request) {
            return base.Channel.GetDenialsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.DenialsChartResponse> GetDenialsChartAsync(SaasService.DenialChartRequest request) {
            return base.Channel.GetDenialsChartAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.DenialsSettingsResponse> GetDenialsSettingsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetDenialsSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.EmailNotificationsSettingsResponse> GetEmailNotificationsSettingsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetEmailNotificationsSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.EmailSMSSettingsResponse> GetEmailSMSSettingsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetEmailSMSSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResultResponse> GetEmailSettingsTestResultAsync(SaasService.BaseRequest request) {
            return base.Channel.GetEmailSettingsTestResultAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ExcludedDenialsResponse> GetExcludedDenialsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetExcludedDenialsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.FeatureUsageStatusResponse> GetFeatureUsageStatusAsync(SaasService.FeatureUsageStatusRequest request) {
            return base.Channel.GetFeatureUsageStatusAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LMFilesResponse> GetFileFetchAvailableLicenseManagerFilesAsync(SaasService.GetLmFilesRequest request) {
            return base.Channel.GetFileFetchAvailableLicenseManagerFilesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GetFileFetchConfigResponse> GetFileFetchConfigAsync(SaasService.BaseRequest request) {
            return base.Channel.GetFileFetchConfigAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.FileFetchStatusResponse> GetFileFetchFetchingStatusAsync(SaasService.FileFetchStatusRequest request) {
            return base.Channel.GetFileFetchFetchingStatusAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.FullLoggingSettingsResponse> GetFullLoggingSettingsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetFullLoggingSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GroupDetailsResponse> GetGroupDetailsAsync(SaasService.GroupDetailsRequest request) {
            return base.Channel.GetGroupDetailsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UsersResponse> GetGroupTotalUsersAsync(SaasService.GroupTotalUsersRequest request) {
            return base.Channel.GetGroupTotalUsersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GroupsListResponse> GetGroupsListAsync(SaasService.GroupsListRequest request) {
            return base.Channel.GetGroupsListAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicenseServersResponse> GetLicenseServersAsync(SaasService.GetLicenseServersRequest request) {
            return base.Channel.GetLicenseServersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicenseServersListResponse> GetLicenseServersListAsync(SaasService.BaseRequest request) {
            return base.Channel.GetLicenseServersListAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicenseTypesResponse> GetLicenseTypesAsync(SaasService.BaseRequest request) {
            return base.Channel.GetLicenseTypesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicenseUsageReportResponse> GetLicenseUsageReportAsync(SaasService.LicenseUsageReportRequest request) {
            return base.Channel.GetLicenseUsageReportAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicensesResponse> GetLicensesAsync(SaasService.LicenseInfoRequest request) {
            return base.Channel.GetLicensesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicensesActivityResponse> GetLicensesActivityAsync(SaasService.LicensesActivityRequest request) {
            return base.Channel.GetLicensesActivityAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicensesActivityByGroupResponse> GetLicensesActivityByGroupAsync(SaasService.LicensesActivityRequest request) {
            return base.Channel.GetLicensesActivityByGroupAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicensesActivityGroupColumnsResponse> GetLicensesActivityGroupColumnsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetLicensesActivityGroupColumnsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicensesProcurementResponse> GetLicensesProcurementAsync(SaasService.LicensesProcurementRequest request) {
            return base.Channel.GetLicensesProcurementAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicensesTotalUsageTimeResponse> GetLicensesTotalUsageTimeAsync(SaasService.LicensesActivityRequest request) {
            return base.Channel.GetLicensesTotalUsageTimeAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LoginFormSettingsResponse> GetLoginFormSettingsAsync(SaasService.LoginFormSettingsRequest request) {
            return base.Channel.GetLoginFormSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GetNNUAllocationResponse> GetNNUAllocationAsync(SaasService.GetNNUAllocationRequest request) {
            return base.Channel.GetNNUAllocationAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GetNNUAssetInfoListResponse> GetNNUAssetInfoListAsync(SaasService.GetNNUAssetInfoListRequest request) {
            return base.Channel.GetNNUAssetInfoListAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GetNNULicenseServersResponse> GetNNULicenseServersAsync(SaasService.GetNNULicenseServersRequest request) {
            return base.Channel.GetNNULicenseServersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LicenseTypesResponse> GetNNULicenseTypesAsync(SaasService.BaseRequest request) {
            return base.Channel.GetNNULicenseTypesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GetNNUUsageResponse> GetNNUNotUsedAsync(SaasService.GetNNUUsageRequest request) {
            return base.Channel.GetNNUNotUsedAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GetNNUUsageResponse> GetNNUUsageAsync(SaasService.GetNNUUsageRequest request) {
            return base.Channel.GetNNUUsageAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GetNNUVendorsResponse> GetNNUVendorsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetNNUVendorsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BravaTiaLicenseFileResponse> GetBravaTiaLicenseAsync(SaasService.BaseRequest request) {
            return base.Channel.GetBravaTiaLicenseAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BravaTiaLicenseOverviewResponse> GetBravaTiaLicenseOverviewAsync(SaasService.BaseRequest request) {
            return base.Channel.GetBravaTiaLicenseOverviewAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> GetOptFileContentAsync(SaasService.OptFileContentRequest request) {
            return base.Channel.GetOptFileContentAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.OptFileFeatureValidKeywordsResponse> GetOptFileFeatureValidKeywordsAsync(SaasService.OptFileFeatureValidKeywordsRequest request) {
            return base.Channel.GetOptFileFeatureValidKeywordsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.PackageLicensesResponse> GetPackageLicensesAsync(SaasService.PackageLicensesRequest request) {
            return base.Channel.GetPackageLicensesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.PortsSettingsResponse> GetPortsSettingsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetPortsSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ProjectsListResponse> GetProjectsListAsync(SaasService.ProjectsListRequest request) {
            return base.Channel.GetProjectsListAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GetProjectsUsageResponse> GetProjectsUsageAsync(SaasService.GetProjectsUsageRequest request) {
            return base.Channel.GetProjectsUsageAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.RouterGroupsResponse> GetRouterGroupsAsync(SaasService.RouterGroupsRequest request) {
            return base.Channel.GetRouterGroupsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.RouterMonitoringResponse> GetRouterMonitoringAsync(SaasService.RouterMonitoringRequest request) {
            return base.Channel.GetRouterMonitoringAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> GetSupportSummaryReportAsync(SaasService.BaseRequest request) {
            return base.Channel.GetSupportSummaryReportAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SystemMessagesResponse> GetSystemMessagesAsync(SaasService.BaseRequest request) {
            return base.Channel.GetSystemMessagesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.TokenFlexDoubleConsumptionResponse> GetTokenFlexDoubleConsumptionAsync(SaasService.TokenFlexDoubleConsumptionRequest request) {
            return base.Channel.GetTokenFlexDoubleConsumptionAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.TokenFlexLicenseServersResponse> GetTokenFlexLicenseServersAsync(SaasService.TokenFlexLicenseServersRequest request) {
            return base.Channel.GetTokenFlexLicenseServersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.TokenFlexStructureResponse> GetTokenFlexStructureAsync(SaasService.TokenFlexStructureRequest request) {
            return base.Channel.GetTokenFlexStructureAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.TokenFlexUsageResponse> GetTokenFlexUsageAsync(SaasService.TokenFlexUsageRequest request) {
            return base.Channel.GetTokenFlexUsageAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.TokenFlexVendorsResponse> GetTokenFlexVendorsAsync(SaasService.BaseRequest request) {
            return base.Channel.GetTokenFlexVendorsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.TrustedAuthenticationConfigurationResponse> GetTrustedAuthenticationConfigurationAsync(SaasService.BaseRequest request) {
            return base.Channel.GetTrustedAuthenticationConfigurationAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UniqueUsersWorkStationsPerVendorResponse> GetUniqueUsersWorkStationsPerVendorAsync(SaasService.GetUniqueUsersWorkStationsPerVendorRequest request) {
            return base.Channel.GetUniqueUsersWorkStationsPerVendorAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.GetUnmanagedVendorResponse> GetUnmanagedVendorAsync(SaasService.GetUnmanagedVendorRequest request) {
            return base.Channel.GetUnmanagedVendorAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UserDetailsResponse> GetUserDetailsAsync(SaasService.UserDetailsRequest request) {
            return base.Channel.GetUserDetailsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UsersResponse> GetUsersAsync(SaasService.UsersForPageRequest request) {
            return base.Channel.GetUsersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.VendorDistinctFamiliesResponse> GetVendorDistinctFamiliesAsync(SaasService.GetVendorDistinctFamiliesRequest request) {
            return base.Channel.GetVendorDistinctFamiliesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> IgnoreLicenseServerAsync(SaasService.IgnoreLicenseServerRequest request) {
            return base.Channel.IgnoreLicenseServerAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> ImportRouteInstructionsAsync(SaasService.ImportRouteInstructionsRequest request) {
            return base.Channel.ImportRouteInstructionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ImportUsersResponse> ImportUsersAsync(SaasService.ImportUsersRequest request) {
            return base.Channel.ImportUsersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResultResponse> IsUserInAdminRoleAsync(SaasService.IsUserInAdminRoleRequest request) {
            return base.Channel.IsUserInAdminRoleAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LDAPResetSyncResponse> LdapResetSyncAsync(SaasService.LDAPResetSyncRequest request) {
            return base.Channel.LdapResetSyncAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.LogsUploadingBaseResponse> LogsUploaderKeepAliveAsync(SaasService.LogsUploadingKeepAliveRequest request) {
            return base.Channel.LogsUploaderKeepAliveAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.MonitoredProcessesResponse> MonitoredProcessGetNamesAsync(SaasService.BaseRequest request) {
            return base.Channel.MonitoredProcessGetNamesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UserAuthenticationResponse> PerformUserAuthenticationAsync(SaasService.UserAuthenticationRequest request) {
            return base.Channel.PerformUserAuthenticationAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> ResetLicenseFileCalculationTimeAsync(SaasService.RecalculateLicenseFileRequest request) {
            return base.Channel.ResetLicenseFileCalculationTimeAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResetPasswordResponse> ResetPasswordUIAsync(SaasService.ResetPasswordRequest request) {
            return base.Channel.ResetPasswordUIAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> ResetTokenFlexTreeAsync(SaasService.ResetTokenFlexTreeRequest request) {
            return base.Channel.ResetTokenFlexTreeAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> RunTokenFlexComputationAsync(SaasService.TokenFlexComputationRequest request) {
            return base.Channel.RunTokenFlexComputationAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResultResponse> SendSupportSummaryReportAsync(SaasService.SendSupportSummaryReportRequest request) {
            return base.Channel.SendSupportSummaryReportAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SetAdminResponse> SetAdminAsync(SaasService.SetAdminRequest request) {
            return base.Channel.SetAdminAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasULMMessage> BravaTiaMessageAsync(SaasService.SaasULMMessage request) {
            return base.Channel.BravaTiaMessageAsync(request);
        }
        
        public System.Threading.Tasks.Task LogOutAsync() {
            return base.Channel.LogOutAsync();
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> PingAsync(SaasService.SaasRequest request) {
            return base.Channel.PingAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasAudit_SsbTFtFO> AuditGetRecordsAsync(SaasService.LoadAuditRecords request) {
            return base.Channel.AuditGetRecordsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfbase64Binary> AuditGetRecordDetailsAsync(SaasService.GetAuditDetailsRequest request) {
            return base.Channel.AuditGetRecordDetailsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> ConfigDbExistsAsync(SaasService.ConfigDbExistsRequest request) {
            return base.Channel.ConfigDbExistsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> ConfigDbCreateAsync(SaasService.ConfigDbCreateRequest request) {
            return base.Channel.ConfigDbCreateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigDbUpgradeAsync(SaasService.ConfigDbUpgradeRequest request) {
            return base.Channel.ConfigDbUpgradeAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigDbUpgradeAllAsync(SaasService.ConfigDbUpgradeAllRequest request) {
            return base.Channel.ConfigDbUpgradeAllAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> GetDatabaseVersionAsync(SaasService.GetDatabaseVersionRequest request) {
            return base.Channel.GetDatabaseVersionAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigDbBackupAsync(SaasService.ConfigDbBackupRequest request) {
            return base.Channel.ConfigDbBackupAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> BackupBravatiaServerDbsAsync(SaasService.BackupBravatiaServerDbsRequest request) {
            return base.Channel.BackupBravatiaServerDbsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> BackupSaasDbAsync(SaasService.BackupSaasDbRequest request) {
            return base.Channel.BackupSaasDbAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigDbRemoveAsync(SaasService.ConfigDbRemoveRequest request) {
            return base.Channel.ConfigDbRemoveAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfdateTime> ConfigGetDataStatusDateAsync(SaasService.ConfigDbStatusRequest request) {
            return base.Channel.ConfigGetDataStatusDateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasLicenseServercFnLKezn> ConfigGetLmServersAsync(SaasService.ConfigGetLmServersRequest request) {
            return base.Channel.ConfigGetLmServersAsync(request);
        }

        public System.Threading.Tasks.Task<SaasService.TimeZone[]> GetTimeZonesAsync() {
            return base.Channel.GetTimeZonesAsync();
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> ConfigGetLmPathsAsync(SaasService.ConfigGetLmPathsRequest getRequest) {
            return base.Channel.ConfigGetLmPathsAsync(getRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmServerCreateAsync(SaasService.ConfigLmServerCreateRequest createRequest) {
            return base.Channel.ConfigLmServerCreateAsync(createRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmServerDeleteAsync(SaasService.ConfigLmServerDeleteRequest deleteRequest) {
            return base.Channel.ConfigLmServerDeleteAsync(deleteRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmServerUpdateAsync(SaasService.ConfigLmServerUpdateRequest updateRequest) {
            return base.Channel.ConfigLmServerUpdateAsync(updateRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfint> ConfigLmToolsCreateAsync(SaasService.ConfigLmToolsCreateRequest request) {
            return base.Channel.ConfigLmToolsCreateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmToolsDeleteAsync(SaasService.ConfigLmToolsDeleteRequest request) {
            return base.Channel.ConfigLmToolsDeleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmToolsUpdateAsync(SaasService.ConfigLmToolsUpdateRequest request) {
            return base.Channel.ConfigLmToolsUpdateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfEmailNotificationcFnLKezn> ConfigNotificationGetAsync(SaasService.ConfigNotificationGetRequest notificationRequest) {
            return base.Channel.ConfigNotificationGetAsync(notificationRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigNotificationSetAsync(SaasService.ConfigNotificationSetRequest request) {
            return base.Channel.ConfigNotificationSetAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigSendRequestAsync(SaasService.ConfigSendRequestRequest sendRequest) {
            return base.Channel.ConfigSendRequestAsync(sendRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigSendTestEmailAsync(SaasService.ConfigSendTestEmailRequest sendTestEmailRequest) {
            return base.Channel.ConfigSendTestEmailAsync(sendTestEmailRequest);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> LogIn2Async(SaasService.OauthLoginRequest request) {
            return base.Channel.LogIn2Async(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> AssociateProviderLoginAsync(SaasService.AssociateProviderLoginRequest request) {
            return base.Channel.AssociateProviderLoginAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> AssociateProviderLoginByTokenAsync(SaasService.AssociateProviderLoginByTokenRequest request) {
            return base.Channel.AssociateProviderLoginByTokenAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfint> JalderenServerCreateAsync(SaasService.BravatiaCreateRequest request) {
            return base.Channel.JalderenServerCreateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> JalderenServerDeleteAsync(SaasService.BravatiaIdRequest request) {
            return base.Channel.JalderenServerDeleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> JalderenServerUpdateAsync(SaasService.SaasJalderenServerUpdateRequest request) {
            return base.Channel.JalderenServerUpdateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasJalderenServeruKJRcv6d> JalderenServerGetInfoAsync(SaasService.BravatiaIdRequest request) {
            return base.Channel.JalderenServerGetInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> JalderenServerCheckStatusAsync(SaasService.JalderenServerCheckStatusRequest request) {
            return base.Channel.JalderenServerCheckStatusAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> JalderenServerGetCustomersAsync(SaasService.BravatiaIdRequest request) {
            return base.Channel.JalderenServerGetCustomersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.SaasResponse> JalderenServerSyncCustomersAsync(SaasService.JalderenServerSyncCustomersRequest request) {
            return base.Channel.JalderenServerSyncCustomersAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.AlertRuleResponse> AddAlertRuleAsync(SaasService.AlertRuleRequest request) {
            return base.Channel.AddAlertRuleAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.AddLicenseInfoResponse> AddLicenseInfoAsync(SaasService.AddLicenseInfoRequest request) {
            return base.Channel.AddLicenseInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.AddLicenseUsageResponse> AddLicenseUsageAsync(SaasService.AddLicenseUsageRequest request) {
            return base.Channel.AddLicenseUsageAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UpdateTokenFlexProductFamilyResponse> AddTokenFlexProductFamilyAsync(SaasService.UpdateTokenFlexProductFamilyRequest request) {
            return base.Channel.AddTokenFlexProductFamilyAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.AddUnmanagedVendorResponse> AddUnmanagedVendorAsync(SaasService.UnmanagedProcessVendorRequest request) {
            return base.Channel.AddUnmanagedVendorAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResultResponse> AddUserEmailAsync(SaasService.AddUserEmailRequest request) {
            return base.Channel.AddUserEmailAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> AgentProcedureTmplCreateAsync(SaasService.AgentProcedureTmplRequest request) {
            return base.Channel.AgentProcedureTmplCreateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> AgentProcedureTmplDeleteAsync(SaasService.AgentProcedureTmplRequest request) {
            return base.Channel.AgentProcedureTmplDeleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.AgentProcedureTmplResponse> AgentProcedureTmplGetListAsync(SaasService.BaseRequest request) {
            return base.Channel.AgentProcedureTmplGetListAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> AgentProcedureTmplUpdateAsync(SaasService.AgentProcedureTmplRequest request) {
            return base.Channel.AgentProcedureTmplUpdateAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> AnonymizeUserAsync(SaasService.AnonymizeUserRequest request) {
            return base.Channel.AnonymizeUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> ApproveLicenseServerAsync(SaasService.ApproveLicenseServerRequest request) {
            return base.Channel.ApproveLicenseServerAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UserAuthenticationResponse> ChangePasswordAsync(SaasService.ChangePasswordRequest request) {
            return base.Channel.ChangePasswordAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.ResultResponse> CheckStrongPasswordOnAsync(SaasService.BaseRequest request) {
            return base.Channel.CheckStrongPasswordOnAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UserResponse> CheckUserAsync(SaasService.UserAuthenticationRequest request) {
            return base.Channel.CheckUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.UserAuthenticationResponse> CheckVerificationCodeAsync(SaasService.CheckVerificationCodeRequest request) {
            return base.Channel.CheckVerificationCodeAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> ClearCleanupProcessesAsync(SaasService.ClearCleanupProcessesRequest request) {
            return base.Channel.ClearCleanupProcessesAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> DeleteAlertRuleAsync(SaasService.AlertRuleRequest request) {
            return base.Channel.DeleteAlertRuleAsync(request);
        }
        
        public System.Threading.Tasks.Task<SaasService.BaseResponse> DeleteTokenFlexProductFamilyAsync(SaasService.DeleteTokenFlexProductFamilyRequest request) {
            return base.Channel.DeleteTokenFlexProductFamilyAsync(request);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        public virtual System.Threading.Tasks.Task CloseAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_Saas)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.gzip)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.gzip2)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.mtop)) {
                System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
                System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
                result.Elements.Add(textBindingElement);
                System.ServiceModel.Channels.HttpTransportBindingElement httpBindingElement = new System.ServiceModel.Channels.HttpTransportBindingElement();
                httpBindingElement.AllowCookies = true;
                httpBindingElement.MaxBufferSize = int.MaxValue;
                httpBindingElement.MaxReceivedMessageSize = 2147483647;
                result.Elements.Add(httpBindingElement);
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_Saas1)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.gzip1)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.gzip21)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.mtop1)) {
                System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
                System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
                result.Elements.Add(textBindingElement);
                System.ServiceModel.Channels.HttpTransportBindingElement httpBindingElement = new System.ServiceModel.Channels.HttpTransportBindingElement();
                httpBindingElement.AllowCookies = true;
                httpBindingElement.MaxBufferSize = int.MaxValue;
                httpBindingElement.MaxReceivedMessageSize = 2147483647;
                result.Elements.Add(httpBindingElement);
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_Saas)) {
                return new System.ServiceModel.EndpointAddress("http://localhost:8084/SaasService/Service.svc/soap");
            }
            if ((endpointConfiguration == EndpointConfiguration.gzip)) {
                return new System.ServiceModel.EndpointAddress("https://localhost:44300/SaasService/Service.svc/gzip");
            }
            if ((endpointConfiguration == EndpointConfiguration.gzip2)) {
                return new System.ServiceModel.EndpointAddress("http://localhost:8084/SaasService/Service.svc/gzip");
            }
            if ((endpointConfiguration == EndpointConfiguration.mtop)) {
                return new System.ServiceModel.EndpointAddress("http://localhost:8084/SaasService/Service.svc/mtop");
            }
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_Saas1)) {
                return new System.ServiceModel.EndpointAddress("http://localhost:8084/SaasService/Service.svc/soap");
            }
            if ((endpointConfiguration == EndpointConfiguration.gzip1)) {
                return new System.ServiceModel.EndpointAddress("https://localhost:44300/SaasService/Service.svc/gzip");
            }
            if ((endpointConfiguration == EndpointConfiguration.gzip21)) {
                return new System.ServiceModel.EndpointAddress("http://localhost:8084/SaasService/Service.svc/gzip");
            }
            if ((endpointConfiguration == EndpointConfiguration.mtop1)) {
                return new System.ServiceModel.EndpointAddress("http://localhost:8084/SaasService/Service.svc/mtop");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
    }
}
