/*
 * Version record of the LDAP service in four numeric parts plus a name. LastUpdated defaults to
 * the UTC time at which the object is constructed.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BravaTia.Ldap.Models.Class
{
    public class LdapServiceVersion
    {
        public virtual int Major { get; set; }
        public virtual int Minor { get; set; }
        public virtual int Build { get; set; }
        public virtual int Revision { get; set; }
        public virtual string VersionName { get; set; }
        public virtual DateTime LastUpdated { get; set; } = DateTime.UtcNow;
    }
}
