/*
 * For one team id, lists users to add to or delete from includes, and the per-product changes. All
 * three lists start empty.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.OfficeAzureCloud
{
    public class Data
    {
        public string TeamId { get; set; }=null;

        public List<User> AddIncludes { get; set; } = new List<User>();

        public List<User> DeleteIncludes { get; set; } = new List<User>();

        public List<Product> Products { get; set; } = new List<Product>();
    }
}
