/*
 * Read-only view of a directory entry: its path, name, schema class and optional GUID, a schema
 * check, and attribute values looked up by name.
 */
using System;

namespace BravaTia.Ldap.Models.Interface
{
    public interface ILdapData
    {
        string Path { get; }
        string Name { get; }
        string SchemaClass { get; }        
        bool IsSchema(string schemaName);
        string[] GetValues(string name);
        Guid? Guid { get; }
        
    }
}
