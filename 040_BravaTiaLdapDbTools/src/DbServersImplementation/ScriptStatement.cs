/*
 * Holds one statement's text together with its line and position numbers.
 */
namespace BravaTia.Ldap.DbTools.DbServersImplementation
{
    struct ScriptStatement
    {
        public string text;
        public int line;
        public int position;
    }
}
