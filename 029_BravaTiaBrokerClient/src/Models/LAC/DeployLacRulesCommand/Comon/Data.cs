/*
 * Holds include additions and deletions plus per-product changes, with users known by email only.
 * Each list starts empty.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.Comon
{
    public class Data
    {
        public List<User> AddIncludes { get; set; } = new List<User>();

        public List<User> DeleteIncludes { get; set; } = new List<User>();

        public List<Product> Products { get; set; } = new List<Product>();
    }
}
