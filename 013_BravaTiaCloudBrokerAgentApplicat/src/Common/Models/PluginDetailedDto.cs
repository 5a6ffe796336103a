/*
 * Describes one plugin: name, key and URL; LAC, local storage, account URL, SSO, release and
 * credential-store flags; an SSO string; sample-rate options; and an SSO dropdown model.
 * Everything is set through one constructor, and every property keeps a public setter for later
 * changes. PluginRecordDto derives from this class and forwards its shared arguments here.
 */
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models;

public class PluginDetailedDto
{
    /// <summary>
    /// The parameter order differs from the property layout, since pluginurl is tenth but assigned
    /// first. Callers passing arguments by position must therefore follow this signature, where
    /// isaccounturl fills IsAccountUrl and sso fills SSO.
    /// </summary>
    public PluginDetailedDto(string pluginName, string pluginKey,
        bool? lACEnabled, bool LACAvailable,
        bool LocalStorageAvailable, bool LocalStorageEnabled,
        bool isaccounturl, bool ssoAvailable, string sso, string pluginurl, bool isrelease, bool iscredentialstore,
        SampleRateOptions SampleRateOptions, SSODorpDownDto sSODorpDownDto)
    {
        PluginUrl = pluginurl;
        PluginName = pluginName;
        PluginKey = pluginKey;
        LACEnabled = lACEnabled;
        this.LACAvailable = LACAvailable;
        this.LocalStorageAvailable = LocalStorageAvailable;
        IsAccountUrl = isaccounturl;
        this.LocalStorageEnabled = LocalStorageEnabled;
        this.SampleRateOptions = SampleRateOptions;
        IsRelease = isrelease;
        IsCredentialStore = iscredentialstore;
        SSOAvailable = ssoAvailable;
        SSO = sso;
        SSODorpDownDto = sSODorpDownDto;
    }

    public string PluginUrl { get; set; }
    public string PluginName { get; set; }
    public string PluginKey { get; set; }

    /// <summary>
    /// Only LACEnabled is nullable, so null stays distinct from false here, while LACAvailable is
    /// always true or false.
    /// </summary>
    public bool? LACEnabled { get; set; }
    public bool LACAvailable { get; set; }

    public bool LocalStorageAvailable { get; set; }

    public bool IsAccountUrl { get; set; }
    public bool LocalStorageEnabled { get; set; }
    public SampleRateOptions SampleRateOptions { get; set; }

    public bool IsRelease { get; set; }
    public bool IsCredentialStore { get; set; }

    public bool SSOAvailable { get; set; }

    public string SSO { get; set; }

    public SSODorpDownDto SSODorpDownDto { get; set; }
}
