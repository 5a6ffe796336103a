/*
 * AutoMapper profile for sync job data. It flattens a job's sync definition into
 * SyncJobProjectionDto and copies history stages by member name. It also maps history records to
 * DTOs whose FinalStatus is derived from the raw job status.
 */
using AutoMapper;

using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.DbProjections.SyncJobs;
using BravaTia.Ldap.Models.DTOs.SyncHistory;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.Mappings
{
    public class SyncJobMapping : Profile
    {
        public SyncJobMapping()
        {
            // SyncDefId and SyncDefName come from the nested SyncDefData, so loading a job without
            // that navigation leaves these values missing.
            CreateMap<SyncJobData, SyncJobProjectionDto>()
                .ForMember(dest => dest.SyncDefId, opt => opt.MapFrom(src => src.SyncDefData.SyncDefId))
                .ForMember(dest => dest.SyncDefName, opt => opt.MapFrom(src => src.SyncDefData.Name));
            
            // No custom rules: members are matched by name only.
            CreateMap<SyncJobHistory, SyncJobHistoryStageDto>();

            CreateMap<SyncJobHistoryRecord, SyncJobHistoryDto>()
                .ForMember(x => x.FinalStatus, opt => opt.MapFrom(x => ToFinalStatus(x.Status)));
        }
        
        /// <summary>
        /// Only the finished, failed and stopped statuses map to Completed, Failed and Stopped.
        /// Every other status, including any added to SyncJobStatus later, is reported as
        /// Executing.
        /// </summary>
        private static SyncHistoryFinalStatus ToFinalStatus(SyncJobStatus syncStatus) => syncStatus switch
        {
            SyncJobStatus.JobFinished => SyncHistoryFinalStatus.Completed,
            SyncJobStatus.JobFailed => SyncHistoryFinalStatus.Failed,
            SyncJobStatus.JobStopped => SyncHistoryFinalStatus.Stopped,
            _ => SyncHistoryFinalStatus.Executing
        };
    }
}
