/*
 * Lets a caller set the LdapCommonSyncType that an implementation uses.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Interface
{
    public interface IBaseLdapServiceImplementation
    {
        void SetSyncType(LdapCommonSyncType syncType);
    }
}
