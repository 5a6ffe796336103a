/*
 * Subclass of DirectorySyncSettings that adds nothing; its constructor is empty.
 */
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.LdapConnector;

public class NovellDirectorySyncSettings : DirectorySyncSettings
{
    public NovellDirectorySyncSettings()
    {
    }
}
