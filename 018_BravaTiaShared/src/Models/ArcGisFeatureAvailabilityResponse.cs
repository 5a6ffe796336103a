/*
 * Wraps a list of ArcGIS feature availability entries under Data.
 */
namespace BravaTia.Shared.Models;

public class ArcGisFeatureAvailabilityResponse
{
    public List<ArcGisFeatureAvailability> Data { get; set; }
}
