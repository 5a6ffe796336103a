/*
 * Holds the Firebird database path, embedded-server flag and pooling flag on top of the shared
 * credential fields.
 */
namespace BravaTia.Ldap.DbTools.DbServersImplementation
{
    internal class FirebirdConnectionCredentials : AbstractConnectionCredentials
    {
        public string FbPath { get; set; }
        public bool ServerType { get; set; }
        public bool Pooling { get; set; }
    }
}
