// Stands in for Novell.Directory.Ldap.LdapConnection: connect, bind and search, handed on to
// System.DirectoryServices.Protocols (libldap on Linux).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using Protocols = System.DirectoryServices.Protocols;

namespace Novell.Directory.Ldap
{
    public class LdapConnection : IDisposable
    {
        public const int ScopeBase = 0;
        public const int ScopeOne = 1;
        public const int ScopeSub = 2;

        private Protocols.LdapConnection _connection;

        public bool SecureSocketLayer { get; set; }

        public RemoteCertificateValidationCallback UserDefinedServerCertValidationDelegate { get; set; }

        public void Connect(string host, int port)
        {
            // The server is reached here, as the original does, so an unreachable host fails on Connect.
            try
            {
                using var probe = new TcpClient();
                probe.Connect(host, port);
            }
            catch (SocketException ex)
            {
                throw new LdapException(ex.Message, LdapException.ConnectError, ex);
            }

            _connection?.Dispose();
            _connection = new Protocols.LdapConnection(new Protocols.LdapDirectoryIdentifier(host, port));
            _connection.SessionOptions.ProtocolVersion = 3;
            if (SecureSocketLayer)
            {
                _connection.SessionOptions.SecureSocketLayer = true;
                var validate = UserDefinedServerCertValidationDelegate;
                if (validate != null)
                {
                    try
                    {
                        // The delegate is always given a null chain and SslPolicyErrors.None. The
                        // library passes the chain and the errors its TLS handshake found, so a
                        // delegate that checks those sees every certificate here as valid.
                        _connection.SessionOptions.VerifyServerCertificate =
                            (c, cert) => validate(c, new System.Security.Cryptography.X509Certificates.X509Certificate2(cert), null, SslPolicyErrors.None);
                    }
                    catch (PlatformNotSupportedException)
                    {
                        // On Linux libldap checks the certificate itself.
                    }
                }
            }
        }

        public void Bind(string dn, string password)
        {
            var connection = Connection();
            try
            {
                if (string.IsNullOrEmpty(dn))
                {
                    connection.AuthType = Protocols.AuthType.Anonymous;
                    connection.Bind();
                }
                else
                {
                    connection.AuthType = Protocols.AuthType.Basic;
                    connection.Bind(new NetworkCredential(dn, password));
                }
            }
            catch (Protocols.LdapException ex)
            {
                throw LdapException.From(ex);
            }
        }

        public LdapSearchResults Search(string @base, int scope, string filter, string[] attrs, bool typesOnly)
        {
            return Search(@base, scope, filter, attrs, typesOnly, new LdapSearchConstraints());
        }

        public LdapSearchResults Search(string @base, int scope, string filter, string[] attrs, bool typesOnly,
            LdapSearchConstraints cons)
        {
            var connection = Connection();
            cons ??= new LdapSearchConstraints();
            try
            {
                connection.SessionOptions.ReferralChasing = cons.ReferralFollowing
                    ? Protocols.ReferralChasingOptions.All
                    : Protocols.ReferralChasingOptions.None;
            }
            catch (Exception)
            {
                // Left to the library's default where the option cannot be set.
            }

            var request = new Protocols.SearchRequest(@base ?? string.Empty,
                string.IsNullOrEmpty(filter) ? "(objectClass=*)" : filter,
                (Protocols.SearchScope)scope, attrs)
            {
                TypesOnly = typesOnly,
                SizeLimit = cons.MaxResults
            };
            foreach (var control in cons.Controls)
            {
                request.Controls.Add(new Protocols.DirectoryControl(control.ID, control.GetValue(), control.Critical, true));
            }

            Protocols.SearchResponse response;
            LdapException error = null;
            try
            {
                // Unlike the library, which hands out entries as they arrive, this reads the whole
                // response before Search returns.
                response = (Protocols.SearchResponse)connection.SendRequest(request);
            }
            catch (Protocols.DirectoryOperationException ex)
            {
                // The entries read before the error are handed out first, then the error.
                response = ex.Response as Protocols.SearchResponse;
                error = new LdapException(ex.Message, (int)ex.Response.ResultCode, ex);
            }
            catch (Protocols.LdapException ex)
            {
                throw LdapException.From(ex);
            }

            var items = new List<object>();
            if (response != null)
            {
                items.AddRange(response.Entries.Cast<Protocols.SearchResultEntry>().Select(e => new LdapEntry(e)));
                items.AddRange(response.References.Cast<Protocols.SearchResultReference>()
                    .Select(r => new LdapReferralException(string.Join(" ", r.Reference.Select(u => u.ToString())))));
            }
            if (error != null) items.Add(error);

            var controls = response?.Controls.Select(LdapControl.FromResponse).ToArray() ?? new LdapControl[0];
            return new LdapSearchResults(items, controls);
        }

        private Protocols.LdapConnection Connection()
        {
            return _connection ?? throw new LdapException("Not connected", LdapException.ConnectError);
        }

        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
        }
    }
}
