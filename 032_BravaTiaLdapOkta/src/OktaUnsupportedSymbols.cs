using System.Collections.Generic;

namespace BravaTia.Ldap.Okta
{
    static class OktaUnsupportedSymbols
    {
        /// <summary>
        /// Characters that would break the quoted literal in the Okta search filter.
        /// </summary>
        internal static readonly List<string> Symbols = new List<string>() { "\"", "\\" };
    }
}
