/*
 * Settings record holding a required list of Country entries, with constants naming its JSON file
 * and its configuration section.
 */
using System.ComponentModel.DataAnnotations;
using BravaTia.CloudBrokerAgent.Helpers.Models;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models;

public record CountriesSettings
{
    public const string ConfigFileName = "countries.json";

    public const string SectionName = "CountriesSettings";

    /// <summary>
    /// The Required attribute is enforced only where data-annotation validation runs, and init lets
    /// the list be set only during construction or binding.
    /// </summary>
    [Required] public List<Country> Names { get; init; }
}
