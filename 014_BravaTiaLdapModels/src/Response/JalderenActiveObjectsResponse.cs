/*
 * BaseResponse that returns a list of ActiveObject items in Objects.
 */
using BravaTia.Ldap.Models.Class;
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Response
{
    public class JalderenActiveObjectsResponse : BaseResponse
    {
        public IList<ActiveObject> Objects { get; set; }
    }
}
