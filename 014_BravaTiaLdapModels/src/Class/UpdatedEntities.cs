/*
 * Records one entity's name together with its old and new email addresses.
 */
namespace BravaTia.Ldap.Models.Class
{
    public class UpdatedEntities
    {
        public string Name { get; set; }
        public string OldEmail { get; set; }
        public string NewEmail { get; set; }
    }
}
