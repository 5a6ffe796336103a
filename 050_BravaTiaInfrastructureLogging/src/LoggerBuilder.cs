using Serilog;

namespace BravaTia.Infrastructure.Logging
{
    /// <summary>
    /// The start-up logger the programs use until their configuration is read: information and
    /// above, with log-context properties (such as the tenant), to the console.
    /// </summary>
    public static class LoggerBuilder
    {
        public static ILogger BuildLogger()
        {
            return new LoggerConfiguration()
                .MinimumLevel.Information()
                .Enrich.FromLogContext()
                .WriteTo.Console()
                .CreateLogger();
        }
    }
}
