/*
 * Maps ScanResultData to t_scan_result, where each row carries a piece of scan data, its chunk
 * number and a reference to its job.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Dal.Map
{
    public class ScanResultMap : ClassMap<ScanResultData>
    {
        public ScanResultMap()
        {
            Table("t_scan_result");
            LazyLoad();
            DynamicUpdate();

            Id(x => x.Id).GeneratedBy.Native("GEN_T_SCAN_RESULT").Column("Id");

            // The job is joined into the same query and never proxied, and saving a result does
            // not cascade to it.
            References(x => x.Job)
                .Column("job_id")
                .Fetch.Join()
                .Not.LazyLoad()
                .Cascade.None();

            Map(x => x.ScanData, "scan_data").Length(4001);
            Map(x => x.ChunkNumber, "chunk_number");
        }
    }
}
