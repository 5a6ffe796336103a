/*
 * Builds a ProducedByComponent from an assembly's name and version; a null assembly or version
 * leaves the matching fields null.
 */
using System.Reflection;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;

namespace BravaTia.Microservices.Extensions
{
    internal static class AssemblyExtensions
    {
        internal static ProducedByComponent CreateProducedByComponent(this Assembly assembly)
        {
            var name = assembly?.GetName(); 
            
            return new ProducedByComponent
            {
                Name = name?.Name,
                Version = name?.Version?.ToString()
            };
        }
    }
}
