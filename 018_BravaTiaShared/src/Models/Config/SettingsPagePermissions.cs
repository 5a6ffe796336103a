/*
 * Read-only flag deciding whether the settings page is shown.
 */
namespace BravaTia.Shared.Models.Config;

public class SettingsPagePermissions(bool showSettingsPage)
{
    public bool ShowSettingsPage { get; } = showSettingsPage;
}
