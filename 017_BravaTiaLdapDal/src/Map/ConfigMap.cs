/*
 * Maps ConfigSettings to t_config as name/value rows, each pairing a config_name with its
 * config_val under a natively generated Id, with no length limits set.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Dal.Map
{
    public class ConfigMap : ClassMap<ConfigSettings>
    {
        public ConfigMap()
        {
            Table("t_config");
            LazyLoad();
            DynamicUpdate();

            Id(x => x.Id).GeneratedBy.Native("GEN_T_CONFIG_ID").Column("Id");

            Map(x => x.ConfigName, "config_name");
            Map(x => x.ConfigVal, "config_val");
        }
    }
}
