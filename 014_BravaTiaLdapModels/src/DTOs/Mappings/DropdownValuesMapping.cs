/*
 * Registers AutoMapper maps from the agent config, domain and sync definition models to their
 * dropdown DTOs.
 */
using AutoMapper;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.DbProjections.DropdownValues;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.DTOs.Mappings
{
    /// <summary>
    /// Automapper configurations mapping Dropdown values.
    /// </summary>
    public class DropdownValuesMapping : Profile
    {
        public DropdownValuesMapping()
        {
            // No member options are given, so each DTO member is filled from the same-named source
            // member.
            CreateMap<LdapAgentConfig, AgentDropdownValuesDto>();
            CreateMap<LdapDomain, DomainDropdownValuesDto>();
            CreateMap<SyncDef, SyncDefDropdownValuesDto>();
        }
    }
}
