/*
 * Extension methods on Novell LdapEntry that turn its attribute set into a case-insensitive
 * dictionary of ILdapAttribute wrappers and use it to read objectClass, namingContexts and
 * supportedControl values. IsSchema, GetNamingContext and GetSupportedControls all go through
 * GetAttributes. GetRid decodes the binary objectSid instead.
 */
using Novell.Directory.Ldap;
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using LdapAttribute = BravaTia.Ldap.Models.LdapModels.LdapAttribute;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.Ldap.LdapConnector.Access.Ext;

public static class LdapEntryExt
{
    public static IDictionary<string, ILdapAttribute> GetAttributes(this LdapEntry entry)
    {
        var ldapAttributes = entry.GetAttributeSet();
        // Ignores case so later lookups such as "ObjectClass" match the server's "objectClass"; if
        // two names collide, the later one overwrites the earlier.
        var map = new Dictionary<string, ILdapAttribute>(StringComparer.OrdinalIgnoreCase);
        foreach (var attr in ldapAttributes)
        {
            map[attr.Name] = new LdapAttribute(attr);
        }

        return map;
    }

    public static string GetRid(this LdapEntry directoryEntry)
    {
        var memberSid = directoryEntry.GetAttribute("objectSid");
        // An entry without objectSid yields null, but one whose attribute has no byte value yields
        // an empty string.
        if (memberSid == null) return null;
        var array = memberSid.ByteValue?.ToArray();
        if (array == null) return string.Empty;
        // The SID bytes are parsed from offset 0 and then passed to GetObjectRid.
        return new System.Security.Principal.SecurityIdentifier(array, 0).GetObjectRid();
    }

    public static bool IsSchema(this LdapEntry directoryEntry, string objectClass)
    {
        var attributes = directoryEntry.GetAttributes();
        var objectClassAttribute = attributes.GetValueOrDefault("ObjectClass", null);

        if (objectClassAttribute == null) return false;
        return objectClassAttribute.GetStringValues().Any((v) => v.EqualsIgnoringCase(objectClass));
    }

    public static IEnumerable<string> GetNamingContext(this LdapEntry entry)
    {
        var namingContexts = (entry?.GetAttributes())?.GetValueOrDefault("namingContexts", null)?.GetStringValues();
        // A null entry or a missing attribute gives one empty string, so callers' FirstOrDefault
        // produces "" rather than null.
        return namingContexts ?? new[] { string.Empty };
    }

    public static IEnumerable<string> GetSupportedControls(this LdapEntry entry)
    {
        var controls = (entry?.GetAttributes())?.GetValueOrDefault("supportedControl", null);
        return controls?.GetStringValues();
    }
}
