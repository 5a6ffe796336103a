/*
 * Runs a recorded Playwright automation for one integration. The handler gets a process key from
 * the request's service URL through IntegrationHelper, finds the integration with that exact name
 * through IIntegrationService, and loads integration_<key>.cs from the Records folder under the
 * current directory. The file's text passes through RemoveUsingStatements, FixPlaywrightCode and
 * WrapCodeForExecution in that order, then is compiled and run as a Roslyn C# script against the
 * assemblies PrepareAssemblies collects. LastRun is saved before the script runs. LastError is
 * saved afterward: null on success, or the compiler diagnostics or exception message on failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Helpers;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.Playwright;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using System.Text.RegularExpressions;
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Commands;

/// <summary>
/// MediatR handler for ExecuteIntegrationProcessCommand; every failure found after the browser
/// check is reported through a false ExecuteIntegrationProcessResult instead of being thrown.
/// </summary>
public class ExecuteIntegrationProcessCommandHandler : IRequestHandler<ExecuteIntegrationProcessCommand, ExecuteIntegrationProcessResult>
{
    /// <summary>
    /// Both dependencies come from the constructor and are only read afterwards.
    /// </summary>
    ILogger<ExecuteIntegrationProcessCommandHandler> _Logger;
    IIntegrationService _IntegrationService;
    public ExecuteIntegrationProcessCommandHandler(ILogger<ExecuteIntegrationProcessCommandHandler> logger, IIntegrationService integrationService)
    {
        _Logger = logger;
        _IntegrationService = integrationService;
    }

    /// <summary>
    /// Steps run in a fixed order: browser check, integration lookup, LastRun save, file path
    /// check, code rewriting, assembly collection, script run, LastError save.
    /// </summary>
    public async Task<ExecuteIntegrationProcessResult> Handle(ExecuteIntegrationProcessCommand request, CancellationToken cancellationToken)
    {
        var serviceUrl = request.serviceUrl;
        var processKey = IntegrationHelper.ParseServiceNameFromUrl(serviceUrl);

        _Logger.LogInformation("=== STARTING INTEGRATION EXECUTION ===");
        _Logger.LogInformation("Service URL: {ServiceUrl}", serviceUrl);
        _Logger.LogInformation("Process Key: {ProcessKey}", processKey);
        _Logger.LogInformation("Current Directory: {CurrentDirectory}", Directory.GetCurrentDirectory());
        _Logger.LogInformation("OS Version: {OSVersion}", Environment.OSVersion);
        _Logger.LogInformation(".NET Version: {DotNetVersion}", Environment.Version);
        _Logger.LogInformation("Machine Name: {MachineName}", Environment.MachineName);
        _Logger.LogInformation("User Name: {UserName}", Environment.UserName);

        // Ensure Playwright browsers are installed
        await EnsurePlaywrightBrowsersInstalled(_Logger);

        try
        {
            _Logger.LogInformation("Fetching integration from database...");
            var integrations = await _IntegrationService.GetIntegrations();
            // A null result from GetIntegrations is logged as a count of 0 rather than throwing.
            _Logger.LogInformation("Total integrations found: {Count}", integrations?.Count() ?? 0);

            // Matching uses case-sensitive string equality on Name; if several integrations share
            // the name, the first one is used.
            var integration = integrations?.FirstOrDefault(x => x.Name == processKey);
            if (integration == null)
            {
                var errorMessage = $"Integration not found in database: {processKey}";
                _Logger.LogError(errorMessage);
                _Logger.LogInformation("Available integrations: {Integrations}",
                    string.Join(", ", integrations?.Select(i => i.Name) ?? new[] { "None" }));
                return new ExecuteIntegrationProcessResult(false, errorMessage);
            }

            _Logger.LogInformation("Integration found: {IntegrationName}, Last Run: {LastRun}, Last Error: {LastError}",
                integration.Name, integration.LastRun, integration.LastError);

            // LastRun is stored before the script runs, so it records every attempt, including
            // ones that later fail to compile or throw.
            integration.LastRun = DateTime.UtcNow;
            _Logger.LogInformation("Updating integration LastRun to: {LastRun}", integration.LastRun);
            await _IntegrationService.UpdateIntegration(integration);
            _Logger.LogInformation("Integration updated successfully");

            var recordsDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Records");
            var fileName = $"integration_{processKey}.cs";
            var filePath = Path.GetFullPath(Path.Combine(recordsDirectory, fileName));
            // The trailing separator keeps a sibling folder such as "Records2" from passing the
            // prefix test against "Records".
            var recordsRoot = Path.GetFullPath(recordsDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            // Rejects keys that resolve outside Records; for example, the key "/../../x" gives
            // "integration_/../../x.cs", which GetFullPath resolves to a path above Records. The
            // comparison is ordinal, so it is also case-sensitive.
            if (!filePath.StartsWith(recordsRoot, StringComparison.Ordinal))
            {
                var errorMessage = $"Invalid Playwright file name for: {processKey}";
                _Logger.LogError(errorMessage);
                return new ExecuteIntegrationProcessResult(false, errorMessage);
            }

            _Logger.LogInformation("Looking for Playwright file:");
            _Logger.LogInformation("  Records Directory: {RecordsDirectory}", recordsDirectory);
            _Logger.LogInformation("  File Name: {FileName}", fileName);
            _Logger.LogInformation("  Full Path: {FilePath}", filePath);
            _Logger.LogInformation("  Directory Exists: {DirectoryExists}", Directory.Exists(recordsDirectory));
            _Logger.LogInformation("  File Exists: {FileExists}", File.Exists(filePath));

            // The file listing only feeds the log, to help compare the expected name with what is
            // actually on disk.
            if (Directory.Exists(recordsDirectory))
            {
                var files = Directory.GetFiles(recordsDirectory, "*.cs");
                _Logger.LogInformation("Files in Records directory: {Files}", string.Join(", ", files));
            }

            if (!File.Exists(filePath))
            {
                var errorMessage = $"Playwright file not found at: {filePath}";
                _Logger.LogError(errorMessage);
                return new ExecuteIntegrationProcessResult(false, errorMessage);
            }

            _Logger.LogInformation("Reading code file...");
            var code = await File.ReadAllTextAsync(filePath, cancellationToken);
            _Logger.LogInformation("Code file loaded successfully. Length: {Length} characters", code.Length);
            _Logger.LogDebug("Original code content: {Code}", code);

            _Logger.LogInformation("Processing code - removing using statements...");
            // Using directives cannot sit inside the method body that WrapCodeForExecution builds,
            // so they are stripped first.
            var processedCode = RemoveUsingStatements(code);
            _Logger.LogInformation("Using statements removed. New length: {Length}", processedCode.Length);
            _Logger.LogDebug("Processed code: {Code}", processedCode);

            _Logger.LogInformation("Fixing Playwright code...");
            var fixedCode = FixPlaywrightCode(processedCode);
            _Logger.LogInformation("Playwright code fixed. Final length: {Length}", fixedCode.Length);
            _Logger.LogDebug("Final code: {Code}", fixedCode);

            _Logger.LogInformation("Preparing assemblies...");
            // PrepareAssemblies can list the same assembly twice, so this logged count may include
            // duplicates; Distinct below removes them before they become script references.
            var assemblies = PrepareAssemblies(_Logger);
            _Logger.LogInformation("Assemblies prepared. Count: {Count}", assemblies.Length);

            foreach (var assembly in assemblies)
            {
                _Logger.LogDebug("Assembly: {AssemblyName} - {Location}", assembly.FullName, assembly.Location);
            }

            _Logger.LogInformation("Wrapping code for execution...");
            var wrappedCode = WrapCodeForExecution(fixedCode);
            _Logger.LogDebug("Wrapped code: {Code}", wrappedCode);

            _Logger.LogInformation("Creating script options...");
            var scriptOptions = ScriptOptions.Default
                .WithReferences(assemblies.Distinct())
                .WithImports("Microsoft.Playwright", "System", "System.Threading.Tasks", "System.Linq");
            _Logger.LogInformation("Script options created successfully");

            _Logger.LogInformation("=== EXECUTING PLAYWRIGHT SCRIPT ===");
            _Logger.LogInformation("Process Key: {ProcessKey}", processKey);

            var startTime = DateTime.UtcNow;
            // RunAsync compiles before running, so compile errors surface as
            // CompilationErrorException before any browser work starts. Runtime exceptions are
            // rethrown by the wrapper and reach the general catch. The script's return state is
            // discarded, and the measured duration includes compilation.
            await CSharpScript.RunAsync(wrappedCode, scriptOptions, cancellationToken: cancellationToken);
            var endTime = DateTime.UtcNow;
            var duration = endTime - startTime;

            _Logger.LogInformation("=== SCRIPT EXECUTION COMPLETED ===");
            _Logger.LogInformation("Execution time: {Duration} ms", duration.TotalMilliseconds);

            _Logger.LogInformation("Clearing integration error...");
            // LastError is cleared only after a run that did not throw.
            integration.LastError = null;
            await _IntegrationService.UpdateIntegration(integration);
            _Logger.LogInformation("Integration updated - error cleared");

            var successMessage = $"Playwright script executed successfully for: {processKey} in {duration.TotalMilliseconds:F2}ms";
            _Logger.LogInformation(successMessage);
            return new ExecuteIntegrationProcessResult(true, successMessage);
        }
        catch (CompilationErrorException compEx)
        {
            _Logger.LogError("=== COMPILATION ERROR ===");
            _Logger.LogError("Process Key: {ProcessKey}", processKey);
            _Logger.LogError("Exception Type: {ExceptionType}", compEx.GetType().Name);
            _Logger.LogError("Exception Message: {Message}", compEx.Message);

            var errors = string.Join("\n", compEx.Diagnostics.Select(d =>
                $"Line {d.Location.GetLineSpan().StartLinePosition.Line + 1}: {d.GetMessage(CultureInfo.InvariantCulture)}"));
            _Logger.LogError("Compilation errors details: {Errors}", errors);

            try
            {
                // The integration is fetched again because the variable from the try block is not
                // in scope in this catch.
                var integrations = await _IntegrationService.GetIntegrations();
                var integration = integrations.FirstOrDefault(x => x.Name == processKey);
                if (integration != null)
                {
                    integration.LastError = "Compilation Error: " + errors;
                    await _IntegrationService.UpdateIntegration(integration);
                    _Logger.LogInformation("Integration updated with compilation error");
                }
            }
            catch (Exception dbEx)
            {
                _Logger.LogError(dbEx, "Failed to update integration with compilation error");
            }

            var errorResult = "Compilation errors for " + processKey + ": " + errors;
            return new ExecuteIntegrationProcessResult(false, errorResult);
        }
        catch (Exception ex)
        {
            _Logger.LogError("=== GENERAL EXECUTION ERROR ===");
            _Logger.LogError("Process Key: {ProcessKey}", processKey);
            _Logger.LogError("Exception Type: {ExceptionType}", ex.GetType().Name);
            _Logger.LogError("Exception Message: {Message}", ex.Message);
            _Logger.LogError("Stack Trace: {StackTrace}", ex.StackTrace);

            // Script failures can arrive wrapped in another exception, so the inner type, message
            // and stack are logged too.
            if (ex.InnerException != null)
            {
                _Logger.LogError("Inner Exception Type: {InnerExceptionType}", ex.InnerException.GetType().Name);
                _Logger.LogError("Inner Exception Message: {InnerMessage}", ex.InnerException.Message);
                _Logger.LogError("Inner Exception Stack Trace: {InnerStackTrace}", ex.InnerException.StackTrace);
            }

            try
            {
                var integrations = await _IntegrationService.GetIntegrations();
                var integration = integrations.FirstOrDefault(x => x.Name == processKey);
                if (integration != null)
                {
                    // Only the message is stored in LastError; the stack trace goes to the log.
                    integration.LastError = ex.Message;
                    await _IntegrationService.UpdateIntegration(integration);
                    _Logger.LogInformation("Integration updated with error message");
                }
                else
                {
                    _Logger.LogWarning("Could not find integration to update with error");
                }
            }
            catch (Exception dbEx)
            {
                _Logger.LogError(dbEx, "Failed to update integration with error message");
            }

            var errorMessage = $"Failed to execute Playwright script for: {processKey}. Error: {ex.Message}";
            return new ExecuteIntegrationProcessResult(false, errorMessage);
        }
    }

    /// <summary>
    /// Lines are split on '\n' and trimmed only for the test, so CRLF endings survive. Any line
    /// starting with "using " is dropped, including statements such as "using var playwright =
    /// ...", which FixPlaywrightCode then adds back.
    /// </summary>
    private static string RemoveUsingStatements(string code)
    {
        var lines = code.Split('\n');
        return string.Join('\n', lines.Where(line => !line.Trim().StartsWith("using ", StringComparison.Ordinal)));
    }

    /// <summary>
    /// Each rewrite first checks for a literal snippet, so a file that already has the target form
    /// is left as is.
    /// </summary>
    private static string FixPlaywrightCode(string code)
    {
        // Removes blocking waits so the calls run as awaits inside the async wrapper. ".Result" is
        // removed first, and it does not match inside ".GetResult()", whose dot is followed by
        // "Get".
        code = code.Replace(".Result", "").Replace("RunAsync().GetAwaiter().GetResult()", "RunAsync()");

        // Prepends a Playwright instance when either the word "playwright" or the CreateAsync call
        // is missing. This is the usual case after RemoveUsingStatements dropped the original
        // using declaration.
        if (!code.Contains("playwright") || !code.Contains("Playwright.CreateAsync"))
        {
            code = "using var playwright = await Playwright.CreateAsync();\n" + code;
        }

        // Turns a plain declaration into a using declaration so the Playwright instance is
        // disposed when the wrapped method ends.
        if (!code.Contains("using var playwright"))
        {
            code = code.Replace("var playwright = await Playwright.CreateAsync();",
                              "using var playwright = await Playwright.CreateAsync();");
        }

        if (!code.Contains("await using var browser"))
        {
            // \w+ captures the browser type, so "var browser = await
            // playwright.Firefox.LaunchAsync" becomes "await using var browser = await
            // playwright.Firefox.LaunchAsync".
            code = Regex.Replace(code,
                @"var browser = await playwright\.(\w+)\.LaunchAsync",
                "await using var browser = await playwright.$1.LaunchAsync");
        }

        if (!code.Contains("await using var context"))
        {
            // The same rewrite for the browser context, so it is disposed asynchronously before
            // the browser.
            code = Regex.Replace(code,
                @"var context = await browser\.NewContextAsync",
                "await using var context = await browser.NewContextAsync");
        }

        if (!code.Contains("await browser.CloseAsync()") && !code.Contains("await playwright.DisposeAsync()"))
        {
            var cleanupCode = new StringBuilder();
            cleanupCode.AppendLine(CultureInfo.InvariantCulture, $"");
            cleanupCode.AppendLine(CultureInfo.InvariantCulture, $"// Cleanup resources");
            code += cleanupCode.ToString();
        }

        return code;
    }

    /// <summary>
    /// In this interpolated verbatim string, doubled braces produce literal braces and doubled
    /// quotes produce quotes in the script. The recorded code runs inside a local async method's
    /// try block, which prints the error to the console and rethrows so Handle can catch it. The
    /// final top-level await makes RunAsync wait for the whole automation.
    /// </summary>
    private static string WrapCodeForExecution(string code)
    {
        return $@"
using Microsoft.Playwright;
using System;
using System.Threading.Tasks;

async Task ExecutePlaywright()
{{
    try
    {{
        {code}
    }}
    catch (Exception ex)
    {{
        Console.WriteLine($""Playwright execution error: {{ex.Message}}"");
        Console.WriteLine($""Stack trace: {{ex.StackTrace}}"");
        throw;
    }}
}}

await ExecutePlaywright();
";
    }

    /// <summary>
    /// Core assemblies come from typeof, so they cannot fail; a failed load of Playwright by name
    /// is rethrown as InvalidOperationException. TryLoadAssembly failures are only logged.
    /// </summary>
    private static Assembly[] PrepareAssemblies(ILogger logger)
    {
        List<Assembly> assemblies = new();

        try
        {
            logger.LogInformation("Loading core assemblies...");
            assemblies.Add(typeof(object).Assembly);
            assemblies.Add(typeof(Console).Assembly);
            assemblies.Add(typeof(IEnumerable<>).Assembly);
            assemblies.Add(typeof(System.Text.RegularExpressions.Regex).Assembly);
            assemblies.Add(typeof(System.Text.StringBuilder).Assembly);
            logger.LogInformation("Core assemblies loaded successfully");

            logger.LogInformation("Loading Playwright assembly...");
            var playwrightAssembly = Assembly.Load("Microsoft.Playwright");
            assemblies.Add(playwrightAssembly);
            logger.LogInformation("Playwright assembly loaded: {AssemblyName}", playwrightAssembly.FullName);

            logger.LogInformation("Loading additional assemblies with fallback...");

            TryLoadAssembly("System.Runtime", assemblies, logger);
            TryLoadAssembly("System.Threading.Tasks", assemblies, logger);
            TryLoadAssembly("netstandard", assemblies, logger);

            // Adds every already-loaded assembly whose full name contains "System." or
            // "Microsoft.", skipping ones already in the list, so the script can use types the
            // host has loaded.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.FullName.Contains("System.") || assembly.FullName.Contains("Microsoft."))
                {
                    if (!assemblies.Contains(assembly))
                    {
                        assemblies.Add(assembly);
                        logger.LogDebug("Added loaded assembly: {AssemblyName}", assembly.FullName);
                    }
                }
            }

            logger.LogInformation("Total assemblies prepared: {Count}", assemblies.Count);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to load assemblies");
            throw new InvalidOperationException("Required assemblies not found. Please ensure .NET Runtime is properly installed.", ex);
        }

        return assemblies.ToArray();
    }

    /// <summary>
    /// Adds the named assembly without a duplicate check. When it is not found, falls back to the
    /// first loaded assembly whose full name starts with the name, ignoring case; for example,
    /// "netstandard" would match a loaded assembly whose full name begins "netstandard". Other
    /// errors are logged and skipped.
    /// </summary>
    private static void TryLoadAssembly(string assemblyName, List<Assembly> assemblies, ILogger logger)
    {
        try
        {
            var assembly = Assembly.Load(assemblyName);
            assemblies.Add(assembly);
            logger.LogInformation("Successfully loaded: {AssemblyName} from {Location}", assemblyName, assembly.Location);
        }
        catch (FileNotFoundException)
        {
            logger.LogWarning("Assembly not found: {AssemblyName} - will try alternatives", assemblyName);

            var alternatives = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.FullName.StartsWith(assemblyName, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();

            if (alternatives != null)
            {
                assemblies.Add(alternatives);
                logger.LogInformation("Found alternative: {AssemblyName}", alternatives.FullName);
            }
            else
            {
                logger.LogWarning("No alternative found for: {AssemblyName}", assemblyName);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error loading assembly: {AssemblyName}", assemblyName);
        }
    }

    /// <summary>
    /// Launching headless Chromium serves as the probe, and it runs on every Handle call. Only a
    /// PlaywrightException whose message contains "Executable doesn't exist" triggers an install.
    /// Any other failure, or a non-zero install exit code, is logged and rethrown.
    /// </summary>
    private static async Task EnsurePlaywrightBrowsersInstalled(ILogger logger)
    {
        try
        {
            logger.LogInformation("Checking if Playwright browsers are installed...");

            using var playwright = await Playwright.CreateAsync();

            try
            {
                await using var browser = await playwright.Chromium.LaunchAsync(new BrowserTypeLaunchOptions
                {
                    Headless = true
                });

                await browser.CloseAsync();
                logger.LogInformation("Playwright browsers are already installed");
            }
            catch (PlaywrightException ex) when (ex.Message.Contains("Executable doesn't exist"))
            {
                logger.LogWarning("Playwright browsers not found. Installing...");

                // Runs Playwright's own command-line entry point with the "install" argument
                // inside this process; an exit code of 0 counts as success.
                var exitCode = Program.Main(new[] { "install" });

                if (exitCode == 0)
                {
                    logger.LogInformation("Playwright browsers installed successfully");
                }
                else
                {
                    throw new InvalidOperationException($"Failed to install Playwright browsers. Exit code: {exitCode}");
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to ensure Playwright browsers are installed");
            throw;
        }
    }
}
