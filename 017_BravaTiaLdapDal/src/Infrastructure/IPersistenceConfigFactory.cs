/*
 * Declares one method that supplies a FluentNHibernate database persistence configuration.
 */
using FluentNHibernate.Cfg.Db;

namespace BravaTia.Ldap.Dal.Infrastructure
{
    public interface IPersistenceConfigFactory
    {
        IPersistenceConfigurer GetPersistenceConfig();
    }
}
