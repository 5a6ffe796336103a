/*
 * Identifies a user by email alone, null until set.
 */
namespace BravaTia.BrokerClient.Models.LAC.LACMessage.Comon
{
    public class User
    {
        public string Email { get; set; } = null;
    }
}
