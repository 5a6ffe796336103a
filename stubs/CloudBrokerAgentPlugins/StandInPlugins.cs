// Stands in for the vendors' SaaS plug-ins (browser scrapers of the vendor portals), which are not
// part of the code base: one credential class per PluginType member, each building the vendor
// endpoint plug-in with what that vendor's plug-in offers.
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

namespace BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud
{
    public class AutodeskCloudCredential : VendorEndpointCredential
    {
        protected override IPlugin CreatePlugin() => new VendorEndpointPlugin(this, "Autodesk", LmType.AutodeskCloud, customAnalysis: true, externalUserData: true);
    }
}

namespace BravaTia.CloudBrokerAgent.Plugins.Plugins.CloudLicenseDataService
{
    public class CloudLicenseDataServiceCredential : VendorEndpointCredential
    {
        protected override IPlugin CreatePlugin() => new VendorEndpointPlugin(this, "Cloud License Data Service", LmType.Dummy, customAnalysis: true);
    }
}

namespace BravaTia.CloudBrokerAgent.Plugins.Plugins.JobScheduler
{
    public class JobSchedulerCredential : VendorEndpointCredential
    {
        protected override IPlugin CreatePlugin() => new VendorEndpointPlugin(this, "Job Scheduler", LmType.Dummy);
    }
}

namespace BravaTia.CloudBrokerAgent.Plugins.Plugins.PlatformLsf
{
    public class PlatformLsfCredential : VendorEndpointCredential
    {
        protected override IPlugin CreatePlugin() => new VendorEndpointPlugin(this, "Platform LSF", LmType.Dummy, dbQuery: true);
    }
}

namespace BravaTia.CloudBrokerAgent.Plugins.Plugins.CursorAi
{
    public class CursorAiCredential : VendorEndpointCredential
    {
        protected override IPlugin CreatePlugin() => new CursorAiPlugin(this);
    }

    /// <summary>
    /// Also reads the AI usage records the vendor endpoint lists, newer than the last sync.
    /// </summary>
    public class CursorAiPlugin : VendorEndpointPlugin, IAIUsagePlugin
    {
        public CursorAiPlugin(VendorEndpointCredential credential)
            : base(credential, "Cursor AI", LmType.CursorAi, customAnalysis: true, externalUserData: true)
        {
        }

        public async Task<IList<AIUsageRecord>> GetAIUsageDataAsync(bool isForceSync, DateTime? lastSyncDate)
            => (await GetAsync<List<AIUsageRecord>>("ai-usage", "", "") ?? [])
                .Where(x => isForceSync || lastSyncDate == null || x.Date > lastSyncDate).ToList();
    }
}
