using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Nis
{
    public class NisSyncSettings : DirectorySyncSettings
    {
    }
}
