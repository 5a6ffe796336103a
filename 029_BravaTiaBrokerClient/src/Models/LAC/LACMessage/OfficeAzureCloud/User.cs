/*
 * Identifies a user by email, first name, last name and country, all null until set.
 */
namespace BravaTia.BrokerClient.Models.LAC.LACMessage.OfficeAzureCloud
{
    public class User
    {
        public string Email { get; set; } = null;
        public string FirstName { get; set; } = null;
        public string Lastname { get; set; } = null;
        public string Country { get; set; } = null;
    }
}
