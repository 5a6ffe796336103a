/*
 * Turns command-line tokens into a case-insensitive dictionary: each token that starts with a dash
 * becomes a lowercased key, and the token after it becomes that key's value.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace BravaTia.Ldap.Service.MariaDb
{
    public static class Arguments
    {
        const string ArgumentNamePrefix = "-";
        public static Dictionary<string, string> Parse(IList<string> arguments)
        {
            var argHash = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            for (int i = 0; i < arguments.Count; ++i)
            {
                if (arguments[i].StartsWith("-"))
                {
                    string key = arguments[i].Substring(ArgumentNamePrefix.Length, arguments[i].Length - ArgumentNamePrefix.Length).ToLower();
                    // The last token gets an empty value, and a following dash token is also taken
                    // as a value: for "-a -b", a maps to "-b" and b maps to "".
                    string value = arguments.ElementAtOrDefault(i + 1) ?? "";
                    // Add throws on a repeated name, including case variants such as -fb and -FB.
                    argHash.Add(key, value);
                }
            }
            return argHash;
        }
    }
}
