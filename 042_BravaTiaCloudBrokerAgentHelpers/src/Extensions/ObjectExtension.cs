using System.Dynamic;
using Newtonsoft.Json;
using Serilog.Context;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions;

public static class ObjectExtension
{
    /// <summary>
    /// Rebuilds a dynamic JSON bag as an object of the given concrete type, returned as T.
    /// </summary>
    public static T ConvertToObjectType<T>(this ExpandoObject expandoObject, Type type)
        => (T)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(expandoObject), type);

    /// <summary>
    /// Tags the log entries written until disposal with the tenant (customer) name.
    /// </summary>
    public static IDisposable LogTenantContext(this string customerName)
        => LogContext.PushProperty("Tenant", customerName);

    /// <summary>
    /// The agent stamps its messages with DateTime ticks; this turns such a stamp back into a UTC time.
    /// </summary>
    public static DateTime GetUnixTimeStampToUtcTime(this long timeStamp)
        => new DateTime(timeStamp, DateTimeKind.Utc);

    /// <summary>
    /// Milliseconds since the Unix epoch.
    /// </summary>
    public static long ToMilliseconds(this DateTime dateTime)
        => new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)).ToUnixTimeMilliseconds();
}
