/*
 * Reads one LDAP attribute's values either as strings or as raw byte arrays.
 */
namespace BravaTia.Ldap.Models.Interface
{
    public interface ILdapAttribute
    {        
        string[] GetStringValues();
        byte[][] GetByteArrays();
    }
}
