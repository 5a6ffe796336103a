/*
 * Holds values set once by the static constructor: an ActivitySource for tracing this library and
 * a ProducedByComponent built from the entry assembly's name and version. ThisComponent stays null
 * when there is no entry assembly or its name is null.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;

namespace BravaTia.Infrastructure.Messaging;

internal static class Context
{
    public static ActivitySource ActivitySource { get; }
    public static ProducedByComponent ThisComponent { get; }

    static Context()
    {
        ActivitySource = new ActivitySource("BravaTia.Infrastructure.Messaging");
        var entryAssembly = Assembly.GetEntryAssembly()?.GetName();
        if (entryAssembly?.Name != null)
        {
            ThisComponent = new ProducedByComponent()
            {
                Name = entryAssembly.Name,
                Version = entryAssembly.Version?.ToString()
            };
        }
    }
}
