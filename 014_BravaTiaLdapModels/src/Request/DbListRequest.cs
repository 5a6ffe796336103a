/*
 * Adds two flags to the service database settings it inherits, and both flags default to false.
 */
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;

namespace BravaTia.Ldap.Models.Request
{
    public class DbListRequest : LdapServiceDbConfigDto
    {
        public bool GetListForUpgrade { get; set; } = false;
        public bool GetOnlyCloudDbs { get; set; } = false;

        public DbListRequest()
        {
        }

        /// <summary>
        /// Hands config to the base constructor first, then sets the two flags from the arguments.
        /// </summary>
        public DbListRequest(bool getListForUpgrade, bool getOnlyCloudDbs, LdapServiceConfig config) : base(config)
        {
            GetListForUpgrade = getListForUpgrade;
            GetOnlyCloudDbs = getOnlyCloudDbs;
        }
    }
}
