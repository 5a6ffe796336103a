using NLog;
using NLog.Config;
using NLog.Targets;

namespace BravaTia.Ldap.Common
{
    public static class LogHelper
    {
        private const string SaasConsoleTarget = "saasConsole";

        /// <summary>
        /// The NLog factory with NLog.config; in SaaS mode every message also goes to the console,
        /// with the customer name of the event.
        /// </summary>
        public static LogFactory ConfigureNLog(bool saasMode)
        {
            var factory = LogManager.LogFactory;
            if (saasMode)
            {
                var config = factory.Configuration ?? new LoggingConfiguration();
                if (config.FindTargetByName(SaasConsoleTarget) == null)
                {
                    var console = new ConsoleTarget(SaasConsoleTarget)
                    {
                        Layout = "${longdate}|${level:uppercase=true}|${event-properties:customerName}|${logger}|${message} ${exception:format=tostring}"
                    };
                    config.AddRule(LogLevel.Debug, LogLevel.Fatal, console);
                    factory.Configuration = config;
                }
            }

            return factory;
        }
    }
}
