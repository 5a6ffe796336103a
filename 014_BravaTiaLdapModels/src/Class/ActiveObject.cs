/*
 * Plain data record for one directory object: a numeric id, a name, an optional update date, and
 * whether it is a user or a computer.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Class
{
    public class ActiveObject
    {
        public virtual int ObjectId { get; set; }
        public virtual string ObjectName { get; set; }
        public virtual DateTime? ObjectUpdateDate { get; set; }
        public virtual ActiveObjectType ObjectType { get; set; }
    }
}
