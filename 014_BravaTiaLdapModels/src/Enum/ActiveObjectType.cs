/*
 * Users and Computers, with singular aliases that share their values 0 and 1.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum ActiveObjectType
    {
        Users = 0,
        Computers = 1,
        User = Users,
        Computer = Computers
    }
}
