/*
 * Connection settings for one directory domain: bind user and password, server type, app client
 * id, secret and tenant, an SSL flag and an optional port. IsNew, Ssl and GetPortNumber derive
 * their values from these stored fields, and ToString leaves out every credential.
 */
using System;
using BravaTia.Ldap.Models.Attributes;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Class
{
    [Serializable, AllowedBinaryDeserialization]
    public class LdapDomain
    {
        public virtual int DomainId { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string DomainName { get; set; }
        public virtual LdapServerType? Type { get; set; }
        public virtual string ClientId { get; set; }
        public virtual string ClientSecret { get; set; }
        public virtual string TenantId { get; set; }
        /// <summary>
        /// Stored as a character. Ssl writes '1' or '0' here, and reading Ssl treats null or any
        /// character other than '1' as no SSL.
        /// </summary>
        public virtual char? LdapOverSsl { get; set; }
        public virtual int? Port { get; set; }

        /// <summary>
        /// A DomainId of 0 counts as new.
        /// </summary>
        public virtual bool IsNew => DomainId == 0;

        public virtual bool Ssl
        {
            get => LdapOverSsl == '1';
            set => LdapOverSsl = value ? '1' : '0';
        }

        public virtual int GetPortNumber()
        {
            var port = Port.GetValueOrDefault();
            // A null or 0 Port falls back to the standard LDAP port: 636 when Ssl is true,
            // otherwise 389. Any other port, such as 3269, is returned as it is.
            return port != 0 ? port : (Ssl ? 636 : 389);
        }

        public override string ToString()
        {
            return $"DomainId={DomainId}, DomainName={DomainName}, Type={Type}, LdapOverSsl={LdapOverSsl}";
        }
    }
}
