/*
 * Describes one license server by its ID, LM type, description and sample mode.
 */
namespace BravaTia.Shared.Models.Server.Responses;

public class LicenseServersLookupResponse
{
    public int ID { get; set; }

    public string LmType { get; set; }

    public string Description { get; set; }

    public int SampleMode { get; set; }
}
