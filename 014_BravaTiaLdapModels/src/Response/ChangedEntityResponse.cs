/*
 * BaseResponse that returns a list of ChangedEntity records in Entities.
 */
using BravaTia.Ldap.Models.Class;
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Response
{
    public class ChangedEntityResponse : BaseResponse
    {
        public List<ChangedEntity> Entities { get; set; }
    }
}
