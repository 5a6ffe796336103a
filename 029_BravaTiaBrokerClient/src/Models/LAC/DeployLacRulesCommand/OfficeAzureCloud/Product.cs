/*
 * Names one product by name and id, and lists users whose reservations are to be added or deleted.
 * Both lists start empty.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.OfficeAzureCloud
{
    public class Product
    {
        public string ProductName { get; set; } = null;

        public string ProductId { get; set; } = null;

        public List<User> AddReservations { get; set; } = new List<User>();

        public List<User> DeleteReservations { get; set; } = new List<User>();
    }
}
