/*
 * Same members as ILdapData, plus a settable Dn and GetAttribute, which returns a whole attribute
 * so its values can be read as strings or as raw bytes.
 */
using System;

namespace BravaTia.Ldap.Models.Interface
{
    public interface ILdapObject
    {
        string Dn { get; set; }
        ILdapAttribute GetAttribute(string name);
        string Path { get; }
        string Name { get; }
        string SchemaClass { get; }        
        bool IsSchema(string schemaName);
        string[] GetValues(string name);
        Guid? Guid { get; }
        
    }
}
