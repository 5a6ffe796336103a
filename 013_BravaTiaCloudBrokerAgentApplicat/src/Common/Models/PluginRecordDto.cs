/*
 * Extends PluginDetailedDto through a primary constructor. It adds a display name that includes
 * records, the record count, an integer key, a credential id and a scan status that can be set
 * after construction.
 */
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models;

/// <summary>
/// Only the shared arguments go to the base constructor, in its order. The id parameter becomes
/// CredentialId, and Status stays null until assigned.
/// </summary>
public class PluginRecordDto(
    string pluginName,
    string pluginNameWithRecords,
    string pluginKey,
    int records,
    int key,
    bool? lacEnabled,
    bool lacAvailable,
    bool localStorageAvailable,
    bool localStorageEnabled,
    bool isaccounturl,
    bool sSOAvailable,
    string sSO,
    string pluginurl,
    bool isrelease,
    bool iscredentialstore,
    int id,
    SampleRateOptions sampleRateOptions,
    SSODorpDownDto sSODorpDownDto
)
    : PluginDetailedDto(pluginName, pluginKey, lacEnabled, lacAvailable, localStorageAvailable, localStorageEnabled,
        isaccounturl, sSOAvailable, sSO, pluginurl, isrelease, iscredentialstore, sampleRateOptions, sSODorpDownDto)
{
    public string PluginNameWithRecords { get; init; } = pluginNameWithRecords;
    public int Records { get; init; } = records;


    public int Key { get; init; } = key;


    /// <summary>
    /// CredentialId is filled from the id parameter, not from a parameter of the same name.
    /// </summary>
    public int CredentialId { get; init; } = id;

    public ScanStatusDto Status { get; set; }
}
