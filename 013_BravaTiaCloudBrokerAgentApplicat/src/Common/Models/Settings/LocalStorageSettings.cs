/*
 * Settings for the local storage path, with section "LocalStorage" and default relative path
 * "LocalStorage".
 */
using System.ComponentModel.DataAnnotations;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Settings
{
    public class LocalStorageSettings
    {
        public const string SectionName = "LocalStorage";

        [Required]
        public string Path { get; set; } = "LocalStorage";
    }
}
