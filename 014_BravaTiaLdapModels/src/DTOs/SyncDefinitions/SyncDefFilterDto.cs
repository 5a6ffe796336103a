/*
 * Query filter in which each nullable field leaves its criterion unset when null.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.SyncDefinitions
{
    public class SyncDefFilterDto
    {
        public int? SyncDefId { get; set; }
        public int? DomainId { get; set; }
        public int? AgentId { get; set; }
        public bool? Enabled { get; set; }
    }
}
