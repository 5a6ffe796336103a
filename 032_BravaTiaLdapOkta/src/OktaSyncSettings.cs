/*
 * Okta sync settings type adding nothing to DirectorySyncSettings; OktaLdapService uses one as
 * SyncSettings.
 */
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Okta
{
    public class OktaSyncSettings : DirectorySyncSettings
    {
    }
}
