/*
 * Stores one customer's credentials for an external platform as a single string, with a numeric id
 * and the time of its last update.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Class.DirectoryWorker
{
    public class PlatformsCredentials
    {
        public virtual int Id { get; set; }

        public virtual string CustomerName { get; set; }

        public virtual PlatformType PlatformType { get; set; }

        public virtual string Credentials { get; set; }

        public virtual DateTime LastUpdate { get; set; }
    }
}
