/*
 * Registers an options type bound to a configuration section and lets callers change it by
 * rewriting that section inside a JSON settings file under the content root. Reads go through
 * IOptionsMonitor. Each update reads the whole file into a JObject, replaces the section and
 * writes the file back indented. The UpdateWithReload variants then reload the configuration root
 * so the new values can reach the monitor.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.WritableOptions;

public class WritableOptions<T> : IWritableOptions<T> where T : class, new()
{
    private readonly IWebHostEnvironment _environment;
    private readonly IOptionsMonitor<T> _options;
    private readonly IConfigurationRoot _configuration;
    /// <summary>
    /// Holds the section's Key, which is its last path segment, and updates write it as a top-level
    /// property; a section at "A:B" is written to "B" at the root of the file.
    /// </summary>
    private readonly string _section;
    private readonly string _file;

    public WritableOptions(
        IWebHostEnvironment environment,
        IOptionsMonitor<T> options,
        IConfigurationRoot configuration,
        string section,
        string file)
    {
        _environment = environment;
        _options = options;
        _configuration = configuration;
        _section = section;
        _file = file;
    }

    public T Value => _options.CurrentValue;
    public T Get(string name) => _options.Get(name);

    public void Update(Action<T> applyChanges)
    {
        UpdateBaseAction(applyChanges);
    }

    public void Update(T obj)
    {
        UpdateBaseObject(obj);
    }

    public void UpdateWithReload(Action<T> applyChanges)
    {
        UpdateBaseAction(applyChanges);
        _configuration.Reload();
    }

    public void UpdateWithReload(T obj)
    {
        UpdateBaseObject(obj);
        _configuration.Reload();
    }

    private void UpdateBaseObject(T obj)
    {
        var fileProvider = _environment.ContentRootFileProvider;
        var fileInfo = fileProvider.GetFileInfo(_file);
        // PhysicalPath is null when the file provider has no disk path for the file, and
        // File.ReadAllText then throws.
        var physicalPath = fileInfo.PhysicalPath;

        var jObject = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(physicalPath));

        // A file holding only the JSON null leaves nothing to update, so the method returns
        // without writing.
        if (jObject is null)
        {
            return;
        }

        jObject[_section] = JObject.Parse(JsonConvert.SerializeObject(obj));

        File.WriteAllText(physicalPath, JsonConvert.SerializeObject(jObject, Formatting.Indented));
    }

    private void UpdateBaseAction(Action<T> applyChanges)
    {
        var fileProvider = _environment.ContentRootFileProvider;
        var fileInfo = fileProvider.GetFileInfo(_file);
        var physicalPath = fileInfo.PhysicalPath;

        var jObject = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(physicalPath));

        if (jObject is null)
        {
            return;
        }

        // Starts from the section already in the file, or from the current monitored value when
        // the file lacks that section.
        T? sectionObject = jObject.TryGetValue(_section, out var section) ?
            JsonConvert.DeserializeObject<T>(section.ToString()) :
            Value;

        if (sectionObject is null)
        {
            return;
        }

        applyChanges(sectionObject);

        jObject[_section] = JObject.Parse(JsonConvert.SerializeObject(sectionObject));

        File.WriteAllText(physicalPath, JsonConvert.SerializeObject(jObject, Formatting.Indented));
    }
}

public static class WritableOptionsExtension
{
    public static void AddConfigureWritable<T>(
        this IServiceCollection services,
        IConfigurationSection section,
        string? file = null) where T : class, new()
    {
        // The file is chosen once at registration: ASPNETCORE_ENVIRONMENT=Development gives
        // appsettings.Development.json, and an unset variable gives appsettings.json.
        file ??= GetFile();

        services.Configure<T>(section);
        services.AddTransient<IWritableOptions<T>>(provider =>
        {
            // Throws InvalidCastException if the registered IConfiguration is not an
            // IConfigurationRoot.
            var configuration = (IConfigurationRoot)provider.GetRequiredService<IConfiguration>();
            var environment = provider.GetRequiredService<IWebHostEnvironment>();
            var options = provider.GetRequiredService<IOptionsMonitor<T>>();

            return new WritableOptions<T>(environment, options, configuration, section.Key, file);
        });
    }

    private static string GetFile()
    {
        var baseFile = "appsettings";
        var environmentName = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
        baseFile = string.IsNullOrEmpty(environmentName) ? baseFile : baseFile + "." + environmentName;
        return baseFile + ".json";
    }
}
