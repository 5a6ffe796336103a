/*
 * Declares AutoMapper conversions from the LDAP-side model types to the directory-sync model
 * types, so code holding a mapper can turn one into the other. AutoMapper reads these maps from
 * the constructor when the profile is added to a mapper configuration.
 */
using AutoMapper;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.DirectorySyncModels.Classes;
using BravaTia.DirectorySyncModels.Enums;

namespace BravaTia.Ldap.Models.DTOs.Mappings
{
    public class ExternalVendorsObjectsMapping : Profile
    {
        public ExternalVendorsObjectsMapping()
        {
            // ObjectType is the only member here whose source has a different name,
            // BravatiaObjectType; the other explicit rules pair members with the same name.
            CreateMap<LdapEntityDto, DsEntity>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => src.EntityType))
                .ForMember(dest => dest.LastSyncDate, opt => opt.MapFrom(src => src.LastSyncDate))
                .ForMember(dest => dest.LdapUniqueId, opt => opt.MapFrom(src => src.LdapUniqueId))
                .ForMember(dest => dest.ObjectType, opt => opt.MapFrom(src => src.BravatiaObjectType))
                .ForMember(dest => dest.ShouldBeSync, opt => opt.MapFrom(src => src.ShouldBeSync))
                ;

            // Entity and Parent are handed to AutoMapper as whole values, so it converts them
            // using whatever map is configured for their types.
            CreateMap<LdapSyncEntityDto, DsSyncEntity>()
               .ForMember(dest => dest.Entity, opt => opt.MapFrom(src => src.Entity))
               .ForMember(dest => dest.ShouldBeSync, opt => opt.MapFrom(src => src.ShouldBeSync))
               .ForMember(dest => dest.LastSyncDate, opt => opt.MapFrom(src => src.LastSyncDate))
               .ForMember(dest => dest.Parent, opt => opt.MapFrom(src => src.Parent))
               .ForMember(dest => dest.Path, opt => opt.MapFrom(src => src.Path))
              ; 
             
            // Both imported namespaces define classes with these names, so each type is fully
            // qualified; these maps have no explicit rules and rely on AutoMapper matching members
            // by name.
            CreateMap<BravaTia.Ldap.Models.Class.SyncJobData, BravaTia.DirectorySyncModels.Classes.SyncJobData>();
            CreateMap<BravaTia.Ldap.Models.SyncDefinition.SyncDef, BravaTia.DirectorySyncModels.Classes.SyncDef>();
            CreateMap<BravaTia.Ldap.Models.Class.LdapDomain, BravaTia.DirectorySyncModels.Classes.LdapDomain>();
            CreateMap<BravaTia.Ldap.Models.Config.LdapAgentConfig, BravaTia.DirectorySyncModels.Classes.LdapAgentConfig>();
        } 

    }
}
