/*
 * Reports includes and products, with users known by email only; both lists start empty.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.LAC.LACMessage.Comon
{
    public class Data
    {
        public List<User> Includes { get; set; } = new List<User>();

        public List<Product> Products { get; set; } = new List<Product>();
    }
}
