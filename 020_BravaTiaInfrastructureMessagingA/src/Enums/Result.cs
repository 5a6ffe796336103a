namespace BravaTia.Infrastructure.Messaging.Abstractions.Enums;

/// <summary>
/// Produce result enum
/// </summary>
public enum Result
{
    /// <summary>
    /// Produce failed
    /// </summary>
    Failure, 
    
    /// <summary>
    /// Produce succeeded
    /// </summary>
    Success 
}
