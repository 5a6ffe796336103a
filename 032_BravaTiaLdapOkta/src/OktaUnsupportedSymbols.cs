using System.Collections.Generic;

namespace BravaTia.Ldap.Okta
{
    static class OktaUnsupportedSymbols
    {
        /// <summary>
        /// Characters for which FindUsers drops a name before searching.
        /// </summary>
        internal static readonly List<string> Symbols = new List<string>() { "\"", "\\" };
    }
}
