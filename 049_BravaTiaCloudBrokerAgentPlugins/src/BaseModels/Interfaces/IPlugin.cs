/*
 * Defines the contract that every licence plug-in implements, over the broker client's models and
 * the helper and plug-in model types. The two using aliases give the LAC deploy command and its
 * response short names, so the ProcessDeployCommand overloads stay readable.
 */
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using DeployLacRulesCommand = BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.DeployLacRulesCommand;
using DeployLacRulesCommandResponse = BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse.DeployLacRulesCommandResponse;

namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;

/// <summary>
/// One vendor's licence reader. The scan job asks the Is... checks first and then calls the
/// matching Get... variant: custom analysis (text results), features (licences per feature), with
/// LAC data (allocation rules) and/or a usage report.
/// </summary>
public interface IPlugin
{
    bool EnableDebug { get; set; }
    bool HasUsages { get; }

    bool IsExternalUserDataApplicable();
    bool IsDBQueryApplicable();
    bool IsCustomAnalysisDataAsync();

    /// <summary>
    /// Returns a Task with no result value, so a failed check can reach the caller only as a
    /// faulted task.
    /// </summary>
    Task CheckConnectionAsync(string verificationCode);
    Task<Server> GetServerAsync();
    LmType GetLmType();
    string GetVendor();
    Task<List<string>> GetContextIdAndAliases(string userId, string password, string sso);

    /// <summary>
    /// Only this variant has defaults (empty strings and a null whitelist); the longer variants
    /// below require every argument.
    /// </summary>
    Task<CustomAnalysisResult> GetCustomAnalysisDataAsync(bool verbose = false, string userId = "", string password = "", string sso = "", List<string> whiteListedTenants = null);
    Task<(CustomAnalysisResult, string)> GetCustomAnalysisUsageReportDataAsync(bool verbose, string userId, string password, string sso, List<string> whiteListedTenants);
    /// <summary>
    /// The tuple element names Datalmutil and numEvents exist only at compile time, so callers may
    /// also read the values as Item1 and Item2.
    /// </summary>
    Task<(CustomAnalysisResult, (List<object> Datalmutil, List<string> numEvents))> GetCustomAnalysisWithLACDataAsync(bool verbose, string userId, string password, string sso, List<string> whiteListedTenants);
    /// <summary>
    /// Combines the two tuples above: the LAC pair first, then the usage report string.
    /// </summary>
    Task<(CustomAnalysisResult, (List<object> Datalmutil, List<string> numEvents), string)> GetCustomAnalysisWithLACandUsageReportDataAsync(bool verbose, string userId, string password, string sso, List<string> whiteListedTenants);

    Task<List<Feature>> GetFeaturesAsync(bool verbose = false, string userId = "", string password = "", string accountUrl = "");
    Task<(List<Feature>, (List<object> lacData, List<string> expirationData))> GetFeaturesWithLACDataAsync(bool verbose, string userId, string password, string accountUrl);
    /// <summary>
    /// Takes a nullable lastSync instead of credentials; the other feature variants are called with
    /// user, password and account URL.
    /// </summary>
    Task<(List<Feature>, (List<object> lacData, List<string> expirationData))> GetFeaturesWithLACDataIncludingDateTimeAsync(bool verbose, DateTime? lastSync);
    Task<(List<object> Datalmutil, List<string> numEvents)> GetLacMessage(string userId, string password, string sso);
    Task<List<License>> GetLicensesAsync();
    Task<List<UserPlugin>> GetUsersAsync(string license);

    Task<DeployLacRulesCommandResponse> ProcessDeployCommand(DeployLacRulesCommand command, List<Country> countries, List<string> whiteListedTenants);
    /// <summary>
    /// Differs from the overload above only in the user, password and account URL it passes on.
    /// </summary>
    Task<DeployLacRulesCommandResponse> ProcessDeployCommand(DeployLacRulesCommand command, List<Country> countries, string userId, string password, string accountUrl, List<string> whiteListedTenants);
}
