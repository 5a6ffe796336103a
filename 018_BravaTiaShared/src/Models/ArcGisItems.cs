/*
 * Input model whose three properties are all marked Required for data-annotation validation.
 */
using System.ComponentModel.DataAnnotations;
using BravaTia.Shared.Enums;

namespace BravaTia.Shared.Models;

public class ArcGisItems
{
    [Required]
    public bool IsProSelected { get; set; }

    [Required]
    public string FeatureName { get; set; }

    [Required]
    public ArcGisLevelLocationType LocationType { get; set; }
}
