/*
 * Minimal agent id and name pair for filling selection lists.
 */
namespace BravaTia.Ldap.Models.DTOs.DbProjections.DropdownValues
{
    public class AgentDropdownValuesDto
    {
        public int AgentId { get; set; }
        public string AgentName { get; set; }
    }
}
