/*
 * Reports one team's includes and products, as lists that start empty rather than null.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.LAC.LACMessage.AutodeskCloud
{
    public class Data
    {
        public string TeamId { get; set; }=null;

        public List<User> Includes { get; set; } = new List<User>();

        public List<Product> Products { get; set; } = new List<Product>();
    }
}
