/*
 * BaseResponse listing items that each link an EntityId to a BravaTia object type.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Response
{
    public class JalderenSyncItemsResponse : BaseResponse
    {
        public List<JalderenSyncItem> Items { get; set; }
    }

    public class JalderenSyncItem
    {
        public int EntityId { get; set; }

        public BravaTiaObjectTypes BravatiaObjectType { get; set; }

        /// <summary>
        /// Nullable, so an item can name an object type without an object id.
        /// </summary>
        public int? BravatiaObjectId { get; set; }
    }
}
