/*
 * Declares a public class in this namespace that has no members.
 */
namespace BravaTia.Ldap.DbTools
{
    public class LdapDbTransferService
    {

    }
}
