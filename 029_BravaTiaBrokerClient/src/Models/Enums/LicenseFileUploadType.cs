/*
 * How a license file upload takes effect; None is 0, the default, and no converter attribute is
 * attached here.
 */
using System.ComponentModel;

namespace BravaTia.BrokerClient.Models.Enums;

public enum LicenseFileUploadType
{
    [Description("None")]
    None,

    [Description("ReRead")]
    ReRead,

    [Description("Restart")]
    Restart

}
