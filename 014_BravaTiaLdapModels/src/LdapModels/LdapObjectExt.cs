/*
 * Extension methods that read attributes from directory entries of several server kinds and turn
 * them into what the sync needs: strings, SIDs, group lists, a property dictionary and an entity
 * type. Active Directory entries are mostly read through GetValues, and other kinds through
 * GetAttribute. IsSchemaEntry chooses a class test from the sync definition's server type.
 * GetLdapEntityType chains many of those tests so that the first match decides the type, and it
 * can return null for entries that should be skipped. The "Nov" variants read raw attributes
 * (binary SIDs, Dn) where the plain ones use GetValues and Path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Security.Principal;
using System.Text.RegularExpressions;
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Models.LdapModels
{
    public static class LdapObjectExt
    {
        /// <summary>
        /// Returns the last value of a multi-valued attribute, or null when the entry is null or
        /// the attribute has no values.
        /// </summary>
        public static string GetValue(this ILdapObject entry, string name)
        {
            if (entry == null) return null;
            return entry.GetValues(name).LastOrDefault();
        }

        /// <summary>
        /// Turns Path into a DN by stripping '/' from both ends; a null entry or Path gives null.
        /// </summary>
        public static string GetDn(this ILdapObject ldapData)
        {
            if (ldapData == null) return null;
            return ldapData.Path?.Trim('/');
        }

        /// <summary>
        /// Parses the attribute's string SID form. A missing attribute becomes an empty string, and
        /// that or any other value the constructor rejects returns null instead of throwing.
        /// </summary>
        public static SecurityIdentifier GetSidValue(this ILdapObject entry, string name)
        {
            var value = entry.GetValue(name) ?? string.Empty;
            try
            {
                return new SecurityIdentifier(value);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads memberof through GetValues, unlike GetAdGroups, which reads it through
        /// GetAttribute.
        /// </summary>
        public static string[] GetGroups(this ILdapObject entry)
        {
            return entry.GetValues("memberof");
        }

        /// <summary>
        /// Builds the primary group SID from the domain part of the entry's own SID plus
        /// primaryGroupID as the last part, e.g. objectSid S-1-5-21-1-2-3-1105 with primaryGroupID
        /// 513 gives S-1-5-21-1-2-3-513. A missing SID, a SID with no account domain, or a missing
        /// RID (leaving a trailing dash) ends in null.
        /// </summary>
        public static SecurityIdentifier TryGetPrimaryGroup(this ILdapObject entry)
        {
            try
            {
                var sid = entry.GetSidValue("objectSid");
                var primary = entry.GetValue("primaryGroupID") ?? string.Empty;
                return (sid != null) ? new SecurityIdentifier(sid.AccountDomainSid + "-" + primary) : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Collects the attributes to sync into a case-insensitive dictionary. Custom mappings
        /// rename a source attribute to a target key. Example: PropertiesToSync [mail] and mapping
        /// {extensionAttribute1: costCenter}, with extensionAttribute1 = " CC42 ", give {mail: ...,
        /// costCenter: CC42}. syncSettings must not be null, although its mapping dictionary may
        /// be.
        /// </summary>
        public static Dictionary<string, string> GetUserProperties(this ILdapObject entry, SyncDef syncDef, DirectorySyncSettings syncSettings)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            var mappingDictionary = syncSettings.CustomAttributeMappings;

            // Mapping source names are walked along with PropertiesToSync so that mapped
            // attributes are read even when they are not listed there. Distinct is case-sensitive
            // while the result dictionary is not.
            foreach (var attributeName in syncDef.PropertiesToSync.Concat(mappingDictionary?.Keys?.ToArray() ?? new string[0]).Distinct())
            {
                // A name that is some mapping's target is skipped, so a source attribute is never
                // also stored under the target's own name.
                if (mappingDictionary==null || !mappingDictionary.ContainsValue(attributeName))
                {
                    string val = "";

                    if (syncDef.Domain.Type == LdapServerType.ActiveDirectory)
                    {
                        // Multi-valued attributes are joined with single spaces, e.g. two values
                        // "a" and "b" give "a b".
                        val = string.Join(" ", entry.GetValues(attributeName));
                    }
                    else
                    {
                        val = string.Join(" ", entry.GetAttribute(attributeName)?.GetStringValues() ??
                                               new string[] { });
                    }

                    if (!string.IsNullOrEmpty(val))
                    {
                        val = val.Trim();
                        // Removes the Unicode record and unit separator control characters
                        // (U+001E, U+001F) from the value.
                        val = Regex.Replace(val, "[\u001E-\u001F]", string.Empty);

                        if (mappingDictionary != null && mappingDictionary.ContainsKey(attributeName))
                        {
                            mappingDictionary.TryGetValue(attributeName, out var mapped);
                            // A mapping with an empty target drops the attribute entirely.
                            if (!mapped.IsNullOrEmpty())
                            {
                                // Add throws if the same key arrives twice, e.g. two sources
                                // mapped to one target or two names that differ only in case.
                                result.Add(mapped, val);
                            }
                        }
                        else
                        {
                            result.Add(attributeName, val);
                        }
                    }
                }
            
            }
            return result;
        }

        

        #region Default LDAP
        /// <summary>
        /// Only User and Computer count as leaves; every other type, groups and domainDNS included,
        /// counts as a container.
        /// </summary>
        public static bool IsContainer(this LdapEntityType entityType)
        {
            return (entityType != LdapEntityType.User && entityType != LdapEntityType.Computer);
        }

        public static string GetSchema(this ILdapObject entry)
        {
            var attribute = entry.GetAttribute("ObjectClass");
            // Returns the single ObjectClass value that GetStringValue picks, or null without that
            // attribute.
            return attribute?.GetStringValue();
        }

        /// <summary>
        /// Returns every ObjectClass value, or an empty sequence so that callers can enumerate
        /// without a null check.
        /// </summary>
        public static IEnumerable<string> GetSchemas(this ILdapObject entry)
        {
            return entry.GetAttribute("ObjectClass")?.GetStringValues() ?? new string[] {};
        }
        #endregion

        #region LDAP schema detection

        /// <summary>
        /// Tests whether schemaName is among the ObjectClass values, ignoring case; no ObjectClass
        /// means false.
        /// </summary>
        public static bool IsSchemaNov(this ILdapObject entry, string schemaName)
        {
            var attr = entry.GetAttribute("ObjectClass");
            if (attr == null)
                return false;
            return attr.GetStringValues().Contains(schemaName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same test as IsSchemaNov, but on the ODataType attribute.
        /// </summary>
        public static bool IsSchemaAzure(this ILdapObject entry, string schemaName)
        {
            var attr = entry.GetAttribute("ODataType");
            if (attr == null)
                return false;
            return attr.GetStringValues().Contains(schemaName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same test as IsSchemaNov, but on the kind attribute.
        /// </summary>
        public static bool IsSchemaGoogle(this ILdapObject entry, string schemaName)
        {
            var attr = entry.GetAttribute("kind");
            if (attr == null)
                return false;
            return attr.GetStringValues().Contains(schemaName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Classifies entries only by a case-sensitive Dn prefix: "group" matches groups/... and
        /// "user" matches users/...; every other schemaName gives false. Dn must not be null.
        /// </summary>
        public static bool IsSchemaOkta(this ILdapObject entry, string schemaName)
        {
            if (schemaName == "group" && entry.Dn.StartsWith("groups/"))
            {
                return true;
            }

            if (schemaName == "user" && entry.Dn.StartsWith("users/"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as IsSchemaOkta, written as a pattern switch.
        /// </summary>
        public static bool IsSchemaNis(this ILdapObject entry, string schemaName)
        {
            switch (schemaName)
            {
                case "group" when entry.Dn.StartsWith("groups/"):
                case "user" when entry.Dn.StartsWith("users/"):
                    {
                        return true;
                    }
            }

            return false;
        }

        public static bool IsSchemaEntry(this ILdapObject entry, string schemaName, SyncDef syncDef)
        {
            // A null server type and any type not listed fall back to the ObjectClass test.
            switch (syncDef.Domain.Type)
            {
                case null:
                    {
                        return entry.IsSchemaNov(schemaName);
                    }
                case LdapServerType.ActiveDirectory:
                    {
                        return entry.IsSchema(schemaName);
                    }
                case LdapServerType.AzureAd:
                    {
                        return entry.IsSchemaAzure(schemaName);
                    }
                case LdapServerType.GoogleCds:
                    {
                        return entry.IsSchemaGoogle(schemaName);
                    }
                case LdapServerType.Okta:
                    {
                        return entry.IsSchemaOkta(schemaName);
                    }
                case LdapServerType.Nis:
                    {
                        return entry.IsSchemaNis(schemaName);
                    }
                default:
                    {
                        return entry.IsSchemaNov(schemaName);
                    }
            }
        }


        private static readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Object classes that GetLdapEntityType drops (returns null) instead of treating them as
        /// custom objects or letting "top" turn them into domainDNS. Matching is exact and
        /// case-sensitive via List.Contains.
        /// </summary>
        private static readonly IList<string> KnownUnhandledClassNames = new List<string>
        {
            #region AD classes

            "foreignSecurityPrincipal", //Native 
            "trustedDomain", //Native 
            "mSSMSServerLocatorPoint", // SCCM
            "mSSMSSite",// SCCM
            "mSSMSManagementPoint",// SCCM
            "mSSMSRoamingBoundaryRange",// SCCM
            "rpcContainer", //Native
            "samServer",//Native
            "serviceConnectionPoint",//Native
            "msImaging-PSPs", //Windows Server Deployment
            "groupPolicyContainer", //Native
            "dnsZone", //DNS
            "fileLinkTracking", //Native
            "nTFRSSettings", //Native
            "msDFSR-GlobalSettings", //DFS (Distributed File System)
            "dfsConfiguration", //DFS (Distributed File System)
            "domainPolicy", //Native GPO (kerberosPolicy, systemAccess, attributeSchema, subSchema, leaseSettings)
            "msExchSystemObjectsContainer",//Exchange 
            "lostAndFound", //Native
            "infrastructureUpdate", //Native
            "volume", //Native
            "rIDManager", //Native
            "msWMI-Som", //Windows Server Deployment
            "contact", //Native
            "ipsecNegotiationPolicy", //IPSec
            "ipsecISAKMPPolicy", //IPSec
            "ipsecFilter", //IPSec
            "ipsecNFA", //IPSec
            "ipsecPolicy", //IPSec
            "secret", //Native
            "msDS-App-Configuration", // Microsoft Netlogon
            "msDS-QuotaContainer", //Native
            "msRTCSIP-Service",//Skype for business
            "msDS-PasswordSettingsContainer", //Native
            "msieee80211-Policy", //Native
            "wquinn-Container",//Some stupid container in some people's DC
            "msExchDynamicDistributionList",//Exchange
            "publicFolder", //Exchange
            "device", //MS Device, aad

            #endregion

            #region eDirectory classes

            "msDS-DeviceContainer",//Device
            
            "ncpServer",//‘NetWare eDirectory/OES Server’ ?= AD computer
            "ndsPredicateStats",//for Novell products
            "ldapServer",//‘eDirectory LDAP Server’, node in a right panel
            "ldapGroup",//‘eDirectory LDAP Group’, node in a right panel
            "httpServer",//‘eDirectory HTTP Server’ ?= AD computer
            "sASService",//‘eDirectory Service’, service node in LDAP group, predefined service of tree root
            "nDSPKIKeyMaterial",//‘eDirectory Key Material’, DO NOT CONFUSE WITH ‘Public Key Infrastructure Key Material’
            "snmpGroup",//responsible for SNMP, example - ‘QAS Tools Group’
            "sASSecurity",//Sure add name, security policies (mASVSecurityPolicy, samlTrust, sasPostLoginMethodContainer, sasPostLoginMethod, sasLoginPolicy, sasDefaultLoginPolicy, sasUsernameProfile, sasBluetoothProfile, sasNMASLoginMethodContainer, sasNMASLoginMethod, sasNMASProductOptions, sasAuthorizedLoginSequence), shown in central right panel
            "nDSPKICertificateAuthority",//‘eDirectory CA Object’, shown in central right panel
            "nDSPKISDKeyAccessPartition",//‘eDirectory Key Store’, shown in central right panel
            "nDSPKISDKeyList",//node ‘KMO_...-TREE’ in central right panel
            "mASVSecurityPolicy",//‘Novell NMAS Login Assurance Security Profile’, shown in central right panel
            "sASLoginMethodContainer",//‘NMAS Login Methods Container’ in ‘Security Policies’
            "sASNMASLoginMethod",//node ‘NMAS Simple Password’ on central right panel
            "sASLoginPolicy",//node in central right panel, attr: sazUpdateLocks, sAzOperationScopeAdmin, sAzNameServerHost, sAzOperationRoleAdmin
            "sasPostLoginMethodContainer",//‘Post Login Methods Container’, shown in central right panel
            "ndspkiContainer",//node ‘PKI Keys’, shown in central right panel
            "ndspkiCRLConfiguration",//node ‘CRL Configuration’, on central right panel
            "cRLDistributionPoint",//shown on central right panel, CRL - certificate revocation list
            "ndspkiContainer",//node ‘Public Key Infrastructure Services’, shown in central right panel
            
            "sssServerPolicies",//Novell DNS server

            #endregion            
        };

        ///<summary>Can be null.</summary>
        public static LdapEntityType? GetLdapEntityType(this ILdapObject entry, LdapCommonSyncType ldapSyncType, SyncDef syncDef)
        {
            string groupTypeStr, type = "";
            string schemaClassName;

            // With Azure AD a null entry stands for the directory root. Every other path
            // dereferences entry, so it must not be null there.
            if (syncDef.Domain.Type == LdapServerType.AzureAd && entry == null)
            {
                return LdapEntityType.domainDNS;
            }

            // The AD class name comes from SchemaClass, and for others from ObjectClass; it is
            // used only by the unhandled-class check and the fallbacks at the end.
            if (syncDef.Domain.Type == LdapServerType.ActiveDirectory)
            {
                schemaClassName = entry.SchemaClass;
            }
            else
            {
                schemaClassName = entry.GetSchema();
            }

            #region Country, Organization, OU

            // Checks run in a fixed order and the first match wins, so moving a line changes
            // results for entries that carry several classes (e.g. an entry with both group and
            // user classes is a group).
            if (entry.IsSchemaEntry("Country", syncDef)) return LdapEntityType.OrganizationalUnit;
            if (entry.IsSchemaEntry("Organization", syncDef)) return LdapEntityType.OrganizationalUnit;
            if (entry.IsSchemaEntry("organizationalUnit", syncDef)) return LdapEntityType.OrganizationalUnit;
            if (entry.IsSchemaEntry("admin#directory#orgUnit", syncDef)) return LdapEntityType.OrganizationalUnit;

            #endregion

            if (entry.IsSchemaEntry("microsoft.graph.administrativeUnit", syncDef)) return LdapEntityType.AdministrativeUnit;

            #region CONTAINER, BUILTIN

            if (entry.IsSchemaEntry("container", syncDef)) return LdapEntityType.OrganizationalUnit;
            if (entry.IsSchemaEntry("builtinDomain", syncDef)) return LdapEntityType.OrganizationalUnit;

            #endregion

            #region perhaps independent classes: Group DistributionGroup SecurityGroup Computer User

            // Groups are split by the numeric groupType: only 2, 4 and 8 give DistributionGroup.
            // The listed negative values, any other number, and a missing value all give
            // SecurityGroup, e.g. 8 → DistributionGroup, 32 → SecurityGroup.
            if (entry.IsSchemaEntry("group", syncDef))
            {
                if (syncDef.Domain.Type == LdapServerType.ActiveDirectory)
                {
                    groupTypeStr = entry.GetValues("groupType").FirstOrDefault();
                }
                else
                {
                    groupTypeStr = entry.GetAttribute("groupType")?.GetStringValue();
                }

                if (!string.IsNullOrEmpty(groupTypeStr))
                {
                    // Convert.ToInt32 throws on a non-numeric or out-of-range groupType; that is
                    // not caught here.
                    int groupType = Convert.ToInt32(groupTypeStr);

                    switch (groupType)
                    {
                        case -2147483646:
                        case -2147483644:
                        case -2147483643:
                        case -2147483640:
                        {
                            return LdapEntityType.SecurityGroup;
                        }
                        case 2:
                        case 4:
                        case 8:
                        {
                            return LdapEntityType.DistributionGroup;
                        }
                        default:
                        {
                            return LdapEntityType.SecurityGroup;
                        }
                    }
                }

                return LdapEntityType.SecurityGroup;
            }

            if (entry.IsSchemaEntry("computer", syncDef)) return LdapEntityType.Computer;
            // Because this comes before the unhandled-class check, an entry with class "device"
            // becomes Computer even though "device" is also in KnownUnhandledClassNames.
            if (entry.IsSchemaEntry("device", syncDef)) return LdapEntityType.Computer;
            if (entry.IsSchemaEntry("user", syncDef)) return LdapEntityType.User;


            // type starts as "" so that the Equals calls below work when the entry has no type
            // attribute.
            if (entry.GetAttribute("type") != null)
            {
                type = entry.GetAttribute("type")?.GetStringValue();
            }

            // A Google directory member counts as a user only when its type attribute says "user";
            // an admin#directory#user entry qualifies without it.
            if (entry.IsSchemaEntry("admin#directory#user", syncDef) ||
                (entry.IsSchemaEntry("admin#directory#member", syncDef) &&
                 type.Equals("user", StringComparison.OrdinalIgnoreCase)))
            {
                return LdapEntityType.User;
            }

            if (entry.IsSchemaEntry("organizationalPerson", syncDef)) return LdapEntityType.User;
            if (entry.IsSchemaEntry("inetOrgPerson", syncDef)) return LdapEntityType.User;
            if (entry.IsSchemaEntry("person", syncDef)) return LdapEntityType.User;
            if (entry.IsSchemaEntry("microsoft.graph.user", syncDef)) return LdapEntityType.User;

            if (entry.IsSchemaEntry("groupOfUniqueNames", syncDef)) return LdapEntityType.SecurityGroup;
            if (entry.IsSchemaEntry("groupOfNames", syncDef)) return LdapEntityType.SecurityGroup;

            if (entry.IsSchemaEntry("microsoft.graph.group", syncDef)) return LdapEntityType.SecurityGroup;
            if (entry.IsSchemaEntry("admin#directory#group", syncDef)) return LdapEntityType.SecurityGroup;

            // Google members typed "group" land here, after all user checks have failed.
            if (entry.IsSchemaEntry("admin#directory#member", syncDef) &&
                type.Equals("group", StringComparison.OrdinalIgnoreCase))
            {
                return LdapEntityType.SecurityGroup;
            }

            #endregion

            if (entry.IsSchemaEntry("domainDNS", syncDef)) return LdapEntityType.domainDNS;
            // "top" is on nearly every LDAP object, so any class not matched above ends here as
            // domainDNS, unless one of the entry's classes is a known unhandled one, which the
            // skip below drops.
            var isKnownUnhandled = entry.GetSchemas().Append(schemaClassName).Any(KnownUnhandledClassNames.Contains);
            if (entry.IsSchemaEntry("top", syncDef) && !isKnownUnhandled) return LdapEntityType.domainDNS;

            // Reached only when the entry has no "top" class or one of its classes is known
            // unhandled; an empty class name still maps to domainDNS.
            if (string.IsNullOrEmpty(schemaClassName))
            {
                // no type
                return LdapEntityType.domainDNS;
            }

            // extensibleObject entries are treated as containers, unless the "top" rule above
            // already made them domainDNS.
            if (entry.IsSchemaEntry("extensibleObject", syncDef))
            {
                return LdapEntityType.OrganizationalUnit;
            }


            // A null return means the entry is skipped; callers must handle it.
            if (isKnownUnhandled)
            {
                Log.Debug($"Entry {entry.Name} has SchemaClassName {schemaClassName}, which is known unhandled class names and will be skipped. return NULL");
                return null;
            }

            // With CustomSchemaGroup set, unknown classes become containers instead of being
            // dropped.
            if (ldapSyncType.HasFlag(LdapCommonSyncType.CustomSchemaGroup))
            {
                Log.Debug($"Entry {entry.Name} has SchemaClassName {schemaClassName}, which is unknown to the system and will be considered as custom schema object. return (OrganizationalUnit)");
                return LdapEntityType.OrganizationalUnit;
            }

            Log.Warn($"Entry {entry.Name} has SchemaClassName {schemaClassName}, which is unknown to the system. return NULL");
            return null;
        }
        #endregion

        #region MemberOf

        /// <summary>
        /// Returns memberof values, or an empty array when the attribute is absent.
        /// </summary>
        public static string[] GetAdGroups(this ILdapObject entry)
        {
            return entry.GetAttribute("memberof")?.GetStringValues() ?? new string[] { };
        }

        /// <summary>
        /// eDirectory keeps group membership in groupMembership instead of memberof.
        /// </summary>
        public static string[] GetEDirectoryGroups(this ILdapObject entry)
        {
            return entry.GetAttribute("groupMembership")?.GetStringValues() ?? new string[] { };
        }

        /// <summary>
        /// Every server type except Active Directory reads groupMembership.
        /// </summary>
        public static string[] GetGroupsNov(this ILdapObject entry, LdapServerType serverType)
        {
            switch (serverType)
            {
                case LdapServerType.ActiveDirectory:
                {
                    return entry.GetAdGroups();
                }
                default:
                {
                    return entry.GetEDirectoryGroups();
                }
                
            }
        }


#endregion


        /// <summary>
        /// Retrieves the first string value from the given ldap entry attribute.
        /// </summary>
        /// <param name="entry">ldap object to retrieve from.</param>
        /// <param name="name">attribute name to retrieve</param>
        /// <returns>null or string</returns>
        public static string GetStringValue(this ILdapObject entry, string name)
        {
            if (entry == null) return null;
            // first try get attribute.
            var attr = entry.GetAttribute(name);
            if (attr == null)
                return null;
            // Return the first readable value that was available.
            return attr.GetStringValue();
        }

        /// <summary>
        /// Same construction as TryGetPrimaryGroup, but the SID comes from the binary objectSid and
        /// the RID from GetStringValue; any failure gives null.
        /// </summary>
        public static SecurityIdentifier TryGetPrimaryGroupNov(this ILdapObject entry)
        {
            try
            {
                var sid = entry.GetSidValueNov("objectSid");
                var primary = entry.GetStringValue("primaryGroupID") ?? string.Empty;
                return (sid != null) ? new SecurityIdentifier(sid.AccountDomainSid + "-" + primary) : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Like GetDn, but based on Dn instead of Path.
        /// </summary>
        public static string GetDnNov(this ILdapObject ldapObject)
        {
            if (ldapObject == null) return null;
            return ldapObject.Dn?.Trim('/');
        }

        

        /// <summary>
        /// Reads objectSid as bytes and parses the binary SID from offset 0. A missing attribute or
        /// bytes the constructor rejects give null.
        /// </summary>
        public static SecurityIdentifier GetSidValueNov(this ILdapObject entry, string name)
        {
            var value = entry.GetAttribute(name)?.GetByteArrayValue();
            if (value == null)
                return null;

            try
            {
                return new SecurityIdentifier(value, 0);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Only a null entity or a null or empty Name fails; a name made only of whitespace passes.
        /// </summary>
        public static bool HasValidName(this LdapEntity entity)
        {
            if (entity == null)
                return false;

            return !string.IsNullOrEmpty(entity.Name);
        }
    }
}
