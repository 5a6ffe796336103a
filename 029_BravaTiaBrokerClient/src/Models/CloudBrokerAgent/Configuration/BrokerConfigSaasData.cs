namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;

/// <summary>
/// Credentials that are required in order to connect to the Sas
/// </summary>
public class BrokerConfigSaasData
{
    public string WsdlLocation { get; set; }

    public string Login { get; set; }

    /// <summary>
    /// The password is held as plain text and goes out with any serialization of this object.
    /// </summary>
    public string Password { get; set; }

    public int LoginSessionMinutes { get; set; }
}
