namespace SaasService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="SaasService", ConfigurationName="SaasService.Saas")]
    public interface Saas
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetUserUniqueId", ReplyAction="SaasService/Saas/GetUserUniqueIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/GetUserUniqueIdErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> GetUserUniqueIdAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetUserName", ReplyAction="SaasService/Saas/GetUserNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/GetUserNameErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> GetUserNameAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetUserAccountName", ReplyAction="SaasService/Saas/GetUserAccountNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/GetUserAccountNameErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> GetUserAccountNameAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetIsNewLogin", ReplyAction="SaasService/Saas/GetIsNewLoginResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/GetIsNewLoginErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> GetIsNewLoginAsync(SaasService.IsNewLoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SecurityChangeMyPassword", ReplyAction="SaasService/Saas/SecurityChangeMyPasswordResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SecurityChangeMyPasswordErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> SecurityChangeMyPasswordAsync(SaasService.SaasSecurityChangeMyPasswordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ResetPassword", ReplyAction="SaasService/Saas/ResetPasswordResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/ResetPasswordErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ResetPasswordAsync(SaasService.ResetPasswordRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaasLogOut", ReplyAction="SaasService/Saas/SaasLogOutResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SaasLogOutErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> SaasLogOutAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaasEaImpersonateAs", ReplyAction="SaasService/Saas/SaasEaImpersonateAsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SaasEaImpersonateAsErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> SaasEaImpersonateAsAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/IsPermitted", ReplyAction="SaasService/Saas/IsPermittedResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/IsPermittedErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfbooleanuHEDJ7Dj> IsPermittedAsync(SaasService.IsPermittedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SecurityGetDescriptorsForGroup", ReplyAction="SaasService/Saas/SecurityGetDescriptorsForGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SecurityGetDescriptorsForGroupErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSecurityDescriptorJNMq6c8J> SecurityGetDescriptorsForGroupAsync(SaasService.SecurityGetDescriptorsForGroupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SecurityReplaceDescriptorsForGroup", ReplyAction="SaasService/Saas/SecurityReplaceDescriptorsForGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SecurityReplaceDescriptorsForGroupErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> SecurityReplaceDescriptorsForGroupAsync(SaasService.SecurityReplaceDescriptorsForGroupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SecurityGetPermissions", ReplyAction="SaasService/Saas/SecurityGetPermissionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SecurityGetPermissionsErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> SecurityGetPermissionsAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SecurityGetPermissionsForGroup", ReplyAction="SaasService/Saas/SecurityGetPermissionsForGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SecurityGetPermissionsForGroupErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> SecurityGetPermissionsForGroupAsync(SaasService.SecurityGetPermissionsForGroupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SecurityReplacePermissionsForGroup", ReplyAction="SaasService/Saas/SecurityReplacePermissionsForGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SecurityReplacePermissionsForGroupErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> SecurityReplacePermissionsForGroupAsync(SaasService.SecurityReplacePermissionsForGroupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PersonalizationGet", ReplyAction="SaasService/Saas/PersonalizationGetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/PersonalizationGetErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> PersonalizationGetAsync(SaasService.PersonalizationGetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PersonalizationSet", ReplyAction="SaasService/Saas/PersonalizationSetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/PersonalizationSetErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> PersonalizationSetAsync(SaasService.PersonalizationSetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PersonalizationReset", ReplyAction="SaasService/Saas/PersonalizationResetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/PersonalizationResetErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> PersonalizationResetAsync(SaasService.PersonalizationResetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PersonalizationResetAll", ReplyAction="SaasService/Saas/PersonalizationResetAllResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/PersonalizationResetAllErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> PersonalizationResetAllAsync(SaasService.PersonalizationResetAllRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserGroupCreate", ReplyAction="SaasService/Saas/UserGroupCreateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/UserGroupCreateErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfint> UserGroupCreateAsync(SaasService.UserGroupCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserGroupDelete", ReplyAction="SaasService/Saas/UserGroupDeleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/UserGroupDeleteErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> UserGroupDeleteAsync(SaasService.UserGroupDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserGroupUpdate", ReplyAction="SaasService/Saas/UserGroupUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/UserGroupUpdateErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> UserGroupUpdateAsync(SaasService.UserGroupUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserGroupGetInfo", ReplyAction="SaasService/Saas/UserGroupGetInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/UserGroupGetInfoErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasUserGroupWscvO_Pyi> UserGroupGetInfoAsync(SaasService.UserGroupGetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserGroupOfUser", ReplyAction="SaasService/Saas/UserGroupOfUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/UserGroupOfUserErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasUserGroupWscvO_Pyi> UserGroupOfUserAsync(SaasService.UserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountCreate", ReplyAction="SaasService/Saas/AccountCreateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountCreateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfint> AccountCreateAsync(SaasService.AccountCreateRequest createRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountPortsUpdate", ReplyAction="SaasService/Saas/AccountPortsUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountPortsUpdateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> AccountPortsUpdateAsync(SaasService.AccountPortsUpdateRequest accountPortsUpdateRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountChangeStatus", ReplyAction="SaasService/Saas/AccountChangeStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountChangeStatusExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> AccountChangeStatusAsync(SaasService.ChangeAccountStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ChangeCommercialStatus", ReplyAction="SaasService/Saas/ChangeCommercialStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ChangeCommercialStatusExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ChangeCommercialStatusAsync(SaasService.ChangeCommercialAccountStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountDelete", ReplyAction="SaasService/Saas/AccountDeleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountDeleteExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> AccountDeleteAsync(SaasService.DeleteAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountUpdate", ReplyAction="SaasService/Saas/AccountUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountUpdateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> AccountUpdateAsync(SaasService.UpdateAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountMapJalderenServersAccounts", ReplyAction="SaasService/Saas/AccountMapJalderenServersAccountsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountMapJalderenServersAccountsExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> AccountMapJalderenServersAccountsAsync(SaasService.AccountMapJalderenServersAccountsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountGetInfo", ReplyAction="SaasService/Saas/AccountGetInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountGetInfoExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasAccountc_P_PKiGox> AccountGetInfoAsync(SaasService.GetAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountGetShortInfo", ReplyAction="SaasService/Saas/AccountGetShortInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountGetShortInfoExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasAccountShortInfoc_P_PKiGox> AccountGetShortInfoAsync(SaasService.GetAccountShortInfo request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountGetEval", ReplyAction="SaasService/Saas/AccountGetEvalResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountGetEvalExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfAccountEmailAlertc_P_PKiGox> AccountGetEvalAsync(SaasService.ExpiringCustomersRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountGetExpiringCustomers", ReplyAction="SaasService/Saas/AccountGetExpiringCustomersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountGetExpiringCustomersExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfAccountEmailAlertc_P_PKiGox> AccountGetExpiringCustomersAsync(SaasService.ExpiringCustomersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountUpdateEval", ReplyAction="SaasService/Saas/AccountUpdateEvalResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountUpdateEvalExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> AccountUpdateEvalAsync(SaasService.AccountUpdateEvalRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountGetAdminUser", ReplyAction="SaasService/Saas/AccountGetAdminUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountGetAdminUserExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfSaasPersonWscvO_Pyi> AccountGetAdminUserAsync(SaasService.GetAccountAdminRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetBillingAccountDetails", ReplyAction="SaasService/Saas/GetBillingAccountDetailsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/GetBillingAccountDetailsExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfBillingAccountDetailsWscvO_Pyi> GetBillingAccountDetailsAsync(SaasService.AccountIdIsAvailableRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicenseFeatures", ReplyAction="SaasService/Saas/GetLicenseFeaturesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/GetLicenseFeaturesExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfAccountLicenseResponsec_P_PKiGox> GetLicenseFeaturesAsync(SaasService.SaasRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetOverusedAccounts", ReplyAction="SaasService/Saas/GetOverusedAccountsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/GetOverusedAccountsExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfOverusedAccountResponsec_P_PKiGox> GetOverusedAccountsAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateLicenseFeatures", ReplyAction="SaasService/Saas/UpdateLicenseFeaturesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/UpdateLicenseFeaturesExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> UpdateLicenseFeaturesAsync(SaasService.LicenceFeaturesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AddQuoteToCRM", ReplyAction="SaasService/Saas/AddQuoteToCRMResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AddQuoteToCRMExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> AddQuoteToCRMAsync(SaasService.QuoteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AddDocumentToCRM", ReplyAction="SaasService/Saas/AddDocumentToCRMResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AddDocumentToCRMExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> AddDocumentToCRMAsync(SaasService.DocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccounIdIsAvailable", ReplyAction="SaasService/Saas/AccounIdIsAvailableResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccounIdIsAvailableExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> AccounIdIsAvailableAsync(SaasService.AccountIdIsAvailableRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountGetNames", ReplyAction="SaasService/Saas/AccountGetNamesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountGetNamesExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> AccountGetNamesAsync(SaasService.AccountGetNamesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountGetLicenses", ReplyAction="SaasService/Saas/AccountGetLicensesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountGetLicensesExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> AccountGetLicensesAsync(SaasService.AccountGetLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AccountGetLicense", ReplyAction="SaasService/Saas/AccountGetLicenseResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AccountGetLicenseExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> AccountGetLicenseAsync(SaasService.AccountGetLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/DbScriptGet", ReplyAction="SaasService/Saas/DbScriptGetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/DbScriptGetExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> DbScriptGetAsync(SaasService.GetDatbaseScriptRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaasBravaTiaRequest", ReplyAction="SaasService/Saas/SaasBravaTiaRequestResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SaasBravaTiaRequestErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfbase64Binary> SaasBravaTiaRequestAsync(SaasService.BravaTiaRequestRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaasOpenLMRUpload", ReplyAction="SaasService/Saas/SaasOpenLMRUploadResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SaasOpenLMRUploadErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> SaasOpenLMRUploadAsync(SaasService.BravaTiaUploadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaasBravaTiaRequest2", ReplyAction="SaasService/Saas/SaasBravaTiaRequest2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SaasBravaTiaRequest2ErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> SaasBravaTiaRequest2Async(SaasService.BravaTiaRequest2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaasBravaTiaBrokerRequest", ReplyAction="SaasService/Saas/SaasBravaTiaBrokerRequestResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SaasBravaTiaBrokerRequestErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> SaasBravaTiaBrokerRequestAsync(SaasService.BravaTiaBrokerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaasBravaTiaGetObject", ReplyAction="SaasService/Saas/SaasBravaTiaGetObjectResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SaasBravaTiaGetObjectErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> SaasBravaTiaGetObjectAsync(SaasService.BravaTiaGetObjectRequest saasRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PurgeAuditTable", ReplyAction="SaasService/Saas/PurgeAuditTableResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/PurgeAuditTableErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfint> PurgeAuditTableAsync(SaasService.PurgeAuditTableRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SendEmailMsgViaPhp", ReplyAction="SaasService/Saas/SendEmailMsgViaPhpResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SendEmailMsgViaPhpErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> SendEmailMsgViaPhpAsync(SaasService.SendEmailMsgViaPhpRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SendEmailMsg", ReplyAction="SaasService/Saas/SendEmailMsgResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SendEmailMsgErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> SendEmailMsgAsync(SaasService.SendEmailMsgRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaasLogIn", ReplyAction="SaasService/Saas/SaasLogInResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SaasLogInErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.LoginResponse> SaasLogInAsync(SaasService.SaasLoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaasLogIn2", ReplyAction="SaasService/Saas/SaasLogIn2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/SaasLogIn2ErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasLogin2Value> SaasLogIn2Async(SaasService.SaasLoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetAssociatedAccounts", ReplyAction="SaasService/Saas/GetAssociatedAccountsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/GetAssociatedAccountsErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<string[]> GetAssociatedAccountsAsync(SaasService.SaasRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SetFullLogging", ReplyAction="SaasService/Saas/SetFullLoggingResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> SetFullLoggingAsync(SaasService.SetFullLoggingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SetLDAPLoggingLevel", ReplyAction="SaasService/Saas/SetLDAPLoggingLevelResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> SetLDAPLoggingLevelAsync(SaasService.SetFullLoggingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SetLMServerFullLogging", ReplyAction="SaasService/Saas/SetLMServerFullLoggingResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> SetLMServerFullLoggingAsync(SaasService.SetLMServerFullLoggingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SetLoggerConfigFile", ReplyAction="SaasService/Saas/SetLoggerConfigFileResponse")]
        System.Threading.Tasks.Task<SaasService.ResultResponse> SetLoggerConfigFileAsync(SaasService.SetLoggerConfigFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SetProjectToUsageSessionByFeature", ReplyAction="SaasService/Saas/SetProjectToUsageSessionByFeatureResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> SetProjectToUsageSessionByFeatureAsync(SaasService.SetProjectToUsageSessionByFeatureRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SetProjectToUsageSessionByProcess", ReplyAction="SaasService/Saas/SetProjectToUsageSessionByProcessResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> SetProjectToUsageSessionByProcessAsync(SaasService.SetProjectToUsageSessionByProcessRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/StartLogsUploading", ReplyAction="SaasService/Saas/StartLogsUploadingResponse")]
        System.Threading.Tasks.Task<SaasService.LogsUploadingStartResponse> StartLogsUploadingAsync(SaasService.LogsUploadingStartRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateAlertRule", ReplyAction="SaasService/Saas/UpdateAlertRuleResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateAlertRuleAsync(SaasService.AlertRuleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateAlertRuleComponents", ReplyAction="SaasService/Saas/UpdateAlertRuleComponentsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateAlertRuleComponentsAsync(SaasService.UpdateAlertRuleComponentsDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/TestEmailSettings", ReplyAction="SaasService/Saas/TestEmailSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> TestEmailSettingsAsync(SaasService.EmailSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/TestSMSSettings", ReplyAction="SaasService/Saas/TestSMSSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> TestSMSSettingsAsync(SaasService.TestSmsSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateCheckoutPolicy", ReplyAction="SaasService/Saas/UpdateCheckoutPolicyResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateCheckoutPolicyAsync(SaasService.UpdateCheckoutPolicyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateDefaultTimeZoneSettings", ReplyAction="SaasService/Saas/UpdateDefaultTimeZoneSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.ResultResponse> UpdateDefaultTimeZoneSettingsAsync(SaasService.UpdateDefaultTimeZoneSettingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateDenialsSettings", ReplyAction="SaasService/Saas/UpdateDenialsSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateDenialsSettingsAsync(SaasService.DenialsSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateEmailNotificationsSettings", ReplyAction="SaasService/Saas/UpdateEmailNotificationsSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.ResultResponse> UpdateEmailNotificationsSettingsAsync(SaasService.UpdateEmailNotificationsSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateEmailSMSSettings", ReplyAction="SaasService/Saas/UpdateEmailSMSSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateEmailSMSSettingsAsync(SaasService.UpdateEmailSMSSettingsDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateExcludedDenials", ReplyAction="SaasService/Saas/UpdateExcludedDenialsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateExcludedDenialsAsync(SaasService.ExcludedDenialsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateFileFetchConfig", ReplyAction="SaasService/Saas/UpdateFileFetchConfigResponse")]
        System.Threading.Tasks.Task<SaasService.UpdateFileFetchConfigResponse> UpdateFileFetchConfigAsync(SaasService.UpdateFileFetchConfigRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateRouterGroupsAndComponents", ReplyAction="SaasService/Saas/UpdateRouterGroupsAndComponentsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateRouterGroupsAndComponentsAsync(SaasService.UpdateRouterGroupsAndComponentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateSecuritySettings", ReplyAction="SaasService/Saas/UpdateSecuritySettingsResponse")]
        System.Threading.Tasks.Task<SaasService.ResultResponse> UpdateSecuritySettingsAsync(SaasService.UpdateSecuritySettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateTokenFlexProductFamily", ReplyAction="SaasService/Saas/UpdateTokenFlexProductFamilyResponse")]
        System.Threading.Tasks.Task<SaasService.UpdateTokenFlexProductFamilyResponse> UpdateTokenFlexProductFamilyAsync(SaasService.UpdateTokenFlexProductFamilyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateTokenFlexProductsDefaultFamilies", ReplyAction="SaasService/Saas/UpdateTokenFlexProductsDefaultFamiliesResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateTokenFlexProductsDefaultFamiliesAsync(SaasService.UpdateTokenFlexProductsDefaultFamiliesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateTokenFlexStructure", ReplyAction="SaasService/Saas/UpdateTokenFlexStructureResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateTokenFlexStructureAsync(SaasService.UpdateTokenFlexStructureRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateTokenFlexTokensSettings", ReplyAction="SaasService/Saas/UpdateTokenFlexTokensSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateTokenFlexTokensSettingsAsync(SaasService.UpdateTokenFlexTokensSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateTokenRates", ReplyAction="SaasService/Saas/UpdateTokenRatesResponse")]
        System.Threading.Tasks.Task<SaasService.UpdateTokenRatesResponse> UpdateTokenRatesAsync(SaasService.UpdateTokenRatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpdateTrustedAuthenticationConfiguration", ReplyAction="SaasService/Saas/UpdateTrustedAuthenticationConfigurationResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpdateTrustedAuthenticationConfigurationAsync(SaasService.TrustedAuthenticationConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UpgradeLicenseFile", ReplyAction="SaasService/Saas/UpgradeLicenseFileResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> UpgradeLicenseFileAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UploadLicenseFile", ReplyAction="SaasService/Saas/UploadLicenseFileResponse")]
        System.Threading.Tasks.Task<SaasService.UploadLicenseFileResponse> UploadLicenseFileAsync(SaasService.UploadLicenseFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PersonCreate", ReplyAction="SaasService/Saas/PersonCreateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/PersonCreateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfint> PersonCreateAsync(SaasService.SaasPerson personDetails);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PersonDelete", ReplyAction="SaasService/Saas/PersonDeleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/PersonDeleteExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> PersonDeleteAsync(SaasService.SaasPersonIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PersonUpdate", ReplyAction="SaasService/Saas/PersonUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/PersonUpdateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> PersonUpdateAsync(SaasService.SaasPerson personDetails);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PersonGetInfo", ReplyAction="SaasService/Saas/PersonGetInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/PersonGetInfoExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasPersonWscvO_Pyi> PersonGetInfoAsync(SaasService.LoadPersonRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/RegistrationCreate", ReplyAction="SaasService/Saas/RegistrationCreateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/RegistrationCreateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfint> RegistrationCreateAsync(SaasService.SaasRegistration register);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/RegistrationDelete", ReplyAction="SaasService/Saas/RegistrationDeleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/RegistrationDeleteExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> RegistrationDeleteAsync(SaasService.RegistrationDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/RegistrationValidate", ReplyAction="SaasService/Saas/RegistrationValidateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/RegistrationValidateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfSaasRegistrationDetailsN_SBGgTee> RegistrationValidateAsync(SaasService.RegistrationValidationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/RegistrationGetInfo", ReplyAction="SaasService/Saas/RegistrationGetInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/RegistrationGetInfoExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasRegistrationN_SBGgTee> RegistrationGetInfoAsync(SaasService.RegistrationListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetCountries", ReplyAction="SaasService/Saas/GetCountriesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/GetCountriesExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfCountryWUeOuCFA> GetCountriesAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/RegistrationSetIgnore", ReplyAction="SaasService/Saas/RegistrationSetIgnoreResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/RegistrationSetIgnoreExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> RegistrationSetIgnoreAsync(SaasService.RegistrationSetIgnoreRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/RegistrationGenerateId", ReplyAction="SaasService/Saas/RegistrationGenerateIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/RegistrationGenerateIdExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> RegistrationGenerateIdAsync(SaasService.RegistrationGenerateIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/LoadNotifications", ReplyAction="SaasService/Saas/LoadNotificationsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/LoadNotificationsExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfNotificationbckwsqdY> LoadNotificationsAsync(SaasService.SaasRequest saasRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/MarkAsRead", ReplyAction="SaasService/Saas/MarkAsReadResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/MarkAsReadExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> MarkAsReadAsync(SaasService.NotificationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/RemoveNotification", ReplyAction="SaasService/Saas/RemoveNotificationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/RemoveNotificationExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> RemoveNotificationAsync(SaasService.NotificationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/RemoveNotificationByType", ReplyAction="SaasService/Saas/RemoveNotificationByTypeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/RemoveNotificationByTypeExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> RemoveNotificationByTypeAsync(SaasService.NotificationTypeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SaveNotification", ReplyAction="SaasService/Saas/SaveNotificationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/SaveNotificationExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> SaveNotificationAsync(SaasService.SaveNotificationDto notification);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SysParamDelete", ReplyAction="SaasService/Saas/SysParamDeleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/SysParamDeleteExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> SysParamDeleteAsync(SaasService.SysParamRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SysParamCreate", ReplyAction="SaasService/Saas/SysParamCreateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/SysParamCreateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfint> SysParamCreateAsync(SaasService.SysParamDetails sysParam);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SysParamSave", ReplyAction="SaasService/Saas/SysParamSaveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/SysParamSaveExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> SysParamSaveAsync(SaasService.SysParamSaveDto parameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SysParamUpdate", ReplyAction="SaasService/Saas/SysParamUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/SysParamUpdateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> SysParamUpdateAsync(SaasService.SysParamDetails sysParam);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SysParamGetInfo", ReplyAction="SaasService/Saas/SysParamGetInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/SysParamGetInfoExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSysParamDetailsbckwsqdY> SysParamGetInfoAsync(SaasService.SysParamRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SysParamGetValue", ReplyAction="SaasService/Saas/SysParamGetValueResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/SysParamGetValueExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfanyType> SysParamGetValueAsync(SaasService.SysParamNameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserGetStatus", ReplyAction="SaasService/Saas/UserGetStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/UserGetStatusExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfUserCurrentStatusWscvO_Pyi> UserGetStatusAsync(SaasService.UserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserUpdateLoginDetails", ReplyAction="SaasService/Saas/UserUpdateLoginDetailsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/UserUpdateLoginDetailsExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> UserUpdateLoginDetailsAsync(SaasService.UserUpdateLoginDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserGetLoginInfo", ReplyAction="SaasService/Saas/UserGetLoginInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/UserGetLoginInfoExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfSaasUserLoginInfoWscvO_Pyi> UserGetLoginInfoAsync(SaasService.UserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserNameIsAvailable", ReplyAction="SaasService/Saas/UserNameIsAvailableResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/UserNameIsAvailableExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> UserNameIsAvailableAsync(SaasService.UserNameIsAvailableRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/EmailIsAvailable", ReplyAction="SaasService/Saas/EmailIsAvailableResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/EmailIsAvailableExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> EmailIsAvailableAsync(SaasService.EmailIsAvailableRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UserGetProviders", ReplyAction="SaasService/Saas/UserGetProvidersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/UserGetProvidersExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfUserGetProvidersReplyWscvO_Pyi> UserGetProvidersAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/UnsubscribeExpiredMails", ReplyAction="SaasService/Saas/UnsubscribeExpiredMailsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/UnsubscribeExpiredMailsExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> UnsubscribeExpiredMailsAsync(SaasService.UnsubscribeExpiredMailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/CancelGDPR", ReplyAction="SaasService/Saas/CancelGDPRResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/CancelGDPRExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> CancelGDPRAsync(SaasService.UnsubscribeExpiredMailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/DeleteUnmanagedProcessVendor", ReplyAction="SaasService/Saas/DeleteUnmanagedProcessVendorResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> DeleteUnmanagedProcessVendorAsync(SaasService.UnmanagedProcessVendorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/DowngradeLicenseFile", ReplyAction="SaasService/Saas/DowngradeLicenseFileResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> DowngradeLicenseFileAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/EndLogsUploading", ReplyAction="SaasService/Saas/EndLogsUploadingResponse")]
        System.Threading.Tasks.Task<SaasService.LogsUploadingBaseResponse> EndLogsUploadingAsync(SaasService.LogsUploadingEndRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ExportRouteInstructions", ReplyAction="SaasService/Saas/ExportRouteInstructionsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> ExportRouteInstructionsAsync(SaasService.ExportRouteInstructionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ExportTokenFlexProductsFamilies", ReplyAction="SaasService/Saas/ExportTokenFlexProductsFamiliesResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> ExportTokenFlexProductsFamiliesAsync(SaasService.ExportTokenFlexProductsFamiliesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/FileFetchSpecificFile", ReplyAction="SaasService/Saas/FileFetchSpecificFileResponse")]
        System.Threading.Tasks.Task<SaasService.DownloadLmFileResponse> FileFetchSpecificFileAsync(SaasService.DownloadLmFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetAlertDescription", ReplyAction="SaasService/Saas/GetAlertDescriptionResponse")]
        System.Threading.Tasks.Task<SaasService.AlertDescriptionResponse> GetAlertDescriptionAsync(SaasService.AlertDescriptionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetAlertRuleComponents", ReplyAction="SaasService/Saas/GetAlertRuleComponentsResponse")]
        System.Threading.Tasks.Task<SaasService.AlertRuleComponentsResponse> GetAlertRuleComponentsAsync(SaasService.AlertRuleComponentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetAlertRuleConditionDefinitions", ReplyAction="SaasService/Saas/GetAlertRuleConditionDefinitionsResponse")]
        System.Threading.Tasks.Task<SaasService.AlertRuleConditionDefinitionsResponse> GetAlertRuleConditionDefinitionsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetAlertsRules", ReplyAction="SaasService/Saas/GetAlertsRulesResponse")]
        System.Threading.Tasks.Task<SaasService.AlertsRulesResponse> GetAlertsRulesAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetAllSecuritySettings", ReplyAction="SaasService/Saas/GetAllSecuritySettingsResponse")]
        System.Threading.Tasks.Task<SaasService.SecuritySettingsResponse> GetAllSecuritySettingsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetCTASettings", ReplyAction="SaasService/Saas/GetCTASettingsResponse")]
        System.Threading.Tasks.Task<SaasService.CTASettingsResponse> GetCTASettingsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetCurrentlyConsumedLicenses", ReplyAction="SaasService/Saas/GetCurrentlyConsumedLicensesResponse")]
        System.Threading.Tasks.Task<SaasService.CurrentlyConsumedLicensesResponse> GetCurrentlyConsumedLicensesAsync(SaasService.CurrentlyConsumedLicensesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetDefaultTimeZoneSettings", ReplyAction="SaasService/Saas/GetDefaultTimeZoneSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.DefaultTimeZoneSettingsResponse> GetDefaultTimeZoneSettingsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetDenialSeries", ReplyAction="SaasService/Saas/GetDenialSeriesResponse")]
        System.Threading.Tasks.Task<SaasService.DenialsResponse> GetDenialSeriesAsync(SaasService.DenialSeriesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetDenials", ReplyAction="SaasService/Saas/GetDenialsResponse")]
        System.Threading.Tasks.Task<SaasService.DenialsResponse> GetDenialsAsync(SaasService.DenialsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetDenialsChart", ReplyAction="SaasService/Saas/GetDenialsChartResponse")]
        System.Threading.Tasks.Task<SaasService.DenialsChartResponse> GetDenialsChartAsync(SaasService.DenialChartRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetDenialsSettings", ReplyAction="SaasService/Saas/GetDenialsSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.DenialsSettingsResponse> GetDenialsSettingsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetEmailNotificationsSettings", ReplyAction="SaasService/Saas/GetEmailNotificationsSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.EmailNotificationsSettingsResponse> GetEmailNotificationsSettingsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetEmailSMSSettings", ReplyAction="SaasService/Saas/GetEmailSMSSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.EmailSMSSettingsResponse> GetEmailSMSSettingsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetEmailSettingsTestResult", ReplyAction="SaasService/Saas/GetEmailSettingsTestResultResponse")]
        System.Threading.Tasks.Task<SaasService.ResultResponse> GetEmailSettingsTestResultAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetExcludedDenials", ReplyAction="SaasService/Saas/GetExcludedDenialsResponse")]
        System.Threading.Tasks.Task<SaasService.ExcludedDenialsResponse> GetExcludedDenialsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetFeatureUsageStatus", ReplyAction="SaasService/Saas/GetFeatureUsageStatusResponse")]
        System.Threading.Tasks.Task<SaasService.FeatureUsageStatusResponse> GetFeatureUsageStatusAsync(SaasService.FeatureUsageStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetFileFetchAvailableLicenseManagerFiles", ReplyAction="SaasService/Saas/GetFileFetchAvailableLicenseManagerFilesResponse")]
        System.Threading.Tasks.Task<SaasService.LMFilesResponse> GetFileFetchAvailableLicenseManagerFilesAsync(SaasService.GetLmFilesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetFileFetchConfig", ReplyAction="SaasService/Saas/GetFileFetchConfigResponse")]
        System.Threading.Tasks.Task<SaasService.GetFileFetchConfigResponse> GetFileFetchConfigAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetFileFetchFetchingStatus", ReplyAction="SaasService/Saas/GetFileFetchFetchingStatusResponse")]
        System.Threading.Tasks.Task<SaasService.FileFetchStatusResponse> GetFileFetchFetchingStatusAsync(SaasService.FileFetchStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetFullLoggingSettings", ReplyAction="SaasService/Saas/GetFullLoggingSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.FullLoggingSettingsResponse> GetFullLoggingSettingsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetGroupDetails", ReplyAction="SaasService/Saas/GetGroupDetailsResponse")]
        System.Threading.Tasks.Task<SaasService.GroupDetailsResponse> GetGroupDetailsAsync(SaasService.GroupDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetGroupTotalUsers", ReplyAction="SaasService/Saas/GetGroupTotalUsersResponse")]
        System.Threading.Tasks.Task<SaasService.UsersResponse> GetGroupTotalUsersAsync(SaasService.GroupTotalUsersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetGroupsList", ReplyAction="SaasService/Saas/GetGroupsListResponse")]
        System.Threading.Tasks.Task<SaasService.GroupsListResponse> GetGroupsListAsync(SaasService.GroupsListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicenseServers", ReplyAction="SaasService/Saas/GetLicenseServersResponse")]
        System.Threading.Tasks.Task<SaasService.LicenseServersResponse> GetLicenseServersAsync(SaasService.GetLicenseServersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicenseServersList", ReplyAction="SaasService/Saas/GetLicenseServersListResponse")]
        System.Threading.Tasks.Task<SaasService.LicenseServersListResponse> GetLicenseServersListAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicenseTypes", ReplyAction="SaasService/Saas/GetLicenseTypesResponse")]
        System.Threading.Tasks.Task<SaasService.LicenseTypesResponse> GetLicenseTypesAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicenseUsageReport", ReplyAction="SaasService/Saas/GetLicenseUsageReportResponse")]
        System.Threading.Tasks.Task<SaasService.LicenseUsageReportResponse> GetLicenseUsageReportAsync(SaasService.LicenseUsageReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicenses", ReplyAction="SaasService/Saas/GetLicensesResponse")]
        System.Threading.Tasks.Task<SaasService.LicensesResponse> GetLicensesAsync(SaasService.LicenseInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicensesActivity", ReplyAction="SaasService/Saas/GetLicensesActivityResponse")]
        System.Threading.Tasks.Task<SaasService.LicensesActivityResponse> GetLicensesActivityAsync(SaasService.LicensesActivityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicensesActivityByGroup", ReplyAction="SaasService/Saas/GetLicensesActivityByGroupResponse")]
        System.Threading.Tasks.Task<SaasService.LicensesActivityByGroupResponse> GetLicensesActivityByGroupAsync(SaasService.LicensesActivityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicensesActivityGroupColumns", ReplyAction="SaasService/Saas/GetLicensesActivityGroupColumnsResponse")]
        System.Threading.Tasks.Task<SaasService.LicensesActivityGroupColumnsResponse> GetLicensesActivityGroupColumnsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicensesProcurement", ReplyAction="SaasService/Saas/GetLicensesProcurementResponse")]
        System.Threading.Tasks.Task<SaasService.LicensesProcurementResponse> GetLicensesProcurementAsync(SaasService.LicensesProcurementRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLicensesTotalUsageTime", ReplyAction="SaasService/Saas/GetLicensesTotalUsageTimeResponse")]
        System.Threading.Tasks.Task<SaasService.LicensesTotalUsageTimeResponse> GetLicensesTotalUsageTimeAsync(SaasService.LicensesActivityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetLoginFormSettings", ReplyAction="SaasService/Saas/GetLoginFormSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.LoginFormSettingsResponse> GetLoginFormSettingsAsync(SaasService.LoginFormSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetNNUAllocation", ReplyAction="SaasService/Saas/GetNNUAllocationResponse")]
        System.Threading.Tasks.Task<SaasService.GetNNUAllocationResponse> GetNNUAllocationAsync(SaasService.GetNNUAllocationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetNNUAssetInfoList", ReplyAction="SaasService/Saas/GetNNUAssetInfoListResponse")]
        System.Threading.Tasks.Task<SaasService.GetNNUAssetInfoListResponse> GetNNUAssetInfoListAsync(SaasService.GetNNUAssetInfoListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetNNULicenseServers", ReplyAction="SaasService/Saas/GetNNULicenseServersResponse")]
        System.Threading.Tasks.Task<SaasService.GetNNULicenseServersResponse> GetNNULicenseServersAsync(SaasService.GetNNULicenseServersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetNNULicenseTypes", ReplyAction="SaasService/Saas/GetNNULicenseTypesResponse")]
        System.Threading.Tasks.Task<SaasService.LicenseTypesResponse> GetNNULicenseTypesAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetNNUNotUsed", ReplyAction="SaasService/Saas/GetNNUNotUsedResponse")]
        System.Threading.Tasks.Task<SaasService.GetNNUUsageResponse> GetNNUNotUsedAsync(SaasService.GetNNUUsageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetNNUUsage", ReplyAction="SaasService/Saas/GetNNUUsageResponse")]
        System.Threading.Tasks.Task<SaasService.GetNNUUsageResponse> GetNNUUsageAsync(SaasService.GetNNUUsageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetNNUVendors", ReplyAction="SaasService/Saas/GetNNUVendorsResponse")]
        System.Threading.Tasks.Task<SaasService.GetNNUVendorsResponse> GetNNUVendorsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetBravaTiaLicense", ReplyAction="SaasService/Saas/GetBravaTiaLicenseResponse")]
        System.Threading.Tasks.Task<SaasService.BravaTiaLicenseFileResponse> GetBravaTiaLicenseAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetBravaTiaLicenseOverview", ReplyAction="SaasService/Saas/GetBravaTiaLicenseOverviewResponse")]
        System.Threading.Tasks.Task<SaasService.BravaTiaLicenseOverviewResponse> GetBravaTiaLicenseOverviewAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetOptFileContent", ReplyAction="SaasService/Saas/GetOptFileContentResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> GetOptFileContentAsync(SaasService.OptFileContentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetOptFileFeatureValidKeywords", ReplyAction="SaasService/Saas/GetOptFileFeatureValidKeywordsResponse")]
        System.Threading.Tasks.Task<SaasService.OptFileFeatureValidKeywordsResponse> GetOptFileFeatureValidKeywordsAsync(SaasService.OptFileFeatureValidKeywordsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetPackageLicenses", ReplyAction="SaasService/Saas/GetPackageLicensesResponse")]
        System.Threading.Tasks.Task<SaasService.PackageLicensesResponse> GetPackageLicensesAsync(SaasService.PackageLicensesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetPortsSettings", ReplyAction="SaasService/Saas/GetPortsSettingsResponse")]
        System.Threading.Tasks.Task<SaasService.PortsSettingsResponse> GetPortsSettingsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetProjectsList", ReplyAction="SaasService/Saas/GetProjectsListResponse")]
        System.Threading.Tasks.Task<SaasService.ProjectsListResponse> GetProjectsListAsync(SaasService.ProjectsListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetProjectsUsage", ReplyAction="SaasService/Saas/GetProjectsUsageResponse")]
        System.Threading.Tasks.Task<SaasService.GetProjectsUsageResponse> GetProjectsUsageAsync(SaasService.GetProjectsUsageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetRouterGroups", ReplyAction="SaasService/Saas/GetRouterGroupsResponse")]
        System.Threading.Tasks.Task<SaasService.RouterGroupsResponse> GetRouterGroupsAsync(SaasService.RouterGroupsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetRouterMonitoring", ReplyAction="SaasService/Saas/GetRouterMonitoringResponse")]
        System.Threading.Tasks.Task<SaasService.RouterMonitoringResponse> GetRouterMonitoringAsync(SaasService.RouterMonitoringRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetSupportSummaryReport", ReplyAction="SaasService/Saas/GetSupportSummaryReportResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> GetSupportSummaryReportAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetSystemMessages", ReplyAction="SaasService/Saas/GetSystemMessagesResponse")]
        System.Threading.Tasks.Task<SaasService.SystemMessagesResponse> GetSystemMessagesAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetTokenFlexDoubleConsumption", ReplyAction="SaasService/Saas/GetTokenFlexDoubleConsumptionResponse")]
        System.Threading.Tasks.Task<SaasService.TokenFlexDoubleConsumptionResponse> GetTokenFlexDoubleConsumptionAsync(SaasService.TokenFlexDoubleConsumptionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetTokenFlexLicenseServers", ReplyAction="SaasService/Saas/GetTokenFlexLicenseServersResponse")]
        System.Threading.Tasks.Task<SaasService.TokenFlexLicenseServersResponse> GetTokenFlexLicenseServersAsync(SaasService.TokenFlexLicenseServersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetTokenFlexStructure", ReplyAction="SaasService/Saas/GetTokenFlexStructureResponse")]
        System.Threading.Tasks.Task<SaasService.TokenFlexStructureResponse> GetTokenFlexStructureAsync(SaasService.TokenFlexStructureRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetTokenFlexUsage", ReplyAction="SaasService/Saas/GetTokenFlexUsageResponse")]
        System.Threading.Tasks.Task<SaasService.TokenFlexUsageResponse> GetTokenFlexUsageAsync(SaasService.TokenFlexUsageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetTokenFlexVendors", ReplyAction="SaasService/Saas/GetTokenFlexVendorsResponse")]
        System.Threading.Tasks.Task<SaasService.TokenFlexVendorsResponse> GetTokenFlexVendorsAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetTrustedAuthenticationConfiguration", ReplyAction="SaasService/Saas/GetTrustedAuthenticationConfigurationResponse")]
        System.Threading.Tasks.Task<SaasService.TrustedAuthenticationConfigurationResponse> GetTrustedAuthenticationConfigurationAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetUniqueUsersWorkStationsPerVendor", ReplyAction="SaasService/Saas/GetUniqueUsersWorkStationsPerVendorResponse")]
        System.Threading.Tasks.Task<SaasService.UniqueUsersWorkStationsPerVendorResponse> GetUniqueUsersWorkStationsPerVendorAsync(SaasService.GetUniqueUsersWorkStationsPerVendorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetUnmanagedVendor", ReplyAction="SaasService/Saas/GetUnmanagedVendorResponse")]
        System.Threading.Tasks.Task<SaasService.GetUnmanagedVendorResponse> GetUnmanagedVendorAsync(SaasService.GetUnmanagedVendorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetUserDetails", ReplyAction="SaasService/Saas/GetUserDetailsResponse")]
        System.Threading.Tasks.Task<SaasService.UserDetailsResponse> GetUserDetailsAsync(SaasService.UserDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetUsers", ReplyAction="SaasService/Saas/GetUsersResponse")]
        System.Threading.Tasks.Task<SaasService.UsersResponse> GetUsersAsync(SaasService.UsersForPageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetVendorDistinctFamilies", ReplyAction="SaasService/Saas/GetVendorDistinctFamiliesResponse")]
        System.Threading.Tasks.Task<SaasService.VendorDistinctFamiliesResponse> GetVendorDistinctFamiliesAsync(SaasService.GetVendorDistinctFamiliesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/IgnoreLicenseServer", ReplyAction="SaasService/Saas/IgnoreLicenseServerResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> IgnoreLicenseServerAsync(SaasService.IgnoreLicenseServerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ImportRouteInstructions", ReplyAction="SaasService/Saas/ImportRouteInstructionsResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> ImportRouteInstructionsAsync(SaasService.ImportRouteInstructionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ImportUsers", ReplyAction="SaasService/Saas/ImportUsersResponse")]
        System.Threading.Tasks.Task<SaasService.ImportUsersResponse> ImportUsersAsync(SaasService.ImportUsersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/IsUserInAdminRole", ReplyAction="SaasService/Saas/IsUserInAdminRoleResponse")]
        System.Threading.Tasks.Task<SaasService.ResultResponse> IsUserInAdminRoleAsync(SaasService.IsUserInAdminRoleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/LdapResetSync", ReplyAction="SaasService/Saas/LdapResetSyncResponse")]
        System.Threading.Tasks.Task<SaasService.LDAPResetSyncResponse> LdapResetSyncAsync(SaasService.LDAPResetSyncRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/LogsUploaderKeepAlive", ReplyAction="SaasService/Saas/LogsUploaderKeepAliveResponse")]
        System.Threading.Tasks.Task<SaasService.LogsUploadingBaseResponse> LogsUploaderKeepAliveAsync(SaasService.LogsUploadingKeepAliveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/MonitoredProcessGetNames", ReplyAction="SaasService/Saas/MonitoredProcessGetNamesResponse")]
        System.Threading.Tasks.Task<SaasService.MonitoredProcessesResponse> MonitoredProcessGetNamesAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/PerformUserAuthentication", ReplyAction="SaasService/Saas/PerformUserAuthenticationResponse")]
        System.Threading.Tasks.Task<SaasService.UserAuthenticationResponse> PerformUserAuthenticationAsync(SaasService.UserAuthenticationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ResetLicenseFileCalculationTime", ReplyAction="SaasService/Saas/ResetLicenseFileCalculationTimeResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> ResetLicenseFileCalculationTimeAsync(SaasService.RecalculateLicenseFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ResetPasswordUI", ReplyAction="SaasService/Saas/ResetPasswordUIResponse")]
        System.Threading.Tasks.Task<SaasService.ResetPasswordResponse> ResetPasswordUIAsync(SaasService.ResetPasswordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ResetTokenFlexTree", ReplyAction="SaasService/Saas/ResetTokenFlexTreeResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> ResetTokenFlexTreeAsync(SaasService.ResetTokenFlexTreeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/RunTokenFlexComputation", ReplyAction="SaasService/Saas/RunTokenFlexComputationResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> RunTokenFlexComputationAsync(SaasService.TokenFlexComputationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SendSupportSummaryReport", ReplyAction="SaasService/Saas/SendSupportSummaryReportResponse")]
        System.Threading.Tasks.Task<SaasService.ResultResponse> SendSupportSummaryReportAsync(SaasService.SendSupportSummaryReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/SetAdmin", ReplyAction="SaasService/Saas/SetAdminResponse")]
        System.Threading.Tasks.Task<SaasService.SetAdminResponse> SetAdminAsync(SaasService.SetAdminRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/BravaTiaMessage", ReplyAction="SaasService/Saas/BravaTiaMessageResponse")]
        System.Threading.Tasks.Task<SaasService.SaasULMMessage> BravaTiaMessageAsync(SaasService.SaasULMMessage request);

        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/LogOut", ReplyAction="SaasService/Saas/LogOutResponse")]
        System.Threading.Tasks.Task LogOutAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/Ping", ReplyAction="SaasService/Saas/PingResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/PingErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> PingAsync(SaasService.SaasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AuditGetRecords", ReplyAction="SaasService/Saas/AuditGetRecordsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AuditGetRecordsExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasAudit_SsbTFtFO> AuditGetRecordsAsync(SaasService.LoadAuditRecords request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AuditGetRecordDetails", ReplyAction="SaasService/Saas/AuditGetRecordDetailsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AuditGetRecordDetailsExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfbase64Binary> AuditGetRecordDetailsAsync(SaasService.GetAuditDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigDbExists", ReplyAction="SaasService/Saas/ConfigDbExistsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/ConfigDbExistsErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> ConfigDbExistsAsync(SaasService.ConfigDbExistsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigDbCreate", ReplyAction="SaasService/Saas/ConfigDbCreateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/ConfigDbCreateErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> ConfigDbCreateAsync(SaasService.ConfigDbCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigDbUpgrade", ReplyAction="SaasService/Saas/ConfigDbUpgradeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/ConfigDbUpgradeErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigDbUpgradeAsync(SaasService.ConfigDbUpgradeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigDbUpgradeAll", ReplyAction="SaasService/Saas/ConfigDbUpgradeAllResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/ConfigDbUpgradeAllErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigDbUpgradeAllAsync(SaasService.ConfigDbUpgradeAllRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetDatabaseVersion", ReplyAction="SaasService/Saas/GetDatabaseVersionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/GetDatabaseVersionErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> GetDatabaseVersionAsync(SaasService.GetDatabaseVersionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigDbBackup", ReplyAction="SaasService/Saas/ConfigDbBackupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/ConfigDbBackupErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigDbBackupAsync(SaasService.ConfigDbBackupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/BackupBravatiaServerDbs", ReplyAction="SaasService/Saas/BackupBravatiaServerDbsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/BackupBravatiaServerDbsErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> BackupBravatiaServerDbsAsync(SaasService.BackupBravatiaServerDbsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/BackupSaasDb", ReplyAction="SaasService/Saas/BackupSaasDbResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/BackupSaasDbErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> BackupSaasDbAsync(SaasService.BackupSaasDbRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigDbRemove", ReplyAction="SaasService/Saas/ConfigDbRemoveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SaasService.ErrorDetails), Action="SaasService/Saas/ConfigDbRemoveErrorDetailsFault", Name="ErrorDetails", Namespace="http://schemas.datacontract.org/2004/07/SaasService.Dtos")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigDbRemoveAsync(SaasService.ConfigDbRemoveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigGetDataStatusDate", ReplyAction="SaasService/Saas/ConfigGetDataStatusDateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigGetDataStatusDateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfdateTime> ConfigGetDataStatusDateAsync(SaasService.ConfigDbStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigGetLmServers", ReplyAction="SaasService/Saas/ConfigGetLmServersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigGetLmServersExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasLicenseServercFnLKezn> ConfigGetLmServersAsync(SaasService.ConfigGetLmServersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/GetTimeZones", ReplyAction="SaasService/Saas/GetTimeZonesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/GetTimeZonesExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.TimeZone[]> GetTimeZonesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigGetLmPaths", ReplyAction="SaasService/Saas/ConfigGetLmPathsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigGetLmPathsExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> ConfigGetLmPathsAsync(SaasService.ConfigGetLmPathsRequest getRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigLmServerCreate", ReplyAction="SaasService/Saas/ConfigLmServerCreateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigLmServerCreateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmServerCreateAsync(SaasService.ConfigLmServerCreateRequest createRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigLmServerDelete", ReplyAction="SaasService/Saas/ConfigLmServerDeleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigLmServerDeleteExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmServerDeleteAsync(SaasService.ConfigLmServerDeleteRequest deleteRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigLmServerUpdate", ReplyAction="SaasService/Saas/ConfigLmServerUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigLmServerUpdateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmServerUpdateAsync(SaasService.ConfigLmServerUpdateRequest updateRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigLmToolsCreate", ReplyAction="SaasService/Saas/ConfigLmToolsCreateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigLmToolsCreateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfint> ConfigLmToolsCreateAsync(SaasService.ConfigLmToolsCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigLmToolsDelete", ReplyAction="SaasService/Saas/ConfigLmToolsDeleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigLmToolsDeleteExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmToolsDeleteAsync(SaasService.ConfigLmToolsDeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigLmToolsUpdate", ReplyAction="SaasService/Saas/ConfigLmToolsUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigLmToolsUpdateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigLmToolsUpdateAsync(SaasService.ConfigLmToolsUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigNotificationGet", ReplyAction="SaasService/Saas/ConfigNotificationGetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigNotificationGetExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfEmailNotificationcFnLKezn> ConfigNotificationGetAsync(SaasService.ConfigNotificationGetRequest notificationRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigNotificationSet", ReplyAction="SaasService/Saas/ConfigNotificationSetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigNotificationSetExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigNotificationSetAsync(SaasService.ConfigNotificationSetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigSendRequest", ReplyAction="SaasService/Saas/ConfigSendRequestResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigSendRequestExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigSendRequestAsync(SaasService.ConfigSendRequestRequest sendRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ConfigSendTestEmail", ReplyAction="SaasService/Saas/ConfigSendTestEmailResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/ConfigSendTestEmailExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> ConfigSendTestEmailAsync(SaasService.ConfigSendTestEmailRequest sendTestEmailRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/LogIn2", ReplyAction="SaasService/Saas/LogIn2Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/LogIn2ExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfstring> LogIn2Async(SaasService.OauthLoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AssociateProviderLogin", ReplyAction="SaasService/Saas/AssociateProviderLoginResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AssociateProviderLoginExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> AssociateProviderLoginAsync(SaasService.AssociateProviderLoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AssociateProviderLoginByToken", ReplyAction="SaasService/Saas/AssociateProviderLoginByTokenResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/AssociateProviderLoginByTokenExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> AssociateProviderLoginByTokenAsync(SaasService.AssociateProviderLoginByTokenRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/JalderenServerCreate", ReplyAction="SaasService/Saas/JalderenServerCreateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/JalderenServerCreateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfint> JalderenServerCreateAsync(SaasService.BravatiaCreateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/JalderenServerDelete", ReplyAction="SaasService/Saas/JalderenServerDeleteResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/JalderenServerDeleteExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> JalderenServerDeleteAsync(SaasService.BravatiaIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/JalderenServerUpdate", ReplyAction="SaasService/Saas/JalderenServerUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/JalderenServerUpdateExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> JalderenServerUpdateAsync(SaasService.SaasJalderenServerUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/JalderenServerGetInfo", ReplyAction="SaasService/Saas/JalderenServerGetInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/JalderenServerGetInfoExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfSaasJalderenServeruKJRcv6d> JalderenServerGetInfoAsync(SaasService.BravatiaIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/JalderenServerCheckStatus", ReplyAction="SaasService/Saas/JalderenServerCheckStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/JalderenServerCheckStatusExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfboolean> JalderenServerCheckStatusAsync(SaasService.JalderenServerCheckStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/JalderenServerGetCustomers", ReplyAction="SaasService/Saas/JalderenServerGetCustomersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/JalderenServerGetCustomersExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponseOfArrayOfstringuHEDJ7Dj> JalderenServerGetCustomersAsync(SaasService.BravatiaIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/JalderenServerSyncCustomers", ReplyAction="SaasService/Saas/JalderenServerSyncCustomersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.ServiceModel.ExceptionDetail), Action="SaasService/Saas/JalderenServerSyncCustomersExceptionDetailFault", Name="ExceptionDetail", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        System.Threading.Tasks.Task<SaasService.SaasResponse> JalderenServerSyncCustomersAsync(SaasService.JalderenServerSyncCustomersRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AddAlertRule", ReplyAction="SaasService/Saas/AddAlertRuleResponse")]
        System.Threading.Tasks.Task<SaasService.AlertRuleResponse> AddAlertRuleAsync(SaasService.AlertRuleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AddLicenseInfo", ReplyAction="SaasService/Saas/AddLicenseInfoResponse")]
        System.Threading.Tasks.Task<SaasService.AddLicenseInfoResponse> AddLicenseInfoAsync(SaasService.AddLicenseInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AddLicenseUsage", ReplyAction="SaasService/Saas/AddLicenseUsageResponse")]
        System.Threading.Tasks.Task<SaasService.AddLicenseUsageResponse> AddLicenseUsageAsync(SaasService.AddLicenseUsageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AddTokenFlexProductFamily", ReplyAction="SaasService/Saas/AddTokenFlexProductFamilyResponse")]
        System.Threading.Tasks.Task<SaasService.UpdateTokenFlexProductFamilyResponse> AddTokenFlexProductFamilyAsync(SaasService.UpdateTokenFlexProductFamilyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AddUnmanagedVendor", ReplyAction="SaasService/Saas/AddUnmanagedVendorResponse")]
        System.Threading.Tasks.Task<SaasService.AddUnmanagedVendorResponse> AddUnmanagedVendorAsync(SaasService.UnmanagedProcessVendorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AddUserEmail", ReplyAction="SaasService/Saas/AddUserEmailResponse")]
        System.Threading.Tasks.Task<SaasService.ResultResponse> AddUserEmailAsync(SaasService.AddUserEmailRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AgentProcedureTmplCreate", ReplyAction="SaasService/Saas/AgentProcedureTmplCreateResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> AgentProcedureTmplCreateAsync(SaasService.AgentProcedureTmplRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AgentProcedureTmplDelete", ReplyAction="SaasService/Saas/AgentProcedureTmplDeleteResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> AgentProcedureTmplDeleteAsync(SaasService.AgentProcedureTmplRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AgentProcedureTmplGetList", ReplyAction="SaasService/Saas/AgentProcedureTmplGetListResponse")]
        System.Threading.Tasks.Task<SaasService.AgentProcedureTmplResponse> AgentProcedureTmplGetListAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AgentProcedureTmplUpdate", ReplyAction="SaasService/Saas/AgentProcedureTmplUpdateResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> AgentProcedureTmplUpdateAsync(SaasService.AgentProcedureTmplRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/AnonymizeUser", ReplyAction="SaasService/Saas/AnonymizeUserResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> AnonymizeUserAsync(SaasService.AnonymizeUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ApproveLicenseServer", ReplyAction="SaasService/Saas/ApproveLicenseServerResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> ApproveLicenseServerAsync(SaasService.ApproveLicenseServerRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ChangePassword", ReplyAction="SaasService/Saas/ChangePasswordResponse")]
        System.Threading.Tasks.Task<SaasService.UserAuthenticationResponse> ChangePasswordAsync(SaasService.ChangePasswordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/CheckStrongPasswordOn", ReplyAction="SaasService/Saas/CheckStrongPasswordOnResponse")]
        System.Threading.Tasks.Task<SaasService.ResultResponse> CheckStrongPasswordOnAsync(SaasService.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/CheckUser", ReplyAction="SaasService/Saas/CheckUserResponse")]
        System.Threading.Tasks.Task<SaasService.UserResponse> CheckUserAsync(SaasService.UserAuthenticationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/CheckVerificationCode", ReplyAction="SaasService/Saas/CheckVerificationCodeResponse")]
        System.Threading.Tasks.Task<SaasService.UserAuthenticationResponse> CheckVerificationCodeAsync(SaasService.CheckVerificationCodeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/ClearCleanupProcesses", ReplyAction="SaasService/Saas/ClearCleanupProcessesResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> ClearCleanupProcessesAsync(SaasService.ClearCleanupProcessesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/DeleteAlertRule", ReplyAction="SaasService/Saas/DeleteAlertRuleResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> DeleteAlertRuleAsync(SaasService.AlertRuleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="SaasService/Saas/DeleteTokenFlexProductFamily", ReplyAction="SaasService/Saas/DeleteTokenFlexProductFamilyResponse")]
        System.Threading.Tasks.Task<SaasService.BaseResponse> DeleteTokenFlexProductFamilyAsync(SaasService.DeleteTokenFlexProductFamilyRequest request);
    }
}
