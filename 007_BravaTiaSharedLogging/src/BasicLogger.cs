/*
 * Wraps a Serilog pipeline behind the shared ILogger interface and fans each entry out to any
 * extra ILogger instances registered later. The constructor builds one Serilog logger from flags
 * for console, rolling files and Seq, and keeps it for the object's lifetime. Each level method
 * first checks the enabled switch and the functional-part filter. It then prefixes the message
 * with an area placeholder, appends numbered holes for the extra values, and writes to Serilog.
 * Finally it forwards the original, unprefixed message and values to every added logger in
 * registration order. A sealed subclass takes its settings from IConfig and writes a version line
 * as soon as it is built.
 */
using System;
using System.Collections.Generic;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.SystemConsole.Themes;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;

namespace BravaTia.Shared.Logging
{
    /// <summary>
    /// Implements ILogger by formatting entries for Serilog with the functional part as the "area"
    /// property, so file output can be split per area.
    /// </summary>
    public class BasicLogger : ILogger
    {
        /// <summary>
        /// Set once in the constructor; when false, every level method returns before touching
        /// Serilog or the added loggers.
        /// </summary>
        private bool LoggingEnabled { get; }
        /// <summary>
        /// Extra loggers that receive each entry after the Serilog write, in the order they were
        /// added.
        /// </summary>
        private List<ILogger> CustomLoggers { get; } = new List<ILogger>();

        private readonly Serilog.Core.Logger _logger;
        /// <summary>
        /// Level methods write only when every flag bit of the given part is also set here; it
        /// starts as FunctionalPart.All and nothing in this class reassigns it.
        /// </summary>
        private FunctionalPart _logFunctionalPart = FunctionalPart.All;

        /// <summary>
        /// Basic logger constructor
        /// </summary>
        /// <param name="logFileName"></param>
        /// <param name="logToConsole"></param>
        /// <param name="logToSEQ"></param>
        /// <param name="logEventLevel">Verbose, Debug, Information, Warning, Error, Fatal</param>
        public BasicLogger(string logFileName, bool logToConsole, bool logToSEQ, string logEventLevel, bool loggingEnabled = true)
        {
            // A file name is required, so every instance gets the file sinks below.
            if (string.IsNullOrWhiteSpace(logFileName))
                throw new ArgumentNullException(nameof(logFileName));

            LoggingEnabled = loggingEnabled;

            // The level is parsed case-insensitively, so "warning" gives Warning, and any text
            // that does not parse, such as "loud", falls back to Information.
            if (!Enum.TryParse<LogEventLevel>(logEventLevel, true, out LogEventLevel _logEventLevel))
                _logEventLevel = LogEventLevel.Information;

            var loggerConfiguration = new LoggerConfiguration();

            if (logToConsole)
            {
                // The console sink filters at the parsed level and uses a short time-only
                // template.
                loggerConfiguration = loggerConfiguration.WriteTo.Console(_logEventLevel,
                    outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}",
                    theme: AnsiConsoleTheme.Literate);
            }

            if (!string.IsNullOrWhiteSpace(logFileName))
            {
                // The pipeline minimum is set to Debug, so Verbose events are dropped before any
                // sink, whatever level the sinks below accept. The combined file, for example
                // "app.ALL..log" for logFileName "app", rolls daily or on size and keeps up to 180
                // files. Map then routes each event by its "area" property to its own file, such
                // as "app.LogEntry..log", or to "Other" when the property is missing. Those
                // per-area files keep up to 1260 files and are gated at the parsed level.
                loggerConfiguration = loggerConfiguration.MinimumLevel.Debug()
                    .WriteTo.File(logFileName + ".ALL..log",
                    _logEventLevel,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    rollingInterval: RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 180) //6months
                    .WriteTo.Map("area", "Other", (name, wt) => wt.File(logFileName + "." + name + "..log", LogEventLevel.Verbose,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    rollingInterval: RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 1260),
                    restrictedToMinimumLevel: _logEventLevel);
            }

            if (logToSEQ)
            {
                // The Seq sink accepts Verbose, but the Debug pipeline minimum set above still
                // applies when the file block runs.
                loggerConfiguration = loggerConfiguration.WriteTo.Seq("http://localhost:5341", restrictedToMinimumLevel: LogEventLevel.Verbose, apiKey: "<SEQ_API_KEY>");
            }

            _logger = loggerConfiguration.CreateLogger();
        }

        /// <summary>
        /// Rejects null and any logger already in the list under its Equals, so no logger is sent
        /// the same entry twice.
        /// </summary>
        public void AddLogger(ILogger logger)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));
            if (CustomLoggers.Contains(logger))
                throw new ArgumentException("The specified logger is already registered.", nameof(logger));

            CustomLoggers.Add(logger);
        }

        /// <summary>
        /// Builds the numbered holes that follow the message, starting at 1 because the area takes
        /// the first argument; for example, count 5 gives " {1}, {2}, {3}, {4}, {5}". Level methods
        /// call it only for four or more values.
        /// </summary>
        private static string ValueHoles(int count)
        {
            var holes = new string[count];
            for (int i = 0; i < count; i++)
                holes[i] = "{" + (i + 1) + "}";
            return " " + string.Join(", ", holes);
        }

        /// <summary>
        /// Puts functionalPart in front of the values so it binds to {area}; for example, (part,
        /// [a,b,c,d]) gives [part,a,b,c,d].
        /// </summary>
        private static object[] WithArea(FunctionalPart functionalPart, object[] propertyValues)
        {
            var args = new object[propertyValues.Length + 1];
            args[0] = functionalPart;
            Array.Copy(propertyValues, 0, args, 1, propertyValues.Length);
            return args;
        }


        /// <summary>
        /// Because the template mixes the named {area} with numbered holes, Serilog binds arguments
        /// by order of appearance. For example, Verbose(part, "Saved", x) writes "{area}; Saved
        /// {1}" with area=part and 1=x. This is the pattern used by every level method below.
        /// </summary>
        public void Verbose(FunctionalPart functionalPart, string message, params object[] propertyValues)
        {
            if (!LoggingEnabled) return;
            if (!_logFunctionalPart.HasFlag(functionalPart)) return;

            string _message = "{area}" + "; " + message;
            // A null or empty array logs only the area. Lengths 1 to 3 use fixed templates, and
            // longer arrays use the generated holes.
            if (propertyValues == null || propertyValues.Length == 0)
            {
                _logger.Verbose(_message, functionalPart);
            }
            else if (propertyValues.Length == 1)
            {
                _logger.Verbose(_message + " {1}", functionalPart, propertyValues[0]);
            }
            else if (propertyValues.Length == 2)
            {
                _logger.Verbose(_message + " {1}, {2}", functionalPart, propertyValues[0], propertyValues[1]);
            }
            else if (propertyValues.Length == 3)
            {
                _logger.Verbose(_message + " {1}, {2}, {3}", functionalPart, propertyValues[0], propertyValues[1], propertyValues[2]);
            }
            else
            {
                _logger.Verbose(_message + ValueHoles(propertyValues.Length), WithArea(functionalPart, propertyValues));
            }

            foreach (ILogger l in CustomLoggers)
            {
                // Added loggers get the raw message and values, without the area prefix, so they
                // apply their own formatting and filters.
                l.Verbose(functionalPart, message, propertyValues);
            }
        }
        /// <summary>
        /// Same flow as Verbose at Debug level, the lowest level the pipeline lets through.
        /// </summary>
        public void Debug(FunctionalPart functionalPart, string message, params object[] propertyValues)
        {
            if (!LoggingEnabled) return;
            if (!_logFunctionalPart.HasFlag(functionalPart)) return;

            string _message = "{area}" + "; " + message;
            if (propertyValues == null || propertyValues.Length == 0)
            {
                _logger.Debug(_message, functionalPart);
            }
            else if (propertyValues.Length == 1)
            {
                _logger.Debug(_message + " {1}", functionalPart, propertyValues[0]);
            }
            else if (propertyValues.Length == 2)
            {
                _logger.Debug(_message + " {1}, {2}", functionalPart, propertyValues[0], propertyValues[1]);
            }
            else if (propertyValues.Length == 3)
            {
                _logger.Debug(_message + " {1}, {2}, {3}", functionalPart, propertyValues[0], propertyValues[1], propertyValues[2]);
            }
            else
            {
                _logger.Debug(_message + ValueHoles(propertyValues.Length), WithArea(functionalPart, propertyValues));
            }

            foreach (ILogger l in CustomLoggers)
            {
                l.Debug(functionalPart, message, propertyValues);
            }
        }
        /// <summary>
        /// Same flow as Verbose, mapped to Serilog's Information level.
        /// </summary>
        public void Info(FunctionalPart functionalPart, string message, params object[] propertyValues)
        {
            if (!LoggingEnabled) return;
            if (!_logFunctionalPart.HasFlag(functionalPart)) return;

            string _message = "{area}" + "; " + message;
            if (propertyValues == null || propertyValues.Length == 0)
            {
                _logger.Information(_message, functionalPart);
            }
            else if (propertyValues.Length == 1)
            {
                _logger.Information(_message + " {1}", functionalPart, propertyValues[0]);
            }
            else if (propertyValues.Length == 2)
            {
                _logger.Information(_message + " {1}, {2}", functionalPart, propertyValues[0], propertyValues[1]);
            }
            else if (propertyValues.Length == 3)
            {
                _logger.Information(_message + " {1}, {2}, {3}", functionalPart, propertyValues[0], propertyValues[1], propertyValues[2]);
            }
            else
            {
                _logger.Information(_message + ValueHoles(propertyValues.Length), WithArea(functionalPart, propertyValues));
            }

            foreach (ILogger l in CustomLoggers)
            {
                l.Info(functionalPart, message, propertyValues);
            }
        }
        /// <summary>
        /// Same flow as Verbose at Warning level, without an exception.
        /// </summary>
        public void Warning(FunctionalPart functionalPart, string message, params object[] propertyValues)
        {
            if (!LoggingEnabled) return;
            if (!_logFunctionalPart.HasFlag(functionalPart)) return;

            string _message = "{area}" + "; " + message;
            if (propertyValues == null || propertyValues.Length == 0)
            {
                _logger.Warning(_message, functionalPart);
            }
            else if (propertyValues.Length == 1)
            {
                _logger.Warning(_message + " {1}", functionalPart, propertyValues[0]);
            }
            else if (propertyValues.Length == 2)
            {
                _logger.Warning(_message + " {1}, {2}", functionalPart, propertyValues[0], propertyValues[1]);
            }
            else if (propertyValues.Length == 3)
            {
                _logger.Warning(_message + " {1}, {2}, {3}", functionalPart, propertyValues[0], propertyValues[1], propertyValues[2]);
            }
            else
            {
                _logger.Warning(_message + ValueHoles(propertyValues.Length), WithArea(functionalPart, propertyValues));
            }

            foreach (ILogger l in CustomLoggers)
            {
                l.Warning(functionalPart, message, propertyValues);
            }
        }

        /// <summary>
        /// Same as the Warning overload above, but passes the exception to Serilog, where the
        /// templates' {Exception} token renders it. The same exception is also forwarded to each
        /// added logger.
        /// </summary>
        public void Warning(Exception ex, FunctionalPart functionalPart, string message, params object[] propertyValues)
        {
            if (!LoggingEnabled) return;
            if (!_logFunctionalPart.HasFlag(functionalPart)) return;

            string _message = "{area}" + "; " + message;
            if (propertyValues == null || propertyValues.Length == 0)
            {
                _logger.Warning(ex, _message, functionalPart);
            }
            else if (propertyValues.Length == 1)
            {
                _logger.Warning(ex, _message + " {1}", functionalPart, propertyValues[0]);
            }
            else if (propertyValues.Length == 2)
            {
                _logger.Warning(ex, _message + " {1}, {2}", functionalPart, propertyValues[0], propertyValues[1]);
            }
            else if (propertyValues.Length == 3)
            {
                _logger.Warning(ex, _message + " {1}, {2}, {3}", functionalPart, propertyValues[0], propertyValues[1], propertyValues[2]);
            }
            else
            {
                _logger.Warning(ex, _message + ValueHoles(propertyValues.Length), WithArea(functionalPart, propertyValues));
            }

            foreach (ILogger l in CustomLoggers)
            {
                l.Warning(ex, functionalPart, message, propertyValues);
            }
        }
        /// <summary>
        /// Same flow as Verbose at Error level, without an exception.
        /// </summary>
        public void Error(FunctionalPart functionalPart, string message, params object[] propertyValues)
        {
            if (!LoggingEnabled) return;
            if (!_logFunctionalPart.HasFlag(functionalPart)) return;

            string _message = "{area}" + "; " + message;
            if (propertyValues == null || propertyValues.Length == 0)
            {
                _logger.Error(_message, functionalPart);
            }
            else if (propertyValues.Length == 1)
            {
                _logger.Error(_message + " {1}", functionalPart, propertyValues[0]);
            }
            else if (propertyValues.Length == 2)
            {
                _logger.Error(_message + " {1}, {2}", functionalPart, propertyValues[0], propertyValues[1]);
            }
            else if (propertyValues.Length == 3)
            {
                _logger.Error(_message + " {1}, {2}, {3}", functionalPart, propertyValues[0], propertyValues[1], propertyValues[2]);
            }
            else
            {
                _logger.Error(_message + ValueHoles(propertyValues.Length), WithArea(functionalPart, propertyValues));
            }

            foreach (ILogger l in CustomLoggers)
            {
                l.Error(functionalPart, message, propertyValues);
            }
        }
        /// <summary>
        /// Same as the Error overload above, with the exception attached to the Serilog event and
        /// passed on to each added logger.
        /// </summary>
        public void Error(Exception ex, FunctionalPart functionalPart, string message, params object[] propertyValues)
        {
            if (!LoggingEnabled) return;
            if (!_logFunctionalPart.HasFlag(functionalPart)) return;

            string _message = "{area}" + "; " + message;
            if (propertyValues == null || propertyValues.Length == 0)
            {
                _logger.Error(ex, _message, functionalPart);
            }
            else if (propertyValues.Length == 1)
            {
                _logger.Error(ex, _message + " {1}", functionalPart, propertyValues[0]);
            }
            else if (propertyValues.Length == 2)
            {
                _logger.Error(ex, _message + " {1}, {2}", functionalPart, propertyValues[0], propertyValues[1]);
            }
            else if (propertyValues.Length == 3)
            {
                _logger.Error(ex, _message + " {1}, {2}, {3}", functionalPart, propertyValues[0], propertyValues[1], propertyValues[2]);
            }
            else
            {
                _logger.Error(ex, _message + ValueHoles(propertyValues.Length), WithArea(functionalPart, propertyValues));
            }

            foreach (ILogger l in CustomLoggers)
            {
                l.Error(ex, functionalPart, message, propertyValues);
            }
        }
    }

    /// <summary>
    /// Fixes the sink choice to console on and Seq off, with logging enabled. The file name and
    /// minimum level come from the configuration.
    /// </summary>
    public sealed class Logger : BasicLogger
    {
        public Logger(IConfig config)
        : base(config.LogFileName, true, false, config.LogMinimumLevel)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            // Reads the file version of the executing assembly from its file on disk.
            var assmInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            Info(FunctionalPart.LogEntry, "Running EUS", "v" + assmInfo.FileVersion);
        }
    }
}
