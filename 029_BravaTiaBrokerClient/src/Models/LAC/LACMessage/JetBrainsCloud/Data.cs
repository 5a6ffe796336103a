/*
 * Reports includes and products, with users known by email and name; both lists start empty.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.LAC.LACMessage.JetBrainsCloud
{
    public class Data
    {
        public List<User> Includes { get; set; } = new List<User>();

        public List<Product> Products { get; set; } = new List<Product>();
    }
}
