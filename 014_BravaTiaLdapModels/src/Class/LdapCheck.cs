/*
 * Record of one LDAP check made by an agent against a domain and path. It holds the validity, the
 * checked flag and an LdapCheckStatus result.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Class
{
    public class LdapCheck
    {
        /// <summary>
        /// Defaults to the UTC time at which the object is constructed, unless it is overwritten.
        /// </summary>
        public virtual DateTime CheckDate { get; set; } = DateTime.UtcNow;
        public virtual int CheckId { get; set; }
        public virtual int AgentId { get; set; }
        public virtual LdapDomain Domain { get; set; }
        public virtual string LdapPath { get; set; }
        public virtual bool IsValid { get; set; }
        public virtual bool Checked { get; set; }
        public virtual LdapCheckStatus Status { get; set; }

        public override string ToString()
        {
            // Domain is formatted through its own ToString, so it shows the domain id, name, type
            // and SSL flag, but no user name, password or client secret.
            return string.Format("CheckId = {0}, AgentId={1}, Domain={2}, LdapPath={3}, CheckDate={4}, IsValid={5}, Checked={6}, Status={7}", 
                CheckId, AgentId, Domain, LdapPath, CheckDate, IsValid, Checked, Status);
        }
    }
}
