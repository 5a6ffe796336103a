/*
 * Contract for ArcGIS work: feature availability for a server, with a Pro flag; the server name
 * lookup; and saving a user's level, each wrapped in ServiceResult.
 */
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Shared.DI;

public interface IArcGisManager
{
    Task<ServiceResult<List<ArcGisFeatureAvailability>>> GetArcGisFeaturesAvailabilityAsync(bool isProSelected, string server);
    Task<ServiceResult<ArcGisServerResponse>> GetArcGisServerNameAsync();
    Task<ServiceResult<string>> SetArcGisLevelAsync(ArcGisItems arcGisItems, string username);
}
