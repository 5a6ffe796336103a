/*
 * Carries no settings beyond the base scheme options the OnPrem handler needs.
 */
using Microsoft.AspNetCore.Authentication;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.AuthExtension.OnPrem;

public class OnPremAuthenticationOptions : AuthenticationSchemeOptions
{

}
