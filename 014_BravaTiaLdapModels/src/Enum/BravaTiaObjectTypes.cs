/*
 * Implicit values run from 0 for User to 4 for MicrosoftUser; UserGroup aliases Group, which is 1.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum BravaTiaObjectTypes
    {
        User,
        Group,
        Computer,
        Project,
        MicrosoftUser,
        UserGroup = Group
    }
}
