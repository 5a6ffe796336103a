/*
 * Converts System.DirectoryServices property collections, from search results and from directory
 * entries, into string arrays and case-insensitive dictionaries. Each value goes through MapValue,
 * which renders byte arrays as Guid or SID strings. The exception is whenChanged, which
 * MapDateTime formats from its first value. The two overloads in each pair follow the same steps
 * and differ in how they name and read whenChanged.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Principal;
using System.Linq;

namespace BravaTia.Ldap.Models.LdapModels
{
    public class LdapMapper
    {
        /// <summary>
        /// The GetAttributeValues overloads compare this name exactly. The PropertyCollection
        /// dictionary overload ignores case, and the search-result dictionary overload compares
        /// against its lower-case form.
        /// </summary>
        private string whenChangedPropertyName = "whenChanged";

        public string[] GetAttributeValues(ResultPropertyCollection properties, string name)
        {
            if (!properties.Contains(name)) return new string[0];

            var values = properties[name];
            var result = new string[values.Count];
            for (int i = 0; i < result.Length; i++)
            {

                // For whenChanged, every slot is filled with the first value's date. The cast
                // assumes that value is a DateTime and throws otherwise.
                if (name == whenChangedPropertyName && properties[name].Count > 0)
                {
                    DateTime value = (DateTime)properties[name][0];
                    result[i] = MapDateTime(value);
                }
                else
                {
                    result[i] = MapValue(values[i]);
                }

            }

            return result;
        }

        public string[] GetAttributeValues(PropertyCollection properties, string name)
        {
            if (!properties.Contains(name)) return new string[0];

            var values = properties[name];
            var result = new string[values.Count];
            for (int i = 0; i < result.Length; i++)
            {                
                if (name == whenChangedPropertyName && properties[name].Count > 0)
                {
                    // Value returns the lone object when the property has exactly one value, which
                    // is the case this DateTime cast expects.
                    DateTime value = (DateTime)properties[name].Value;
                    result[i] = MapDateTime(value);
                }
                else
                {
                    result[i] = MapValue(values[i]);
                }                
            }

            return result;
        }

        public Dictionary<string, string[]> ConvertToDictionary(ResultPropertyCollection resultPropertyCollection)
        {
            var dictionaryEntries = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            if (resultPropertyCollection?.PropertyNames == null)
            {
                return dictionaryEntries;
            }
            foreach (string propertyName in resultPropertyCollection.PropertyNames)
            {
                var values = resultPropertyCollection[propertyName];
               
                // Only the exact name whenchanged gets date formatting here. The entry keeps just
                // the first date, whatever the value count.
                if (propertyName == whenChangedPropertyName.ToLower() && resultPropertyCollection[propertyName].Count > 0)
                {
                    var timestamp = (DateTime)resultPropertyCollection[propertyName][0];
                    string date = MapDateTime(timestamp);
                    dictionaryEntries.Add(propertyName, new string[] { date });
                }
                else
                {
                    // Maps every value through MapValue and keeps the collection's order.
                    dictionaryEntries.Add(propertyName, values.Cast<object>().Select(MapValue).ToArray());
                }
            }
            return dictionaryEntries;
        }

        private string MapValue(object o)
        {
            // Each byte array is tried first as a Guid, which needs exactly 16 bytes, so any
            // 16-byte value becomes a Guid string. Other lengths are tried as a binary SID, giving
            // its S-1-... text form. Anything else falls back to ToString, which yields the type
            // name System.Byte[].
            var bytes = o as byte[];

            if (bytes != null)
            {
                try
                {
                    var guid = new Guid(bytes);
                    return guid.ToString();
                }
                catch
                {
                }

                try
                {
                    IdentityReference sid = new SecurityIdentifier(bytes, 0);
                    return sid.Value;
                }
                catch
                {
                    return bytes?.ToString() ?? "";
                }
            }

            // Other values use ToString, and null becomes an empty string.
            return o?.ToString() ?? "";
        }

        public string MapDateTime(DateTime date)
        {
            // Produces zero-padded day/month/year hour:minute:second on a 24-hour clock, with no
            // time-zone conversion; hour 7 and minute 5 give 07:05.
            return date.Day.ToString("00") + "/" + date.Month.ToString("00") + "/" + date.Year.ToString("0000") + " " + date.Hour.ToString("00") + ":" + date.Minute.ToString("00") + ":" + date.Second.ToString("00");            
        }

        public IDictionary<string, string[]> ConvertToDictionary(PropertyCollection resultPropertyCollection)
        {
            var dictionaryEntries = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            if (resultPropertyCollection?.PropertyNames == null)
            {
                return dictionaryEntries;
            }
            foreach (string propertyName in resultPropertyCollection.PropertyNames)
            {
                var values = resultPropertyCollection[propertyName];
                
                // Matches whenChanged in any letter case, unlike the search-result overload.
                if (string.Equals(propertyName, whenChangedPropertyName, StringComparison.OrdinalIgnoreCase) && resultPropertyCollection[propertyName].Count > 0)
                {
                    var timestamp = (DateTime)resultPropertyCollection[propertyName].Value;
                    string date = MapDateTime(timestamp);
                    dictionaryEntries.Add(propertyName, new string[] { date });
                }
                else
                {
                    dictionaryEntries.Add(propertyName, values.Cast<object>().Select(MapValue).ToArray());
                }

            }
            return dictionaryEntries;
        }
    }


}
