/*
 * Minimal sync definition id and name pair for selection lists.
 */
namespace BravaTia.Ldap.Models.DTOs.DbProjections.DropdownValues
{
    public class SyncDefDropdownValuesDto
    {
        public int SyncDefId { get; set; }
        public string Name { get; set; }
    }
}
