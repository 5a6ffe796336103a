/*
 * Records one license denial: the application, name, license type, time and a notify flag.
 */
using BravaTia.Shared.Public.Enums;

namespace BravaTia.Shared.Models;

public class UserDenialsModel
{
    public string Application { get; set; }
    public string Name { get; set; }
    public LicenseTypes LicenseType { get; set; }
    public DateTime DenialTime { get; set; }
    public bool Notify { get; set; }
}
