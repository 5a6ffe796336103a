/*
 * An empty marker attribute. LdapDomain, SyncScanResult and LdapAgentConfig carry it alongside
 * Serializable.
 */
using System;

namespace BravaTia.Ldap.Models.Attributes
{
    public class AllowedBinaryDeserializationAttribute : Attribute
    {
    }
}
