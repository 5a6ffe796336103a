/*
 * BaseResponse reporting a DataBaseType and whether a migration is required.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Response
{
    public class CheckLdapServiceMigrationResponse : BaseResponse
    {
        public DataBaseType DbType { get; set; }

        public bool RequiredMigration { get; set; }
    }
}
