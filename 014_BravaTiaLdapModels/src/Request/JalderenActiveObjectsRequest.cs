/*
 * Request body that holds a single ActiveObjectType value.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Request
{
    public class JalderenActiveObjectsRequest
    {
        public ActiveObjectType ObjectType { get; set; }
    }
}
