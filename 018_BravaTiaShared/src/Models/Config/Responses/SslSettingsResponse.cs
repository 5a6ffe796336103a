/*
 * Read-only reply stating whether SSL is in use.
 */
namespace BravaTia.Shared.Models.Config.Responses;

public class SslSettingsResponse(bool useSsl)
{
    public bool UseSsl { get; } = useSsl;
}
