/*
 * AutoMapper resolver that turns ProjectSyncType into an export label. 0 gives "No Project", 2
 * gives "Flat" and 4 gives "Entity attribute".
 */
using AutoMapper;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.DTOs.Mappings
{
    public class ExportSyncDefProjectResolver :IValueResolver<SyncDef, ExportSyncDefDto, string>
    {
        public string Resolve(SyncDef source, ExportSyncDefDto destination, string destMember, ResolutionContext context)
        {
            switch (source.ProjectSyncType)
            {
                case 0:
                    return "No Project";
                case 2:
                    return "Flat";
                case 4:
                    return "Entity attribute";
                // Every other code, e.g. 8, lands here. This table differs from the group
                // resolver, where 2 means "No Group", so the two cannot share codes.
                default:// Hierarchical
                    return "Hierarchical";
            }
        }
    }
}
