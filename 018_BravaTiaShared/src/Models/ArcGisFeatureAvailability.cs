/*
 * Describes one ArcGIS feature's availability, with nullable counts.
 */
namespace BravaTia.Shared.Models;

public class ArcGisFeatureAvailability
{
    /// <summary>
    /// The empty constructor allows creation first and assignment of properties afterwards.
    /// </summary>
    public ArcGisFeatureAvailability()
    {
    }

    /// <summary>
    /// The optional availability and license total stay null when omitted, rather than defaulting
    /// to 0.
    /// </summary>
    public ArcGisFeatureAvailability(string featureName, string featureDisplayName, string featureKey,
        long? availability = null, int? totalNumberOfLicenses = null)
    {
        FeatureName = featureName;
        FeatureDisplayName = featureDisplayName;
        FeatureKey = featureKey;
        Availability = availability;
        TotalNumberOfLicenses = totalNumberOfLicenses;
    }

    public string FeatureName { get; set; }
    public string FeatureKey { get; set; }
    public string FeatureDisplayName { get; set; }
    public long? Availability { get; set; }
    public int? TotalNumberOfLicenses { get; set; }
}
