/*
 * Kinds of directory change request, numbered from 1: add, delete and update.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum DirectoryRequestType
    {
        Add = 1,
        Delete = 2,
        Update = 3
    }
}
