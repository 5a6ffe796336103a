/*
 * Name and email of one directory entry, plus its BravaTiaObjectTypes kind.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Class
{
    public class DirectoryEntity
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public BravaTiaObjectTypes ObjectType { get; set; }
    }
}
