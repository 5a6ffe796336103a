/*
 * Defines AutoMapper maps that move sync definitions between their API DTOs and the SyncDef
 * entity, in both directions. Incoming create and update DTOs get their boolean flags stored as
 * '1'/'0' characters (ActiveObjectsOnly as the integers 1/0), their Cycle serialized to JSON in
 * SyncCycleJson, and UpdateDate stamped with the current UTC time. Outgoing maps turn the stored
 * flags back into booleans and the stored type values into enum names. The update map is built for
 * partial updates: a member is skipped when its source is null (or, for some strings, empty), so
 * mapping onto a loaded entity keeps the stored value. A filter map turns optional ids into stub
 * Domain and Agent objects.
 */
using AutoMapper;
using Newtonsoft.Json;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Pagination;
using System;

namespace BravaTia.Ldap.Models.DTOs.Mappings
{
    /// <summary>
    /// An AutoMapper profile, so its maps take effect only once the profile is added to a mapper
    /// configuration.
    /// </summary>
    public class SyncDefMapping : Profile
    {
        /// <summary>
        /// Registers every map in the constructor, which AutoMapper runs when the profile is loaded
        /// into a configuration.
        /// </summary>
        public SyncDefMapping()
        {
            // Create map: both timestamps come from DateTime.UtcNow, not from the DTO. Each
            // boolean becomes a char flag, so Enabled = true is stored as '1' and false as '0'.
            // ActiveObjectsOnly becomes the integer 1 or 0. Cycle is serialized to JSON text with
            // Json.NET into SyncCycleJson.
            CreateMap<CreateSyncDefDto, SyncDefinition.SyncDef>()
                .ForMember(dest => dest.CreatedUtc, opt => opt.MapFrom(src => DateTime.UtcNow))
                .ForMember(dest => dest.UpdateDate, opt => opt.MapFrom(src => DateTime.UtcNow))
                .ForMember(dest => dest.SyncCycleJson, opt => opt.MapFrom(src => JsonConvert.SerializeObject(src.Cycle)))
                .ForMember(dest => dest.ActiveObjectsOnly, opt => opt.MapFrom(src => src.ActiveObjectsOnly ? 1 : 0))
                .ForMember(dest => dest.Enabled, opt => opt.MapFrom(src => src.Enabled ? '1' : '0'))
                .ForMember(dest => dest.CreateGroupFromStartNode, opt => opt.MapFrom(src => src.CreateGroupFromStartNode ? '1' : '0'))
                .ForMember(dest => dest.CreateProjectFromStartNode, opt => opt.MapFrom(src => src.CreateProjectFromStartNode ? '1' : '0'))
                .ForMember(dest => dest.SetDefaultGroup, opt => opt.MapFrom(src => src.SetDefaultGroup ? '1' : '0'))
                .ForMember(dest => dest.SetDefaultProject, opt => opt.MapFrom(src => src.SetDefaultProject ? '1' : '0'))
                .ForMember(dest => dest.DuringReset, opt => opt.MapFrom(src => src.DuringReset ? '1' : '0'));

            // Update map for patching an existing SyncDef. The test differs by member: Name,
            // ObjectNameAttribute, FlatFix*Name, Group/ProjectAttribute and StartFrom use
            // IsNullOrEmpty, so "" keeps the old value. StartNodePath, WrapperFixGroupName and the
            // other null-checked members accept "" and overwrite with it. For the nullable
            // booleans, PreCondition is checked before the MapFrom lambda runs, so .Value is read
            // only when a value was sent. UpdateDate has no condition and is refreshed on every
            // update. A non-null Cycle sets both Cycle and its JSON copy in SyncCycleJson.
            CreateMap<UpdateSyncDefDto, SyncDefinition.SyncDef>()
                .ForMember(dest => dest.Name, opt => opt.Condition(src => !string.IsNullOrEmpty(src.Name)))
                .ForMember(dest => dest.StartNodePath, opt => opt.Condition(src => src.StartNodePath != null))
                .ForMember(dest => dest.ActiveObjectsOnly, opt => opt.PreCondition(src => src.ActiveObjectsOnly != null))
                .ForMember(dest => dest.ActiveObjectsOnly, opt => opt.MapFrom(src => src.ActiveObjectsOnly.Value ? 1 : 0))
                .ForMember(dest => dest.ObjectNameAttribute, opt => opt.Condition(src => !string.IsNullOrEmpty(src.ObjectNameAttribute)))
                .ForMember(dest => dest.RecentSyncUtc, opt => opt.Condition(src => src.RecentSyncUtc != null))
                .ForMember(dest => dest.SyncType, opt => opt.Condition(src => src.SyncType != null))
                .ForMember(dest => dest.ProjectSyncType, opt => opt.Condition(src => src.ProjectSyncType != null))
                .ForMember(dest => dest.Enabled, opt => opt.PreCondition(src => src.Enabled != null))
                .ForMember(dest => dest.Enabled, opt => opt.MapFrom(src => src.Enabled.Value ? '1' : '0'))
                .ForMember(dest => dest.ObjectSyncDepth, opt => opt.Condition(src => src.ObjectSyncDepth != null))
                .ForMember(dest => dest.GroupSyncDepth, opt => opt.Condition(src => src.GroupSyncDepth != null))
                .ForMember(dest => dest.ProjectSyncDepth, opt => opt.Condition(src => src.ProjectSyncDepth != null))
                .ForMember(dest => dest.ObjectMembershipFilter, opt => opt.Condition(src => src.ObjectMembershipFilter != null))
                .ForMember(dest => dest.FlatFixGroupName, opt => opt.Condition(src => !string.IsNullOrEmpty(src.FlatFixGroupName)))
                .ForMember(dest => dest.GroupAttribute, opt => opt.Condition(src => !string.IsNullOrEmpty(src.GroupAttribute)))
                .ForMember(dest => dest.FlatFixProjectName, opt => opt.Condition(src => !string.IsNullOrEmpty(src.FlatFixProjectName)))
                .ForMember(dest => dest.ProjectAttribute, opt => opt.Condition(src => !string.IsNullOrEmpty(src.ProjectAttribute)))
                .ForMember(dest => dest.CreateGroupFromStartNode, opt => opt.PreCondition(src => src.CreateGroupFromStartNode != null))
                .ForMember(dest => dest.CreateGroupFromStartNode, opt => opt.MapFrom(src => src.CreateGroupFromStartNode.Value ? '1' : '0'))
                .ForMember(dest => dest.CreateProjectFromStartNode, opt => opt.PreCondition(src => src.CreateProjectFromStartNode != null))
                .ForMember(dest => dest.CreateProjectFromStartNode, opt => opt.MapFrom(src => src.CreateProjectFromStartNode.Value ? '1' : '0'))
                .ForMember(dest => dest.ObjectsTypeToSync, opt => opt.Condition(src => src.ObjectsTypeToSync != null))
                .ForMember(dest => dest.SetDefaultGroup, opt => opt.PreCondition(src => src.SetDefaultGroup != null))
                .ForMember(dest => dest.SetDefaultGroup, opt => opt.MapFrom(src => src.SetDefaultGroup.Value ? '1' : '0'))
                .ForMember(dest => dest.SetDefaultProject, opt => opt.PreCondition(src => src.SetDefaultProject != null))
                .ForMember(dest => dest.SetDefaultProject, opt => opt.MapFrom(src => src.SetDefaultProject.Value ? '1' : '0'))
                .ForMember(dest => dest.DuringReset, opt => opt.PreCondition(src => src.DuringReset != null))
                .ForMember(dest => dest.DuringReset, opt => opt.MapFrom(src => src.DuringReset.Value ? '1' : '0'))
                .ForMember(dest => dest.StartFrom, opt => opt.Condition(src => !string.IsNullOrEmpty(src.StartFrom)))
                .ForMember(dest => dest.AlertEnabled, opt => opt.Condition(src => src.AlertEnabled != null))
                .ForMember(dest => dest.SyncCycleJson, opt => opt.PreCondition(src => src.Cycle != null))
                .ForMember(dest => dest.SyncCycleJson, opt => opt.MapFrom(src => JsonConvert.SerializeObject(src.Cycle)))
                .ForMember(dest => dest.Cycle, opt => opt.Condition(src => src.Cycle != null))
                .ForMember(dest => dest.UpdateDate, opt => opt.MapFrom(src => DateTime.UtcNow))
                .ForMember(dest => dest.WrapperFixGroupName, opt => opt.Condition(src => src.WrapperFixGroupName != null))
                .ForMember(dest => dest.AttributesToSync, opt => opt.Condition(src => src.AttributesToSync != null))
                ;

            // Takes DomainId through the entity's Domain navigation and copies Name into SyncName.
            CreateMap<SyncDefinition.SyncDef, DomainSyncWithRunningJobDto>()
                .ForMember(dest => dest.DomainId, opt => opt.MapFrom(src => src.Domain.DomainId))
                .ForMember(dest => dest.SyncName, opt => opt.MapFrom(src => src.Name));

            // Builds query criteria. A supplied DomainId or AgentId becomes a new object holding
            // only that id, for example DomainId = 5 gives Domain { DomainId = 5 }. A missing id
            // gives null. No other domain or agent data is loaded here.
            CreateMap<SyncDefFilterDto, SyncDefinition.SyncDefFilter>()
                .ForMember(dest => dest.Domain, opt => opt.MapFrom(src => src.DomainId.HasValue ?
                    new Class.LdapDomain { DomainId = (int)src.DomainId } : null))
                .ForMember(dest => dest.Agent, opt => opt.MapFrom(src => src.AgentId.HasValue ?
                    new Config.LdapAgentConfig() { AgentId = (int)src.AgentId } : null));

            // Maps the paginated wrapper with no member rules, so members are matched by name. Any
            // SyncDef elements it carries are converted with the SyncDef to GetSyncDefDto map that
            // follows, because AutoMapper takes element maps from the same configuration.
            CreateMap<Pagination.PaginatedList<SyncDefinition.SyncDef>, Pagination.PaginatedList<GetSyncDefDto>>();

            // Read map and reverse of the flag encoding. Each flag is true only when it equals
            // '1', and ActiveObjectsOnly only when it equals 1. Any other stored value, such as
            // '0', ' ' or 2, reads as false. Stored type values become names via Enum.EnumName.Of.
            // Cycle is taken from GetDecryptedCycle rather than from SyncCycleJson. HasRunningJobs
            // is ignored, so it keeps its default until the caller sets it.
            CreateMap<SyncDefinition.SyncDef, GetSyncDefDto>()
                .ForMember(dest => dest.ActiveObjectsOnly, opt => opt.MapFrom(src => src.ActiveObjectsOnly == 1))
                .ForMember(dest => dest.Enabled, opt => opt.MapFrom(src => src.Enabled == '1'))
                .ForMember(dest => dest.CreateGroupFromStartNode, opt => opt.MapFrom(src => src.CreateGroupFromStartNode == '1'))
                .ForMember(dest => dest.CreateProjectFromStartNode, opt => opt.MapFrom(src => src.CreateProjectFromStartNode == '1'))
                .ForMember(dest => dest.ObjectsTypeToSync, opt => opt.MapFrom(src => Enum.EnumName.Of(typeof(Enum.ActiveObjectType), src.ObjectsTypeToSync)))
                .ForMember(dest => dest.ObjectMembershipFilter, opt => opt.MapFrom(src => Enum.EnumName.Of(typeof(Enum.LdapSyncObjectMembership), src.ObjectMembershipFilter)))
                .ForMember(dest => dest.SetDefaultGroup, opt => opt.MapFrom(src => src.SetDefaultGroup == '1'))
                .ForMember(dest => dest.SetDefaultProject, opt => opt.MapFrom(src => src.SetDefaultProject == '1'))
                .ForMember(dest => dest.DuringReset, opt => opt.MapFrom(src => src.DuringReset == '1'))
                .ForMember(dest => dest.Cycle, opt => opt.MapFrom(src => src.GetDecryptedCycle()))
                .ForMember(dest => dest.HasRunningJobs, opt => opt.Ignore());

            // Export map. It renames Name to SyncName and turns Enabled into a boolean Status
            // (true only for '1'). Group and Project are computed by ExportSyncDefGroupResolver
            // and ExportSyncDefProjectResolver. DomainName and AgentName become "" when the Domain
            // or Agent navigation is null. The other flags are decoded with the same '1' test as
            // the read map.
            CreateMap<SyncDefinition.SyncDef, ExportSyncDefDto>()
                .ForMember(dest => dest.SyncName, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.ActiveObjectsOnly, opt => opt.MapFrom(src => src.ActiveObjectsOnly == 1))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.Enabled == '1'))
                .ForMember(dest => dest.Group, opt => opt.MapFrom<ExportSyncDefGroupResolver>())
                .ForMember(dest => dest.Project, opt => opt.MapFrom<ExportSyncDefProjectResolver>())
                .ForMember(dest => dest.CreateGroupFromStartNode, opt => opt.MapFrom(src => src.CreateGroupFromStartNode == '1'))
                .ForMember(dest => dest.CreateProjectFromStartNode, opt => opt.MapFrom(src => src.CreateProjectFromStartNode == '1'))
                .ForMember(dest => dest.ObjectsTypeToSync, opt => opt.MapFrom(src => Enum.EnumName.Of(typeof(Enum.ActiveObjectType), src.ObjectsTypeToSync)))
                .ForMember(dest => dest.ObjectMembershipFilter, opt => opt.MapFrom(src => Enum.EnumName.Of(typeof(Enum.LdapSyncObjectMembership), src.ObjectMembershipFilter)))
                .ForMember(dest => dest.SetDefaultGroup, opt => opt.MapFrom(src => src.SetDefaultGroup == '1'))
                .ForMember(dest => dest.SetDefaultProject, opt => opt.MapFrom(src => src.SetDefaultProject == '1'))
                .ForMember(dest => dest.DomainName, opt => opt.MapFrom(src => src.Domain != null ? src.Domain.DomainName : ""))
                .ForMember(dest => dest.AgentName, opt => opt.MapFrom(src => src.Agent != null ? src.Agent.AgentName : ""));
        }
    }
}
