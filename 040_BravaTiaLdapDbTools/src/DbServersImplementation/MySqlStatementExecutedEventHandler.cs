/*
 * Declares the callback signature raised after a MySQL script statement executes.
 */
namespace BravaTia.Ldap.DbTools.DbServersImplementation
{
#nullable enable
    public delegate void MySqlStatementExecutedEventHandler(
        object sender, MySqlScriptEventArgs args);
#nullable restore
}
