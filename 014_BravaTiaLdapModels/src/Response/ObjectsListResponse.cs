/*
 * BaseResponse whose Items list can hold values of any type.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Response
{
    public class ObjectsListResponse : BaseResponse
    {
        public List<object> Items { get; set; }
    }
}
