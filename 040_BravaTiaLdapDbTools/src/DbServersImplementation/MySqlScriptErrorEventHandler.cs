/*
 * Declares the callback signature for MySQL script error events.
 */
namespace BravaTia.Ldap.DbTools.DbServersImplementation
{
#nullable enable
    public delegate void MySqlScriptErrorEventHandler(
        object sender, MySqlScriptErrorEventArgs args);
#nullable restore
}
