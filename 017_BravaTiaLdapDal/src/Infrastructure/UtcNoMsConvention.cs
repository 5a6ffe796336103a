/*
 * Provides a Fluent NHibernate property convention that gives every DateTime and nullable DateTime
 * property the custom DateTimeNoMsType, while other properties keep their default type.
 */
using System;
using FluentNHibernate.Conventions;
using NHibernate.Type;

namespace BravaTia.Ldap.Dal.Infrastructure
{
    public class UtcNoMsConvention : IPropertyConvention
    {
        public void Apply(FluentNHibernate.Conventions.Instances.IPropertyInstance instance)
        {
            var type = instance.Type;
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                instance.CustomType<DateTimeNoMsType>();
            }
        }
    }
}
