// Stands in for Novell.Directory.Ldap's search results, entries, attributes, constraints and
// controls, filled from System.DirectoryServices.Protocols' responses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Protocols = System.DirectoryServices.Protocols;

namespace Novell.Directory.Ldap
{
    public class LdapSearchResults : IEnumerable<LdapEntry>
    {
        private readonly Queue<object> _items;

        internal LdapSearchResults(IEnumerable<object> items, LdapControl[] responseControls)
        {
            _items = new Queue<object>(items);
            ResponseControls = responseControls;
        }

        public LdapControl[] ResponseControls { get; }

        public bool HasMore() => _items.Count > 0;

        /// <summary>Returns the next entry; a referral or an error of the search is thrown in its turn.</summary>
        public LdapEntry Next()
        {
            if (_items.Count == 0) throw new InvalidOperationException("No more search results");
            var item = _items.Dequeue();
            if (item is LdapException ex) throw ex;
            return (LdapEntry)item;
        }

        public IEnumerator<LdapEntry> GetEnumerator()
        {
            while (HasMore()) yield return Next();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LdapEntry
    {
        private readonly LdapAttributeSet _attributes = new LdapAttributeSet();

        internal LdapEntry(Protocols.SearchResultEntry entry)
        {
            Dn = entry.DistinguishedName;
            foreach (Protocols.DirectoryAttribute attribute in entry.Attributes.Values)
            {
                _attributes.Add(new LdapAttribute(attribute.Name,
                    attribute.GetValues(typeof(byte[])).Cast<byte[]>().ToArray()));
            }
        }

        public string Dn { get; }

        public LdapAttributeSet GetAttributeSet() => _attributes;

        public LdapAttribute GetAttribute(string attrName) =>
            _attributes.FirstOrDefault(a => string.Equals(a.Name, attrName, StringComparison.OrdinalIgnoreCase));
    }

    public class LdapAttributeSet : List<LdapAttribute>
    {
    }

    public class LdapAttribute
    {
        private readonly byte[][] _values;

        internal LdapAttribute(string name, byte[][] values)
        {
            Name = name;
            _values = values;
        }

        public string Name { get; }

        public byte[] ByteValue => _values.FirstOrDefault();

        public byte[][] ByteValueArray => _values;

        public string[] StringValueArray => _values.Select(v => Encoding.UTF8.GetString(v)).ToArray();
    }

    public class LdapSearchConstraints
    {
        internal List<LdapControl> Controls { get; } = new List<LdapControl>();

        public int MaxResults { get; set; } = 1000;

        public bool ReferralFollowing { get; set; }

        public void SetControls(LdapControl control)
        {
            Controls.Clear();
            Controls.Add(control);
        }
    }

    public class LdapControl
    {
        private static readonly Dictionary<string, Type> Registered = new Dictionary<string, Type>();
        private byte[] _value;

        public LdapControl(string oid, bool critical, byte[] values)
        {
            ID = oid;
            Critical = critical;
            _value = values;
        }

        public string ID { get; }
        public bool Critical { get; }

        public byte[] GetValue() => _value;

        protected void SetValue(byte[] controlValue) => _value = controlValue;

        /// <summary>Response controls with this oid are handed out as the given type, built from (oid, critical, value).</summary>
        public static void Register(string oid, Type controlClass)
        {
            lock (Registered) Registered[oid] = controlClass;
        }

        internal static LdapControl FromResponse(Protocols.DirectoryControl control)
        {
            Type type;
            lock (Registered) Registered.TryGetValue(control.Type, out type);
            var value = control.GetValue();
            if (type != null)
            {
                try
                {
                    return (LdapControl)Activator.CreateInstance(type, control.Type, control.IsCritical, value);
                }
                catch (Exception)
                {
                    // Falls back to the plain control, as for an unregistered oid.
                }
            }
            return new LdapControl(control.Type, control.IsCritical, value);
        }
    }

    public class LdapException : Exception
    {
        internal const int ConnectError = 91;

        public LdapException(string message, int resultCode, Exception inner = null) : base(message, inner)
        {
            ResultCode = resultCode;
        }

        public int ResultCode { get; }

        internal static LdapException From(Protocols.LdapException ex)
        {
            // libldap's "server down" (-1 / 81) is the connect error of the original.
            var code = ex.ErrorCode == 81 || ex.ErrorCode == -1 ? ConnectError : ex.ErrorCode;
            return new LdapException(ex.Message, code, ex);
        }
    }

    public class LdapReferralException : LdapException
    {
        /// <summary>
        /// Unlike the library's referral exception, which gives its URLs through GetReferrals, this
        /// one carries them only in its message, joined with spaces.
        /// </summary>
        public LdapReferralException(string message) : base(message, 10)
        {
        }
    }
}
