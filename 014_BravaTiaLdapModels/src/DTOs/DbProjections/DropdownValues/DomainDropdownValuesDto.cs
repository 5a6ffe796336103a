/*
 * Minimal domain id and name pair for filling selection lists.
 */
namespace BravaTia.Ldap.Models.DTOs.DbProjections.DropdownValues
{
    public class DomainDropdownValuesDto
    {
        public int DomainId { get; set; }
        public string DomainName { get; set; }
    }
}
