/*
 * Builds an AutoMapper profile that turns a paginated agent query result, one queried agent plus a
 * set of related records, into an LdapAgentConfig. Plain settings come straight from the queried
 * agent, and two totals are worked out from the related records.
 */
using AutoMapper;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.DbProjections.Agents;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Linq;

namespace BravaTia.Ldap.Models.DTOs.Mappings
{
    /// <summary>
    /// Defines Automapper configurations for the Agent based mapping
    /// </summary>
    public class AgentMapping : Profile
    {
        public AgentMapping()
        {
            // Each scalar field is copied from QueriedEntity. SyncCount counts related records
            // whose Agent.AgentId matches the queried agent. DomainCount counts the distinct
            // Domain values among those same records. For example, three matching records over
            // domains A, A and B give SyncCount 3 and DomainCount 2. Records for other agents are
            // ignored, and an empty related set gives zero for both.
            CreateMap<AgentProjectionForPaginatedRequestDto, LdapAgentConfig>()
                // <Syntax> Mapping Destination To <- srcSource <Syntax>
                .ForMember(dest => dest.AgentUpdateDate, opt => opt.MapFrom(src => src.QueriedEntity.AgentUpdateDate))
                .ForMember(dest => dest.AllowParallel, opt => opt.MapFrom(src => src.QueriedEntity.AllowParallel))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.QueriedEntity.Status))
                .ForMember(dest => dest.AgentId, opt => opt.MapFrom(src => src.QueriedEntity.AgentId))
                .ForMember(dest => dest.AgentName, opt => opt.MapFrom(src => src.QueriedEntity.AgentName))
                .ForMember(dest => dest.AgentDescription, opt => opt.MapFrom(src => src.QueriedEntity.AgentDescription))
                .ForMember(dest => dest.AlertEnabled, opt => opt.MapFrom(src => src.QueriedEntity.AlertEnabled))
                .ForMember(dest => dest.LogLevel, opt => opt.MapFrom(src => src.QueriedEntity.LogLevel))
                .ForMember(dest => dest.RequestIntervalSec, opt => opt.MapFrom(src => src.QueriedEntity.RequestIntervalSec))
                .ForMember(dest => dest.SyncCount, opt => opt.MapFrom(src => src.RelatedQueriedEntities.Count(s => s.Agent.AgentId == src.QueriedEntity.AgentId)))
                .ForMember(dest => dest.DomainCount, opt => opt.MapFrom(src => src.RelatedQueriedEntities.Where(s => s.Agent.AgentId == src.QueriedEntity.AgentId).Select(s => s.Domain).Distinct().Count()));
        }
    }
}
