/*
 * Queries ArcGIS license availability and server names through the server communicator, and
 * forwards a chosen feature level to agents through the hub methods. The availability query always
 * asks about all six license features for one server. It then copies the matching results onto
 * either the Desktop or the Pro level list, depending on the caller's choice, and returns that
 * list. The level lists are instance fields updated in place and returned directly, so callers
 * receive the manager's own objects. Every public method turns exceptions and failed server
 * results into a failed ServiceResult with status 500 instead of throwing.
 */
using System.Net;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Services
{
    public class ArcGisManager : IArcGisManager
    {
        /// <summary>
        /// Vendor value sent with every availability and server-name query.
        /// </summary>
        private const string _vendor = "ARCGIS";

        //Desktop server feature names
        private const string _viewerFeatureName = "Viewer";
        /// <summary>
        /// Names the server reports for Desktop licenses; availability results are matched against
        /// these.
        /// </summary>
        private const string _editorFeatureName = "Editor";
        private const string _professionalFeatureName = "ARC/INFO";

        //Pro server feature names
        private const string _proBasicFeatureName = "desktopBasicP";
        /// <summary>
        /// Names the server reports for Pro licenses; these go into the same query as the Desktop
        /// names.
        /// </summary>
        private const string _proStandardFeatureName = "desktopStdP";
        private const string _proAdvancedFeatureName = "desktopAdvP";

        //Agent desktop feature keys
        private const string _viewerFeatureKey = "Viewer";
        /// <summary>
        /// Keys written into FeatureName once a server result has matched, so the returned entries
        /// carry the agent-side key.
        /// </summary>
        private const string _editorFeatureKey = "Editor";
        private const string _professionalFeatureKey = "ARC/INFO";

        //Agent Pro feature keys
        private const string _proBasicFeatureKey = "Viewer";
        /// <summary>
        /// Pro keys reuse the Desktop key strings for basic and standard, but advanced maps to
        /// "Professional" rather than "ARC/INFO".
        /// </summary>
        private const string _proStandardFeatureKey = "Editor";
        private const string _proAdvancedFeatureKey = "Professional";

        //Desktop Feature Display names (UI)
        private const string _viewerFeatureDisplay = "Desktop Basic";
        /// <summary>
        /// Display names for the Desktop entries.
        /// </summary>
        private const string _editorFeatureDisplay = "Desktop Standard";
        private const string _professionalFeatureDisplay = "Desktop Advanced";

        //Pro Feature Display names (UI)
        private const string _proBasicFeatureDisplay = "ArcGIS Pro Basic";
        /// <summary>
        /// Display names for the Pro entries.
        /// </summary>
        private const string _proStandardFeatureDisplay = "ArcGIS Pro Standard";
        private const string _proAdvancedFeatureDisplay = "ArcGIS Pro Advanced";

        private ILogger Logger { get; }
        private IServerCommunicator ServerCommunicator { get; }
        private IAgentsHubMethods AgentsHubMethods { get; }

        //feature levels by license
        private readonly List<string> _featuresLevels = new()
        {
            _viewerFeatureName,
            _editorFeatureName,
            _professionalFeatureName,

            _proBasicFeatureName,
            _proStandardFeatureName,
            _proAdvancedFeatureName
        };


        //Feature levels by product and license
        private readonly List<ArcGisFeatureAvailability> _featureDesktopLevels = new()
        {
            new ArcGisFeatureAvailability(_viewerFeatureKey, _viewerFeatureDisplay, _viewerFeatureName),
            new ArcGisFeatureAvailability(_editorFeatureKey, _editorFeatureDisplay, _editorFeatureName),
            new ArcGisFeatureAvailability(_professionalFeatureKey, _professionalFeatureDisplay, _professionalFeatureName)
        };

        /// <summary>
        /// Each entry starts with the Pro server name as its FeatureName, which is the value the
        /// matching loop below compares against.
        /// </summary>
        private readonly List<ArcGisFeatureAvailability> _featureProLevels = new()
        {
            new ArcGisFeatureAvailability(_proBasicFeatureName, _proBasicFeatureDisplay, _proBasicFeatureKey),
            new ArcGisFeatureAvailability(_proStandardFeatureName, _proStandardFeatureDisplay, _proStandardFeatureKey),
            new ArcGisFeatureAvailability(_proAdvancedFeatureName, _proAdvancedFeatureDisplay, _proAdvancedFeatureKey),
        };

        public ArcGisManager(IAgentsHubMethods hubMethods, IServerCommunicator serverCommunicator, ILogger logger)
        {
            Logger = logger;
            ServerCommunicator = serverCommunicator;
            AgentsHubMethods = hubMethods;
        }

        /// <summary>
        /// Returns the Desktop or the Pro level list, each entry filled with the availability and
        /// total license count the server reported.
        /// </summary>
        public async Task<ServiceResult<List<ArcGisFeatureAvailability>>> GetArcGisFeaturesAvailabilityAsync(bool isProSelected, string server)
        {
            try
            {
                // Builds one query item per entry of _featuresLevels, so six items for the given
                // server whichever product is selected.
                var features = _featuresLevels.Select(feat => new FeatureVendorServer
                {
                    Vendor = _vendor,
                    Feature = feat,
                    Server = server
                }).ToList();
                var result = await ServerCommunicator.GetArcGisFeaturesAvailabilityAsync(features);

                // A failed communicator result is passed on as a 500 with its errors joined into
                // the message.
                if (!result.Success)
                {
                    return ServiceResult<List<ArcGisFeatureAvailability>>.Create()
                        .FailResult("Failed getting ArcGIS features availability: " + result.ErrorsToString(), HttpStatusCode.InternalServerError);
                }

                // The null-conditional chain keeps this log line from throwing when the response
                // has no data list.
                Logger.Info(FunctionalPart.ConfigurationService, "Got feature level and availability by Product type: ", result?.Data?.Data?.Count);

                // Only the chosen list is updated and returned; results for the other product
                // family match nothing and are ignored.
                var featureLevels = isProSelected ? _featureProLevels : _featureDesktopLevels;

                //update the agents levels
                foreach (var serverFeature in result.Data?.Data)
                {
                    // Matching is exact and case-sensitive on FeatureName. After a match,
                    // FeatureName is replaced by FeatureKey, so it no longer holds the server
                    // name.
                    foreach (var feature in featureLevels.Where(f => serverFeature.FeatureName == f.FeatureName))
                    {
                        feature.Availability = serverFeature.Availability;
                        feature.TotalNumberOfLicenses = serverFeature.TotalNumberOfLicenses;
                        feature.FeatureName = feature.FeatureKey;
                    }
                }

                // Entries with no matching server result are still returned, with their
                // availability fields left as they were.
                return ServiceResult<List<ArcGisFeatureAvailability>>.Create()
                    .SuccessResult(featureLevels, HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                // Exceptions, including one from a null data list in the loop above, end here as a
                // 500 with the exception message.
                return ServiceResult<List<ArcGisFeatureAvailability>>.Create()
                    .FailResult("Failed getting ArcGIS features availability: " + e.Message, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Asks the communicator for ArcGIS servers and returns its result with duplicate server
        /// names removed.
        /// </summary>
        public async Task<ServiceResult<ArcGisServerResponse>> GetArcGisServerNameAsync()
        {
            try
            {
                // One vendor-only item, with no feature or server set, asks for every server of
                // the vendor.
                var prsVendors = new List<FeatureVendorServer>
                {
                    new()
                    {
                        Vendor = _vendor
                    }
                };

                var result = await ServerCommunicator.GetArcGisServerNameAsync(prsVendors);

                if (!result.Success)
                {
                    return ServiceResult<ArcGisServerResponse>.Create()
                        .FailResult("Failed getting ArcGIS Server Names: " + result.ErrorsToString(), HttpStatusCode.InternalServerError);
                }

                //Dedupe the server list
                result.Data.Data = result.Data.Data.GroupBy(x => x.ServerName).Select(x => x.First()).ToList();

                // Counts after deduplication. For example, entries named A, A and B become A and
                // B, with the first A kept, and the log reads "Found 2 servers".
                var msg = result.Data.Data.Any() ? $"Found {result.Data.Data.Count()} servers" : "Found no ArcGis servers";
                Logger.Info(FunctionalPart.ConfigurationService, msg);
                // Returns the communicator's own result object, now holding the deduplicated list.
                return result;
            }
            catch (Exception e)
            {
                return ServiceResult<ArcGisServerResponse>.Create()
                    .FailResult("Failed getting ArcGIS Server Names: " + e.Message, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Forwards the level to agents through the hub. On success the result carries an empty
        /// string; any exception becomes a 500 with its message.
        /// </summary>
        public async Task<ServiceResult<string>> SetArcGisLevelAsync(ArcGisItems arcGisItems, string username)
        {
            try
            {
                await AgentsHubMethods.SetArcGisLevel(arcGisItems, username);
                return ServiceResult<string>.Create().SuccessResult(string.Empty, HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                // Logs the user, feature name and location type so that a failed update can be
                // traced to its request.
                Logger.Error(e, FunctionalPart.ConfigurationService, "Failed to Set ArcGis feature level", 
                    username, arcGisItems.FeatureName, arcGisItems.LocationType);
                return ServiceResult<string>.Create().FailResult(e.Message, HttpStatusCode.InternalServerError);
            }
        }
    }
}
