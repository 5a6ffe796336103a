namespace BravaTia.Infrastructure.Messaging.Abstractions.Models;

/// <summary>
/// Descriptor of the component that produced message
/// </summary>
public class ProducedByComponent
{
    /// <summary>
    /// The name of the component (service, app, UI)...
    /// </summary>
    public string? Name { get; set; }
    
    /// <summary>
    /// The version of the component
    /// </summary>
    public string? Version { get; set; }
}
