/*
 * Relative routes on the broker hub for each upload kind, the connection check, AI usage batches
 * and the updater installer. None has a leading slash, and each constant carries its own version
 * segment, so changing one route's version leaves the others unchanged.
 */
namespace BravaTia.CloudBrokerAgent.Domain.Constants;

public static class BrokerHubEndpoints
{
    public const string UsageReportActionPath         = "api/v2/cloudbroker/usagereport";
    public const string LACActionPath                 = "api/v2/cloudbroker/lac";
    public const string AlertActionPath               = "api/v2/cloudbroker/alert";
    public const string CompositeActionPath           = "api/v2/cloudbroker/composite";
    public const string ConfigurationActionPath       = "api/v2/cloudbroker/configuration";
    public const string CommandsActionPath            = "api/v2/cloudbroker/commands";
    public const string BrokerHubConnectionPath       = "api/v1/config/security-test";    
    public const string AIUsageBatchPath              = "api/v3/aiproxy/usage";
    public const string InstallerUpdaterFile          = "api/v2/cloudbrokerupdater/installer";

}
