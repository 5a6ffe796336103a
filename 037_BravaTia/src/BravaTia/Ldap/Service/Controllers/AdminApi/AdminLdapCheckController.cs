/*
 * Serves the admin HTTP checks under api/admin/check: one tests an LDAP path for a given agent and
 * domain, and the other tests a domain described by a query DTO. Both first validate their input
 * with an injected validator, then hand off to ILdapCheckWorker and turn its HasError flag into an
 * error response or an Ok result. Before validation, the path check escapes slashes inside the OU
 * portion of the path.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.Validators;
using BravaTia.Ldap.Service.Validators.Domains;
using System.Text.RegularExpressions;

namespace BravaTia.Ldap.Service.Controllers.AdminApi
{
    [LdapServiceAuthorization]
    [Route("api/admin/check")]
    public class AdminLdapCheckController : BaseController
    {
        private readonly ILdapCheckWorker _worker;
        private readonly LdapCheckValidator _checkLdapPathValidator;
        private readonly CheckLdapDomainDtoValidator _checkLdapDomainDtoValidator;

        public AdminLdapCheckController(ILdapCheckWorker worker, LdapCheckValidator checkLdapPathValidator, CheckLdapDomainDtoValidator checkLdapDomainDtoValidator)
        {
            _worker = worker;
            _checkLdapPathValidator = checkLdapPathValidator;
            _checkLdapDomainDtoValidator = checkLdapDomainDtoValidator;
        }

        [HttpGet]
        [Route("path")]
        public async Task<IActionResult> AdminLdapCheckAsync(int agentId, int domainId, string path)
        {
            ValidationResult validationResult;
            LdapCheckResponse response;

            if (!string.IsNullOrEmpty(path))
            {
                // The greedy pattern matches from the first "OU=" to the last comma. Example:
                // "CN=x,OU=a/b,DC=ex,DC=com" matches "OU=a/b,DC=ex,", which becomes
                // "OU=a\/b,DC=ex,". If nothing matches, Value is empty, it contains no slash, and
                // the path is left unchanged.
                var ouPattern = "(OU=(.*),)";

                var regex = new Regex(ouPattern);
                var match = regex.Match(path);

                var ou = match.Value;
                if (ou.Contains("/"))
                {
                    var escapedOU = ou.Replace("/", "\\/");
                    // Replace changes every occurrence of the matched text in the path, not only
                    // the matched position.
                    path = path.Replace(ou, escapedOU);
                }
            }

            // Only DomainId is set on the domain; the validator and worker receive the agent id,
            // domain id and escaped path.
            var checkRequest = new LdapCheck
            {
                AgentId = agentId,
                Domain = new LdapDomain
                {
                    DomainId = domainId,
                },
                LdapPath = path,
            };

            validationResult = await _checkLdapPathValidator.ValidateAsync(checkRequest);
            if (!validationResult.IsValid)
            {
                return GetErrorResponse(validationResult);
            }

            response = await _worker.LdapCheckRequestAsync(checkRequest);
            // Only the first item of the worker's response is returned, or null if Items is empty.
            return response.HasError ? ErrorResponse(response) : Ok(response.Items.FirstOrDefault());
        }

        [HttpGet]
        [Route("domain")]
        public async Task<IActionResult> CheckDomainAsync([FromQuery] CheckLdapDomainDto domainCheckDto)
        {
            var validator = await _checkLdapDomainDtoValidator.IsCheckLdapDomainDtoAsync(domainCheckDto); 
            if (!validator.IsValid)
            {
                return GetErrorResponse(validator);
            }

            var response = await _worker.CheckDomainAsync(domainCheckDto);
            // On success the body is just the boolean outcome from the worker.
            return response.HasError ? GetErrorResponse(response) : Ok(response.BoolVal);
        }
    }
}
