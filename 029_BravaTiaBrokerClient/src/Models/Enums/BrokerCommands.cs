/*
 * Lists the commands a broker can be sent. Newtonsoft's StringEnumConverter honours EnumMember, so
 * members that have one travel in snake case (DataInquiry becomes "data_inquiry"), and the rest
 * travel under their plain names, such as "Status". System.Text.Json goes through its own
 * underscore-case converter instead, so the two libraries agree only as far as that converter
 * matches these EnumMember values. No member has an explicit number, so the values follow
 * declaration order.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
using BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;

namespace BravaTia.BrokerClient.Models.Enums;

[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
[JsonConverter(typeof(UpperCaseToUnderscoreCaseEnumConverter))]
public enum BrokerCommands
{
    /// <summary>
    /// Unknown is 0, so an unset or default command reads as Unknown.
    /// </summary>
    Unknown,
    Status,
    [EnumMember(Value = "data_inquiry")] DataInquiry,
    Start,
    Stop,
    Reread,
    [EnumMember(Value = "save_option_file")]SaveOptionFile,
    [EnumMember(Value = "reset_license_file")]ResetLicenseFile,
    [EnumMember(Value = "reset_option_file")]ResetOptionFile,
    [EnumMember(Value = "fetch_file")]FetchFile,
    [EnumMember(Value = "remove_license")] RemoveLicense,
    Denial,
    /// <summary>
    /// Because values follow declaration order, inserting a member here would shift the numbers of
    /// every later command, for example SetAllData, which is now 28.
    /// </summary>
    [EnumMember(Value = "remove_few_licenses")] RemoveFewLicenses,
    [EnumMember(Value = "upload_license_file")] UploadLicenseFile,
    [EnumMember(Value = "upload_license_file_reread")] UploadLicenseFileReread,
    [EnumMember(Value = "upload_license_file_restart")] UploadLicenseFileRestart,
    Restart,
    Custom,  
    [EnumMember(Value = "create_allocation")] CreateAllocation,
    [EnumMember(Value = "delete_allocation")] DeleteAllocation,
    Allocations,
    [EnumMember(Value = "update_broker")] UpdateBroker,
    [EnumMember(Value = "stop_transmitting")] StopTransmitting,
    [EnumMember(Value = "check_allocations")] CheckAllocations,
    [EnumMember(Value = "add_asset")] AddAsset,
    [EnumMember(Value = "remove_asset")] RemoveAsset,
    [EnumMember(Value = "enable_option_file")] EnableOptionFile,
    [EnumMember(Value = "stop_watch_option_file")] StopWatchOptionFile,
    [EnumMember(Value = "set_all_data")] SetAllData
}
