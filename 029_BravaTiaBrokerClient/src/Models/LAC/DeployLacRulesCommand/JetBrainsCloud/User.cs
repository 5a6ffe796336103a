/*
 * Identifies a user by email, first name and last name, all null until set.
 */
namespace BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.JetBrainsCloud
{
    public class User
    {
        public string Email { get; set; } = null;
        public string FirstName { get; set; } = null;
        public string Lastname { get; set; } = null;
    }
}
