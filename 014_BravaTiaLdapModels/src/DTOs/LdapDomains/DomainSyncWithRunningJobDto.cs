/*
 * Pairs a domain id with the name of a sync whose job is running.
 */
namespace BravaTia.Ldap.Models.DTOs.LdapDomains
{
    public class DomainSyncWithRunningJobDto
    {
        public int DomainId { get; set; }
        public string SyncName { get; set; }
    }
}
