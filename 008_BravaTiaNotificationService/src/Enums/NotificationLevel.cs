/*
 * Severity tag of a request, serialized by default as its integer, with Warn being 0.
 */
using System.ComponentModel;

namespace BravaTia.NotificationService.Enums;

public enum NotificationLevel
{
    [Description("Warn notification level")]
    Warn,
    [Description("Info notification level")]
    Info,
    [Description("Error notification level")]
    Error,
    [Description("Detailed notification level")]
    Detailed
}
