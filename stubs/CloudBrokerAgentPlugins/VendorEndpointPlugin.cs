// Stands in for the vendors' SaaS plug-ins (browser scrapers of the vendor portals), which are not
// part of the code base and whose portals cannot be reached here. This plug-in reads the vendor's
// licences (with their users), tenants and AI usage as JSON from the credential's endpoint and computes
// every answer the agent asks for from them; LAC rules are posted back to the same endpoint.
using System.Net.Http.Headers;
using System.Text;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Models;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Exceptions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;
using Newtonsoft.Json;
using DeployLacRulesCommand = BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.DeployLacRulesCommand;
using DeployLacRulesCommandResponse = BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse.DeployLacRulesCommandResponse;

namespace BravaTia.CloudBrokerAgent.Plugins.Plugins;

/// <summary>A licence as the vendor endpoint lists it.</summary>
public class VendorLicense
{
    public string Name { get; set; }
    public string Version { get; set; }
    public int Total { get; set; }
    public DateTime? ExpirationDate { get; set; }
    /// <summary>Tenant as "contextId-Alias"; empty for a single-tenant vendor.</summary>
    public string Tenant { get; set; } = string.Empty;
    public List<UserPlugin> Users { get; set; } = [];
}

public class VendorEndpointPlugin : IPlugin
{
    private static readonly HttpClient HttpClient = new();
    private readonly VendorEndpointCredential _credential;
    private readonly string _vendor;
    private readonly LmType _lmType;
    private readonly bool _customAnalysis;
    private readonly bool _externalUserData;
    private readonly bool _dbQuery;

    public VendorEndpointPlugin(VendorEndpointCredential credential, string vendor, LmType lmType,
        bool customAnalysis = false, bool externalUserData = false, bool dbQuery = false)
    {
        _credential = credential;
        _vendor = vendor;
        _lmType = lmType;
        _customAnalysis = customAnalysis;
        _externalUserData = externalUserData;
        _dbQuery = dbQuery;
    }

    public bool EnableDebug { get; set; }
    public bool HasUsages => true;
    public bool IsExternalUserDataApplicable() => _externalUserData;
    public bool IsDBQueryApplicable() => _dbQuery;
    public bool IsCustomAnalysisDataAsync() => _customAnalysis;
    public LmType GetLmType() => _lmType;
    public string GetVendor() => _vendor;

    public async Task CheckConnectionAsync(string verificationCode)
    {
        using var response = await SendAsync(HttpMethod.Get, $"check?code={Uri.EscapeDataString(verificationCode ?? string.Empty)}", null, "", "");
        if (!response.IsSuccessStatusCode)
        {
            throw new PluginException($"{_vendor} refused the connection: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        }
    }

    public Task<Server> GetServerAsync()
    {
        var url = new Uri(_credential.EndpointUrl);
        return Task.FromResult(new Server
        {
            Name = url.Host,
            Port = url.Port,
            PluginName = _credential.PluginType.GetPluginName(),
            LmType = _lmType
        });
    }

    public async Task<List<string>> GetContextIdAndAliases(string userId, string password, string sso)
        => await GetAsync<List<string>>("tenants", userId, password);

    public async Task<CustomAnalysisResult> GetCustomAnalysisDataAsync(bool verbose = false, string userId = "", string password = "", string sso = "", List<string> whiteListedTenants = null)
    {
        try
        {
            var features = ToFeatures(await ReadLicensesAsync(userId, password, whiteListedTenants));
            return new CustomAnalysisResult { IsSuccessful = true, Result = JsonConvert.SerializeObject(features) };
        }
        catch (Exception ex) when (ex is HttpRequestException or PluginException or JsonException)
        {
            return new CustomAnalysisResult { IsSuccessful = false, Result = ex.Message };
        }
    }

    public async Task<(CustomAnalysisResult, string)> GetCustomAnalysisUsageReportDataAsync(bool verbose, string userId, string password, string sso, List<string> whiteListedTenants)
    {
        var result = await GetCustomAnalysisDataAsync(verbose, userId, password, sso, whiteListedTenants);
        return (result, result.IsSuccessful ? UsageReport(JsonConvert.DeserializeObject<List<Feature>>(result.Result)) : string.Empty);
    }

    public async Task<(CustomAnalysisResult, (List<object> Datalmutil, List<string> numEvents))> GetCustomAnalysisWithLACDataAsync(bool verbose, string userId, string password, string sso, List<string> whiteListedTenants)
    {
        var (result, lac, _) = await GetCustomAnalysisWithLACandUsageReportDataAsync(verbose, userId, password, sso, whiteListedTenants);
        return (result, lac);
    }

    public async Task<(CustomAnalysisResult, (List<object> Datalmutil, List<string> numEvents), string)> GetCustomAnalysisWithLACandUsageReportDataAsync(bool verbose, string userId, string password, string sso, List<string> whiteListedTenants)
    {
        try
        {
            var licenses = await ReadLicensesAsync(userId, password, whiteListedTenants);
            var features = ToFeatures(licenses);
            return (new CustomAnalysisResult { IsSuccessful = true, Result = JsonConvert.SerializeObject(features) }, LacData(licenses), UsageReport(features));
        }
        catch (Exception ex) when (ex is HttpRequestException or PluginException or JsonException)
        {
            return (new CustomAnalysisResult { IsSuccessful = false, Result = ex.Message }, (null, []), string.Empty);
        }
    }

    public async Task<List<Feature>> GetFeaturesAsync(bool verbose = false, string userId = "", string password = "", string accountUrl = "")
        => ToFeatures(await ReadLicensesAsync(userId, password, null));

    public async Task<(List<Feature>, (List<object> lacData, List<string> expirationData))> GetFeaturesWithLACDataAsync(bool verbose, string userId, string password, string accountUrl)
    {
        var licenses = await ReadLicensesAsync(userId, password, null);
        return (ToFeatures(licenses), (LacData(licenses).Datalmutil, licenses.Select(x => x.ExpirationDate?.ToString("o") ?? string.Empty).ToList()));
    }

    /// <summary>
    /// Only users who took a licence since the last sync are reported as allocations.
    /// </summary>
    public async Task<(List<Feature>, (List<object> lacData, List<string> expirationData))> GetFeaturesWithLACDataIncludingDateTimeAsync(bool verbose, DateTime? lastSync)
    {
        var (features, lacData) = await GetFeaturesWithLACDataAsync(verbose, "", "", "");
        features.ForEach(x => x.Allocations.RemoveAll(a => lastSync != null && a.StartTimeUtc < lastSync.Value.ToMilliseconds()));
        return (features, lacData);
    }

    public async Task<(List<object> Datalmutil, List<string> numEvents)> GetLacMessage(string userId, string password, string sso)
        => LacData(await ReadLicensesAsync(userId, password, null));

    public async Task<List<License>> GetLicensesAsync()
        => (await ReadLicensesAsync("", "", null)).Select(x => new License
        {
            Name = x.Name, Version = x.Version, LicensePath = x.Name, Total = x.Total,
            InUse = x.Users.Sum(u => u.NumberOfLicenses), ExpirationDate = x.ExpirationDate
        }).ToList();

    public async Task<List<UserPlugin>> GetUsersAsync(string license)
        => (await ReadLicensesAsync("", "", null)).Where(x => x.Name == license).SelectMany(x => x.Users).ToList();

    public Task<DeployLacRulesCommandResponse> ProcessDeployCommand(DeployLacRulesCommand command, List<Country> countries, List<string> whiteListedTenants)
        => ProcessDeployCommand(command, countries, "", "", "", whiteListedTenants);

    /// <summary>
    /// Posts the command's rules to the vendor endpoint; the vendor's refusal comes back as Error.
    /// </summary>
    public async Task<DeployLacRulesCommandResponse> ProcessDeployCommand(DeployLacRulesCommand command, List<Country> countries, string userId, string password, string accountUrl, List<string> whiteListedTenants)
    {
        // The command comes in through System.Text.Json, so its Data goes out the same way.
        var body = System.Text.Json.JsonSerializer.Serialize(new { command.Id, command.Vendor, command.Data, Tenants = whiteListedTenants, Countries = countries?.Count ?? 0 });
        using var response = await SendAsync(HttpMethod.Post, "lac", body, userId, password);
        var message = await response.Content.ReadAsStringAsync();
        return new DeployLacRulesCommandResponse
        {
            Id = command.Id,
            Vendor = command.Vendor,
            Status = response.IsSuccessStatusCode ? BrokerCommandResultStatus.OK : BrokerCommandResultStatus.Error,
            Message = response.IsSuccessStatusCode ? $"LAC rules deployed to {_vendor}." : message
        };
    }

    protected async Task<T> GetAsync<T>(string path, string userId, string password)
    {
        using var response = await SendAsync(HttpMethod.Get, path, null, userId, password);
        var body = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            throw new PluginException($"{_vendor} answered {(int)response.StatusCode}: {body}");
        }

        return JsonConvert.DeserializeObject<T>(body);
    }

    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, string body, string userId, string password)
    {
        var request = new HttpRequestMessage(method, $"{_credential.EndpointUrl.TrimEnd('/')}/{path}");
        var user = string.IsNullOrEmpty(userId) ? _credential.UserName : userId;
        if (!string.IsNullOrEmpty(user))
        {
            var secret = string.IsNullOrEmpty(userId) ? _credential.Password : password;
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{secret}")));
        }

        if (body != null)
        {
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
        }

        return await HttpClient.SendAsync(request);
    }

    /// <summary>
    /// The vendor's licences, only those of the allow-listed tenants (by context id) when a list is given.
    /// </summary>
    private async Task<List<VendorLicense>> ReadLicensesAsync(string userId, string password, List<string> whiteListedTenants)
    {
        var licenses = await GetAsync<List<VendorLicense>>("licenses", userId, password) ?? [];
        return whiteListedTenants == null
            ? licenses
            : licenses.Where(x => whiteListedTenants.Contains(x.Tenant.Split('-')[0])).ToList();
    }

    private static List<Feature> ToFeatures(List<VendorLicense> licenses) => licenses.Select(x => new Feature
    {
        Name = x.Name,
        Version = x.Version,
        Total = x.Total,
        ExpirationDate = x.ExpirationDate,
        InUse = x.Users.Sum(u => u.NumberOfLicenses),
        Usages = x.Users.Select(u => new Usage { Username = u.Username, Workstation = u.Workstation, NumberOfLicenses = u.NumberOfLicenses, CreatedAt = u.CreatedAt }).ToList(),
        Allocations = x.Users.Select(u => new Allocation { Name = u.Username, NumberOfLics = u.NumberOfLicenses, StartTimeUtc = u.CreatedAt.ToMilliseconds(), WorkStation = u.Workstation }).ToList()
    }).ToList();

    /// <summary>
    /// One LAC entry per licence (its users), labelled with the licence's tenant.
    /// </summary>
    private static (List<object> Datalmutil, List<string> numEvents) LacData(List<VendorLicense> licenses)
        => (licenses.Select(x => (object)new { Feature = x.Name, x.Total, Users = x.Users.Select(u => u.Username).ToList() }).ToList(),
            licenses.Select(x => x.Tenant).ToList());

    private static string UsageReport(List<Feature> features)
        => features.Count == 0 ? string.Empty : JsonConvert.SerializeObject(features.SelectMany(f => f.Usages.Select(u => new { Feature = f.Name, u.Username, u.NumberOfLicenses, u.CreatedAt })));
}
