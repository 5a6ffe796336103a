/*
 * Sync settings for this directory source, which report organizational units as the entity type
 * used for organization units.
 */
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.AzureAd
{
    public class AzureAdSyncSettings : DirectorySyncSettings
    {
        public override LdapEntityType OrganizationUnitLdapEntityType => LdapEntityType.OrganizationalUnit;
    }
}
