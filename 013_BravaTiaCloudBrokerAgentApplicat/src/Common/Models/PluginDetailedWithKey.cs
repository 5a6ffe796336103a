/*
 * Plugin description that does not derive from PluginDetailedDto. It adds an integer Key and a
 * WhiteListAvailable flag, names the account-URL flag IsAccountUrlStore and has no IsRelease. Its
 * constructor copies every argument into the matching public property.
 */
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models;

public class PluginDetailedWithKey
{
    /// <summary>
    /// Positional order matters: WhiteListAvailable comes before isaccounturlstore, pluginurl
    /// follows sso, and iscredentialstore and key come before the sample-rate options and SSO
    /// dropdown. This order differs from PluginDetailedDto's, so the two constructors cannot share
    /// one argument list.
    /// </summary>
    public PluginDetailedWithKey(string pluginName, string pluginKey,
        bool? lACEnabled, bool LACAvailable,
        bool LocalStorageAvailable, bool LocalStorageEnabled,
        bool WhiteListAvailable, bool isaccounturlstore, bool ssoAvailable, string sso, string pluginurl,
        bool iscredentialstore, int key, SampleRateOptions sampleRateOptions, SSODorpDownDto sSODorpDownDto)
    {
        PluginName = pluginName;
        PluginKey = pluginKey;
        LACEnabled = lACEnabled;
        this.LACAvailable = LACAvailable;
        this.LocalStorageAvailable = LocalStorageAvailable;
        this.WhiteListAvailable = WhiteListAvailable;
        IsAccountUrlStore = isaccounturlstore;
        this.LocalStorageEnabled = LocalStorageEnabled;
        PluginUrl = pluginurl;
        Key = key;
        IsCredentialStore = iscredentialstore;
        SampleRateOptions = sampleRateOptions;
        SSOAvailable = ssoAvailable;
        SSO = sso;
        SSODorpDownDto = sSODorpDownDto;
    }

    public string PluginName { get; set; }
    public string PluginKey { get; set; }

    public bool? LACEnabled { get; set; }
    public bool LACAvailable { get; set; }

    public bool LocalStorageAvailable { get; set; }
    public bool WhiteListAvailable { get; set; }

    public bool IsAccountUrlStore { get; set; }
    public bool LocalStorageEnabled { get; set; }
    public string PluginUrl { get; set; }
    /// <summary>
    /// Key is an integer set only from the constructor's key argument, separate from the string
    /// PluginKey.
    /// </summary>
    public int Key { get; set; }

    public bool IsCredentialStore { get; set; }
    public SampleRateOptions SampleRateOptions { get; set; }

    public bool SSOAvailable { get; set; }
    public string SSO { get; set; }
    public SSODorpDownDto SSODorpDownDto { get; set; }
}
