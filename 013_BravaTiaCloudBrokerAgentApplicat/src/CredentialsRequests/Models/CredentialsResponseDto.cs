/*
 * Response wrapper holding a list of external credentials that starts empty rather than null.
 */
namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

using Domain.Entities;
using Helpers.Extensions.MappingExtension;

public class CredentialsResponseDto
{
    public IList<ExternalCredentialsDto> CredentialsList { get; set; } = new List<ExternalCredentialsDto>();
}
