/*
 * Settings record naming the LiteDB database file, with section name "LiteDBSettings" and default
 * file CloudBrokerAgent.litedb.
 */
using System.ComponentModel.DataAnnotations;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Settings
{
    public record LiteDBSettings
    {
        public const string Section = "LiteDBSettings";

        [Display(Name = "Database Name", Prompt = "Enter your database name")]
        public string DatabaseName { get; init; } = "CloudBrokerAgent.litedb";
    }
}
