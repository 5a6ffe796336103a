using System.Collections.Generic;
using System.Diagnostics;
using OpenTelemetry;
using OpenTelemetry.Context.Propagation;

namespace BravaTia.Infrastructure.Telemetry;

/// <summary>
/// Carries trace context across boundaries that have no message headers of their own.
/// </summary>
public static class ContextPropagatorHelper
{
    /// <summary>
    /// Writes the current activity's context and the current baggage through the default
    /// propagator (the one the Kafka producer injects with) into a dictionary; null when no
    /// activity is running.
    /// </summary>
    public static Dictionary<string, string> SerializeCurrentActivityContext()
    {
        var activity = Activity.Current;
        if (activity == null)
            return null;

        var carrier = new Dictionary<string, string>();
        Propagators.DefaultTextMapPropagator.Inject(new PropagationContext(activity.Context, Baggage.Current), carrier,
            (c, key, value) => c[key] = value);
        return carrier;
    }
}
