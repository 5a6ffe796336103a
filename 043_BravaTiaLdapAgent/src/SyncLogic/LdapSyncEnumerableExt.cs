using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Agent.SyncLogic
{
    internal static class LdapSyncEnumerableExt
    {
        /// <summary>
        /// Returns an array of one null slot when the array is empty, so a later call to
        /// AddWrapperOnNull can fill it. A null array is returned unchanged.
        /// </summary>
        public static LdapSyncEntity[] AddNullOnEmpty(this LdapSyncEntity[] collection)
        {
            // if the collection has items, then return it
            if (collection is not {Length: 0})
            {
                return collection;
            }

            // if the collection if empty, then create a temporary item to hold LastScanDate...
            collection = new LdapSyncEntity[1];
            return collection;
        }

        /// <summary>
        /// Replaces a trailing null with the wrapper. Throws on a null array.
        /// </summary>
        public static LdapSyncEntity[] AddWrapperOnNull(this LdapSyncEntity[] collection, LdapSyncEntity wrapper)
        {
            if (collection.Length != 0 && collection.Last() == null)
            {
                collection[^1] = wrapper;
            }

            return collection;
        }
    }
}
