/*
 * Criteria for filtering synced entities: sync name, entity name, entity type, earliest sync date
 * and a numeric Show value.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Class
{
    public class EntitiesFilter
    {
        public string SyncName { get; set; }
        public string EntityName { get; set; }
        public LdapEntityType EntityType { get; set; }
        public DateTime SyncDateFrom { get; set; }
        public int Show { get; set; }
    }
}
