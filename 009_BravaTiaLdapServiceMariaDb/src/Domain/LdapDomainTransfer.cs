/*
 * LDAP domain connection settings as an NHibernate entity, with helpers that read the stored SSL
 * character as a bool and choose the port.
 */
using BravaTia.Ldap.Models.Enum;
using System;

namespace BravaTia.Ldap.Service.MariaDb.Domain
{
    [Serializable]
    public class LdapDomainTransfer
    {
        public virtual int DomainId { get; set; }

        public virtual string UserName { get; set; }

        public virtual string Password { get; set; }

        public virtual string DomainName { get; set; }

        public virtual LdapServerType? Type { get; set; }

        public virtual char? LdapOverSsl { get; set; }

        /// <summary>
        /// Explicit port number, null to use ldap default
        /// </summary>
        public virtual int? Port { get; set; }

        public virtual bool IsNew => DomainId == 0;

        public virtual bool Ssl
        {
            // Only '1' reads as true; null or any other character reads as false.
            get => LdapOverSsl == '1';
            set => LdapOverSsl = value ? '1' : '0';
        }

        public virtual int GetPortNumber()
        {
            var port = Port.GetValueOrDefault();
            if (port != 0)
                return port;
            // A null or zero Port falls back to 636 when Ssl is set, else 389; e.g. Port null with
            // LdapOverSsl '1' gives 636.
            return Ssl ? 636 : 389;
        }

        public override string ToString() => $"DomainId={DomainId}, DomainName={DomainName}, Type={Type}, LdapOverSsl={LdapOverSsl}";
    }
}
