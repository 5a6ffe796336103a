/*
 * ErrorResponse carrying SameGuid and NeedMigration flags.
 */
namespace BravaTia.Ldap.Models.Response
{
    public class JalderenTestConnectionResponse : ErrorResponse
    {
        public bool SameGuid { get; set; }

        public bool NeedMigration { get; set; }
    }
}
