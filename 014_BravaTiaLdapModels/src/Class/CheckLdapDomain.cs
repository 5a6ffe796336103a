/*
 * Extends LdapDomain with the state of a domain check: the checking agent's id, checked and valid
 * flags stored as characters, and an update date. ToString prints these after the base domain
 * fields.
 */
using System;

namespace BravaTia.Ldap.Models.Class
{
    [Serializable]
    public class CheckLdapDomain : LdapDomain
    {
        public virtual int CheckAgentId { get; set; }
        public virtual char Checked { get; set; } = '0';
        public virtual char Valid { get; set; }
        public virtual DateTime UpdateDate { get; set; } 

        /// <summary>
        /// Only the character '1' counts as checked, so the default '0' or any other character
        /// means a check is still needed.
        /// </summary>
        public virtual bool NeedToCheck => Checked != '1';

        public override string ToString()
        {
            return $"DomainId={DomainId}, DomainName={DomainName}, Type={Type}, LdapOverSsl={LdapOverSsl}, " +
                   $"CheckAgentId={CheckAgentId}, Checked={Checked}, Valid={Valid}, UpdateDate={UpdateDate}";
        }
    }
}
