/*
 * Read-only string-to-string map that wraps a given dictionary. Writes through this wrapper are
 * blocked, but changes made to the wrapped dictionary remain visible.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BravaTia.Ldap.Models.Class
{
    public class ReadonlyStringDictionary : ReadOnlyDictionary<string, string>
    {
        public ReadonlyStringDictionary(IDictionary<string, string> dictionary)
            : base(dictionary) { }

        /// <summary>
        /// Scans every value in turn with ordinal string equality, so each call costs O(n); a null
        /// argument matches a null value.
        /// </summary>
        public bool ContainsValue(string value) => Values.Any(x => x == value);
    }
}
