/*
 * Identifies an entity by an optional id and a path, and gives it a single-character new value.
 */
namespace BravaTia.Ldap.Models.Request
{
    public class UpdateEntityRequest
    {
        public int? EntityId { get; set; }

        public string EntityPath { get; set; }

        public char NewVal { get; set; }

        /// <summary>
        /// Output labels the id and path as SyncEntityId and SyncEntityPath.
        /// </summary>
        public override string ToString()
        {
            return $"SyncEntityId={EntityId},SyncEntityPath={EntityPath},NewVal={NewVal}";
        }
    }
}
