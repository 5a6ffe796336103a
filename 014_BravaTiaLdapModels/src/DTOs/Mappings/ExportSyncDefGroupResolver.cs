/*
 * AutoMapper resolver that turns a sync definition's SyncType code into an export label. Code 2
 * gives "No Group", 4 gives "Flat" and 64 gives "Entity attribute".
 */
using AutoMapper;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.DTOs.Mappings
{
    public class ExportSyncDefGroupResolver : IValueResolver<SyncDef, ExportSyncDefDto, string>
    {
        public string Resolve (SyncDef source, ExportSyncDefDto destination, string destMember, ResolutionContext context)
        {
            switch (source.SyncType)
            {
                case 2:
                    return "No Group";
                case 4:
                    return "Flat";
                case 64:
                    return "Entity attribute";
                // Any other code falls through to here, 0 or 8 for example, so an unknown value
                // exports as "Hierarchical".
                default:// Hierarchical
                    return "Hierarchical";
            }
        }
    }
}
