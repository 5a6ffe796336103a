/*
 * Holds a directory object in memory with two case-insensitive maps: Attributes of ILdapAttribute
 * wrappers and Properties of string arrays. SchemaClass, Guid, IsSchema and GetValues all read
 * Properties, while GetAttribute reads Attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Models.LdapModels
{
    public class LdapElement : ILdapObject
    {
        private IDictionary<string, ILdapAttribute> _properties;
        private IDictionary<string, string[]> _propertiesDe;
        private List<LdapElement> _groups;
        private string _dn;
        private const string ObjectClass = "objectClass";

        public string Url { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Takes the last objectClass value, so top, person, user gives user. No values give an
        /// empty string.
        /// </summary>
        public string SchemaClass => GetValues(ObjectClass).LastOrDefault() ?? string.Empty;

        /// <summary>
        /// Returns the first objectGUID value that parses as a Guid, or null when none does.
        /// </summary>
        public Guid? Guid => GetValues("objectGUID").Where(v => System.Guid.TryParse(v, out _)).Select(v => (System.Guid?)System.Guid.Parse(v)).FirstOrDefault();

        public string Dn
        {
            get
            {
                // Until a DN is set, or after it is set to null or empty, Path is used instead and
                // cached on the first read.
                if (string.IsNullOrEmpty(_dn))
                {
                    _dn = Path;
                }
                return _dn;
            }
            set => _dn = value;
        }

        public int Depth { get; set; }

        public IDictionary<string, ILdapAttribute> Attributes
        {
            // Created lazily with case-insensitive keys. A dictionary assigned through the setter
            // keeps its own comparer.
            get => _properties ?? (_properties = new Dictionary<string, ILdapAttribute>(StringComparer.OrdinalIgnoreCase));
            set => _properties = value;
        }
        
        public ILdapAttribute GetAttribute(string name)
        {
            return !this.Attributes.TryGetValue(name, out var ldapAttribute) ? null : ldapAttribute;
        }

        public IDictionary<string, string[]> Properties
        {
            get => _propertiesDe ?? (_propertiesDe = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase));
            set => _propertiesDe = value;
        }

        public bool IsSchema(string schemaName) => this.GetValues(ObjectClass).Contains(schemaName, StringComparer.OrdinalIgnoreCase);
        
        public string[] GetValues(string name)
        {
            return !Properties.TryGetValue(name, out var result) ? new string[0] : result;
        }

        public LdapElement Clone()
        {
            // Makes a shallow copy: the clone shares the Attributes and Properties instances and
            // any group list that was assigned. Changes to them show in both elements.
            return new LdapElement
            {
                Groups = Groups,
                Depth = Depth,
                Dn = Dn,
                Attributes = Attributes,
                Url = Url,
                Path = Path,
                Name = Name,
                Properties = Properties
            };
        }

        public List<LdapElement> Groups
        {
            // When no list has been assigned, each read returns a new empty list that is not
            // stored, so items added to it are lost. Assign a list before adding groups.
            get => _groups ?? new List<LdapElement>(0);
            set => _groups = value;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // Each group renders through this same method, so nested groups appear nested in the
            // output.
            sb.Append("Path:" + Dn + "; groups:(" + string.Join(",", Groups) + ")");
            return sb.ToString();
        }

    }
}
