/*
 * Maps a failed validation result onto the HTTP response and builds an agent error body.
 */
using FluentValidation;
using Microsoft.AspNetCore.Http;
using BravaTia.Ldap.Models.Response;
using System.Net;

namespace BravaTia.Ldap.Service.Validators
{
    public class LdapCheckResponseValidator : AbstractValidator<LdapCheckResponse>
    {
        public LdapCheckResponse InvalidAgentLdapCheckResponse(HttpResponse response, FluentValidation.Results.ValidationResult validationResult)
        {
            // Needs at least one error with a numeric code, and the first error's code sets the
            // HTTP status.
            response.StatusCode = int.Parse(validationResult.Errors[0].ErrorCode);

            // Only 404 gives the not-found body; any other code, 400 included, is reported as
            // Conflict with the disabled-agent message.
            return new LdapCheckResponse
            {
                HasError = true,
                StatusCode = response.StatusCode == 404 ? HttpStatusCode.NotFound : HttpStatusCode.Conflict,
                ErrorMessage = response.StatusCode == 404 ? "Agent is not found" : "Agent is in the disabled state",
            };
        }
    }
}
