/*
 * Holds cloud settings as a settable model whose URL defaults to an empty string rather than null.
 */
namespace BravaTia.Infrastructure.GenericConfiguration.Abstractions.Models;

public class CloudConfiguration
{
    public string CloudUrl { get; set; } = string.Empty;
}
