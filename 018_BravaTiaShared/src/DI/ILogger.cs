/*
 * Logging contract with one method per level; each method takes a FunctionalPart naming the source
 * area, a message and its values. Warning and Error also have overloads that take an exception.
 */
using BravaTia.Shared.DIDependencies.Logging;
using System;

namespace BravaTia.Shared.DI;

public interface ILogger
{
    void AddLogger(ILogger logger);
    
    /// <summary>
    /// propertyValues is params, so the values are passed inline after the message.
    /// </summary>
    void Verbose(FunctionalPart functionalPart, string message, params object[] propertyValues);
    void Debug(FunctionalPart functionalPart, string message, params object[] propertyValues);
    void Info(FunctionalPart functionalPart, string message, params object[] propertyValues);
    
    void Warning(FunctionalPart functionalPart, string message, params object[] propertyValues);
    void Warning(Exception ex, FunctionalPart functionalPart, string message, params object[] propertyValues);
    
    void Error(FunctionalPart functionalPart, string message, params object[] propertyValues);
    void Error(Exception ex, FunctionalPart functionalPart, string message, params object[] propertyValues);
}
