/*
 * Server config reply: whether security is used, and its URL.
 */
namespace BravaTia.Shared.Models.Config.Responses;

public class ConfigResponse
{
    public bool UseSecurity { get; set; }
    public string SecurityUrl { get; set; }
}
