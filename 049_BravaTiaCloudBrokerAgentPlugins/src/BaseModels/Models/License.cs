using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

/// <summary>
/// A licence as the vendor lists it; LicensePath is what its users are looked up by.
/// </summary>
public class License : IMapTo<Feature>
{
    public string Name { get; set; }
    public string Version { get; set; }
    public string LicensePath { get; set; }
    public int Total { get; set; }
    public int InUse { get; set; }
    public DateTime? ExpirationDate { get; set; }
}

/// <summary>
/// A user holding licences of one licence.
/// </summary>
public class UserPlugin : IMapTo<Usage>
{
    public string Username { get; set; }
    public string Workstation { get; set; }
    public int NumberOfLicenses { get; set; }
    public DateTime CreatedAt { get; set; }
}
