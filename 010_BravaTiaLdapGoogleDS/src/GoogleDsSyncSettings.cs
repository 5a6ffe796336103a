/*
 * Google-specific directory sync settings, adding nothing to DirectorySyncSettings.
 */
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.GoogleDS
{
    public class GoogleDsSyncSettings : DirectorySyncSettings
    {
    }
}
