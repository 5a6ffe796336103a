/*
 * Checks a user name and password against credentials held in the app config and, on success,
 * returns a signed JWT naming that user. ValidateRequest writes the failure text into the
 * response. GetToken then returns that response without a token, so callers check the response
 * rather than catch exceptions.
 */
using System;
using System.Net;
using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Service.Workers
{
    public class AuthWorker(ILogger<AuthWorker> logger, ILdapServiceAppConfig appConfig) : BaseWorker(logger, appConfig), IAuthWorker
    {
        /// <summary>
        /// Issues a JWT (HS256, signed with AuthSecret, valid TokenExpireMinutes) for valid
        /// credentials; the "Bearer" scheme of the insecure mode checks it.
        /// </summary>
        public AuthResponse GetToken(AuthRequest request)
        {
            var response = new AuthResponse();
            if (!ValidateRequest(request, response))
                return response;

            // The only claim is the user name. Expiry is counted from the current UTC time. The
            // key is the ASCII bytes of AuthSecret, so validation has to use the same secret.
            response.Token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, request.UserName) }),
                Expires = DateTime.UtcNow.AddMinutes(AppConfig.TokenExpireMinutes),
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.ASCII.GetBytes(AppConfig.AuthSecret)), SecurityAlgorithms.HmacSha256)
            });
            // OK is set only on this path. Failures leave StatusCode as the response was created.
            response.StatusCode = HttpStatusCode.OK;
            return response;
        }

        /// <summary>
        /// Accepts four credential forms: the agent user with the configured password as stored,
        /// the agent user with the decrypted stored password, the UI user with the decrypted
        /// password, or the JALDEREN user with the decrypted password.
        /// </summary>
        private bool ValidateRequest(AuthRequest request, BaseResponse response)
        {
            // An empty name or password fails at once, before any stored credential is tried.
            if (string.IsNullOrEmpty(request.UserName) || string.IsNullOrEmpty(request.Password))
            {
                response.HasError = true;
                response.ErrorMessage = "User name or password are empty";
                Logger.LogError(response.ErrorMessage);
                return false;
            }

            // Compares against the stored value as is, using ordinal, case-sensitive string
            // equality.
            var passwordMatchPlain = string.Equals(request.UserName, AppConfig.AuthAgentUserName) && 
                                     string.Equals(request.Password, AppConfig.AuthAgentUserPassword);

            var passwordMatchAgentEncrypted = false;
            try
            {
                // Each decrypt has its own try, so a stored value that fails to decrypt only rules
                // out that form instead of failing the whole check.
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

            // All four forms are evaluated before this point, and any one match is enough.
            var match = passwordMatchPlain || passwordMatchAgentEncrypted || passwordMatchUiEncrypted || passwordMatchEncryptedPasswordJalderenUser;
            if (match)
                return true;

            response.HasError = true;
            // The same message covers a wrong name and a wrong password.
            response.ErrorMessage = "User name or password are wrong";
            Logger.LogError(response.ErrorMessage);
            return false;
        }
    }
}
