/*
 * Lists schema class names grouped as user, group and computer kinds of directory entry.
 */
namespace BravaTia.Ldap.LdapConnector.Access;

public static class ObjectClass
{
    public static readonly string[] User = ["user", "organizationalPerson", "inetOrgPerson", "person"];

    public static readonly string[] Group = ["group", "groupOfUniqueNames", "groupOfNames"];

    public static readonly string[] Computer = ["computer", "device"];
}
