/*
 * Defines the AutoMapper profile that turns LDAP entity records and their sync entries into the
 * DTOs returned to callers. One map flattens a query projection, which holds an entity plus
 * related job rows, into an entity DTO enriched with its latest sync name and job status. A second
 * map gives an already-loaded entity DTO the same enum-name and flag conversions. The remaining
 * maps convert sync entries, singly or as a paginated list, into relation and last-synced-by DTOs.
 */
using AutoMapper;
using BravaTia.Ldap.Models.DTOs.DbProjections.Entities;
using BravaTia.Ldap.Models.DTOs.Entities;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Pagination;
using System;
using System.Linq;

namespace BravaTia.Ldap.Models.DTOs.Mappings
{
    /// <summary>
    /// Class for Entities' Profile Mapper
    /// </summary>
    public class EntitiesMapping : Profile
    {
        /// <summary>
        /// The great constructor.
        /// </summary>
        public EntitiesMapping()
        {
            // Most members are copied from QueriedEntity. LastSyncName sorts the entity's sync
            // entries newest first by LastSyncDate and takes that entry's sync definition name, so
            // it is null when there are no entries. SyncJobStatus takes the status of the first
            // related row whose EntityId equals the entity's Id. If no row matches, it gets the
            // default value of the status type.
            CreateMap<EntityProjectionForPaginatedRequestDto, LdapEntityWithSyncNameDto>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.QueriedEntity.Id))
            .ForMember(dest => dest.LastSyncDate, opt => opt.MapFrom(src => src.QueriedEntity.LastSyncDate))
            .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.QueriedEntity.Name))
            .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EnumName.Of(typeof(LdapEntityType), src.QueriedEntity.EntityType)))
            .ForMember(dest => dest.ShouldBeSync, opt => opt.MapFrom(src => src.QueriedEntity.ShouldBeSync == 49))
            .ForMember(dest => dest.LdapUniqueId, opt => opt.MapFrom(src => src.QueriedEntity.LdapUniqueId))
            .ForMember(dest => dest.BravatiaObjectType, opt => opt.MapFrom(src => EnumName.Of(typeof(BravaTiaObjectTypes), src.QueriedEntity.BravatiaObjectType)))
            .ForMember(dest => dest.BravatiaObjectId, opt => opt.MapFrom(src => src.QueriedEntity.BravatiaObjectId))
            .ForMember(dest => dest.WhenChanged, opt => opt.MapFrom(src => src.QueriedEntity.WhenChanged))
            .ForMember(dest => dest.LastSyncName, opt => opt.MapFrom(src => src.QueriedEntity.SyncEntities.OrderByDescending(s => s.LastSyncDate).Select(s => s.LdapSyncDef.Name).FirstOrDefault()))
            .ForMember(dest => dest.SyncJobStatus, opt => opt.MapFrom(src => src.RelatedQueriedEntities.Where(j => j.EntityId == src.QueriedEntity.Id).Select(j => j.Status).FirstOrDefault()));

            // ShouldBeSync is stored as a number and is true only when it equals 49; any other
            // value, including zero, maps to false. Enum names come from EnumName.Of (the first
            // name of a shared value), which yields null for a value not defined in the enum.
            CreateMap<LdapEntityDto, LdapEntityWithSyncNameDto>()
          .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EnumName.Of(typeof(LdapEntityType), src.EntityType)))
          .ForMember(dest => dest.BravatiaObjectType, opt => opt.MapFrom(src => EnumName.Of(typeof(BravaTiaObjectTypes), src.BravatiaObjectType)))
          .ForMember(dest => dest.ShouldBeSync, opt => opt.MapFrom(src => src.ShouldBeSync == 49));

            // Converts the page's items through the LdapSyncEntity to LdapRelationDto map below.
            // Any other PaginatedList members are matched by name.
            CreateMap<PaginatedList<LdapSyncEntity>, PaginatedList<LdapRelationDto>>();

            // GroupName and ParentName both read the parent entry's entity name, but they differ
            // when there is no parent. GroupName becomes null and ParentName becomes an empty
            // string. Agent and domain names are read through the sync definition. Members not
            // listed here are matched by name.
            CreateMap<LdapSyncEntity, LdapRelationDto>()
              .ForMember(dest => dest.LdapPath, opt => opt.MapFrom(src => src.Path))
              .ForMember(dest => dest.GroupName, opt => opt.MapFrom(src => src.ParentLdapSyncEntity != null ? src.ParentLdapSyncEntity.Entity.Name : null))
              .ForMember(dest => dest.SyncName, opt => opt.MapFrom(src => src.LdapSyncDef.Name))
              .ForMember(dest => dest.EntityId, opt => opt.MapFrom(src => src.Entity.Id))
              .ForMember(dest => dest.EntityName, opt => opt.MapFrom(src => src.Entity.Name))
              .ForMember(dest => dest.SyncDate, opt => opt.MapFrom(src => src.LastSyncDate))
              .ForMember(dest => dest.ShouldBeSync, opt => opt.MapFrom(src => src.ShouldBeSync == 49))
              .ForMember(dest => dest.AgentName, opt => opt.MapFrom(src => src.LdapSyncDef.Agent.AgentName))
              .ForMember(dest => dest.DomainName, opt => opt.MapFrom(src => src.LdapSyncDef.Domain.DomainName))
              .ForMember(dest => dest.ParentName, opt => opt.MapFrom(src => src.ParentLdapSyncEntity != null ? src.ParentLdapSyncEntity.Entity.Name : string.Empty));

            // Only EntityId and SyncName need explicit paths, read from the linked entity and sync
            // definition. Every other member is matched by name.
            CreateMap<LdapSyncEntity, EntityLastSyncedByDto>()
              .ForMember(dest => dest.EntityId, opt => opt.MapFrom(src => src.Entity.Id))
              .ForMember(dest => dest.SyncName, opt => opt.MapFrom(src => src.LdapSyncDef.Name));
        }
    }
}
