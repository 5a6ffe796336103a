/*
 * Names one product by name and id, with a list of reservation users that starts empty.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.LAC.LACMessage.AutodeskCloud
{
    public class Product
    {
        public string ProductName { get; set; }=null;

        public string ProductId { get; set; }=null;

        public List<User> Reservations { get; set; } = new List<User>();
    }
}
