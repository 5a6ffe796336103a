using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Service.Workers
{
    public class AuthWorker(ILogger<AuthWorker> logger, ILdapServiceAppConfig appConfig) : BaseWorker(logger, appConfig)
    {
        /// <summary>
        /// Accepts four credential forms: the agent user with the configured password as stored,
        /// the agent user with the decrypted stored password, the UI user with the decrypted
        /// password, or the JALDEREN user with the decrypted password.
        /// </summary>
        private bool ValidateRequest(AuthRequest request, BaseResponse response)
        {
            // Empty credentials are rejected before any comparison. This keeps an empty request
            // from matching an empty configured value.
            if (string.IsNullOrEmpty(request.UserName) || string.IsNullOrEmpty(request.Password))
            {
                response.HasError = true;
                response.ErrorMessage = "User name or password are empty";
                Logger.LogError(response.ErrorMessage);
                return false;
            }

            // The comparisons are ordinal and case-sensitive for both the user name and the
            // password.
            var passwordMatchPlain = string.Equals(request.UserName, AppConfig.AuthAgentUserName) && 
                                     string.Equals(request.Password, AppConfig.AuthAgentUserPassword);

            var passwordMatchAgentEncrypted = false;
            try
            {
                passwordMatchAgentEncrypted = string.Equals(request.UserName, AppConfig.AuthAgentUserName) &&
                                              string.Equals(request.Password,
                                                  Encryptor.Decrypt(AppConfig.AuthAgentUserPassword));
            }
            catch
            {
                passwordMatchAgentEncrypted = false;
            }
            
            var passwordMatchUiEncrypted = false;
            try
            {
                passwordMatchUiEncrypted = string.Equals(request.UserName, AppConfig.AuthUiUserName) && 
                                  string.Equals(request.Password, Encryptor.Decrypt(AppConfig.AuthUiUserPassword));
            }
            catch
            {
                passwordMatchUiEncrypted = false;
            }
            
            var passwordMatchEncryptedPasswordJalderenUser = false;
            try
            {
                passwordMatchEncryptedPasswordJalderenUser = string.Equals(request.UserName, AppConfig.AuthJalderenUserName) && 
                                                        string.Equals(request.Password, Encryptor.Decrypt(AppConfig.AuthJalderenUserPassword));
            }
            catch
            {
                passwordMatchEncryptedPasswordJalderenUser = false;
            }

            var match = passwordMatchPlain || passwordMatchAgentEncrypted || passwordMatchUiEncrypted || passwordMatchEncryptedPasswordJalderenUser;
            if (match)
                return true;

            response.HasError = true;
            response.ErrorMessage = "User name or password are wrong";
            Logger.LogError(response.ErrorMessage);
            return false;
        }
    }
}
