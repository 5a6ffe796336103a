/*
 * Holds the handle, feature, display, user, workstation, host, policy and CRC of a license entry,
 * flattened into a string dictionary for command data.
 */
using BravaTia.Shared.Public.Enums;

namespace BravaTia.BrokerClient.Models.Command;

public class LicenseRemoveBrokerCommandData
{
    public string Handle { get; set; }
    
    public string Feature { get; set; }
    
    public string Display { get; set; }
    
    public string UserName { get; set; }
    
    public string Workstation { get; set; }
    
    public string Host { get; set; }
    
    public CheckoutPolicy Policy { get; set; }
    
    public string Crc { get; set; }

    /// <summary>
    /// Keys are the property names and Policy is written as its enum name. A null Host becomes an
    /// empty string, while other null fields stay null.
    /// </summary>
    public Dictionary<string, string> ToDictionary() => new Dictionary<string, string>
    {
        {nameof(Handle), Handle},
        {nameof(Feature), Feature},
        {nameof(Display), Display},
        {nameof(UserName), UserName},
        {nameof(Workstation), Workstation},
        {nameof(Policy), Policy.ToString()},
        {nameof(Crc), Crc},
        {nameof(Host), Host ?? string.Empty}
    };

    /// <summary>
    /// One-line summary where Handle and Feature are bracketed and the other fields are printed
    /// plainly.
    /// </summary>
    public override string ToString() =>
        $"Handle: [{Handle}], Feature: [{Feature}], Policy: {Policy}, UserName: {UserName}, Workstation: {Workstation}, Display: {Display}, Crc: {Crc}, Host: {Host}";
}
