/*
 * Command result listing licenses, where each LicenseInfo pairs a file's content with its path;
 * AvailableLicenses stays null until set.
 */
namespace BravaTia.BrokerClient.Models.OtherSystemCommand.Response;

public record LicenseInfo(string Content, string FilePath)
{
}

public class LicenseGetCommandResultResponse : BrokerOtherSystemCommandResultResponseBase
{
    public List<LicenseInfo>? AvailableLicenses { get; set; } = null;
}
