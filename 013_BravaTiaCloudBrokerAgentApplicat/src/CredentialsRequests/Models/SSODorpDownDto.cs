/*
 * Dropdown options held as string pairs, empty by default instead of null.
 */
namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

public class SSODorpDownDto
{
    public IEnumerable<Tuple<string, string>> Options { get; set; } = Array.Empty<Tuple<string, string>>();
}
