/*
 * Reads typed settings from an IConfiguration, either the one passed in or one built from a JSON
 * file, and rewrites values in a JSON settings file on disk. Each getter looks up a key under a
 * fixed top-level section ("Settings", "Auth", "PostInstall" or "KafkaSettings") and returns the
 * caller's default when the key is missing, empty or does not parse. Kafka client configs are
 * bound from subsections of "KafkaSettings". The write methods load the whole file, patch
 * "section:property" keys through AddOrUpdateSetting, and save it indented; they do not rebuild
 * Config.
 */
using Confluent.Kafka;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BravaTia.Microservices.Common;

public abstract class AppConfig
{
    protected IConfiguration Config;

    protected AppConfig(IConfiguration сonfiguration)
    {
        Config = сonfiguration;
    }

    /// <summary>
    /// AddJsonFile is not marked optional here, so a missing file makes Build throw.
    /// </summary>
    protected AppConfig(string settingFile = "appsettings.json")
    {
        var builder = new ConfigurationBuilder()
            .AddJsonFile(settingFile);
        Config = builder.Build();
    }

    /// <summary>
    /// GetSection never returns null, so the ?. guards below do not fire; a missing key reads as
    /// null instead.
    /// </summary>
    protected IConfigurationSection Settings => Config.GetSection("Settings");

    #region Get Setting Values

    protected string GetString(string name, string defaultValue = "")
    {
        // An empty string counts as missing, so "Name": "" returns defaultValue.
        return string.IsNullOrEmpty(Settings?[name]) ? defaultValue : Settings[name];
    }

    protected int GetInt(string name, int defaultValue = 0)
    {
        // Any unparsable text falls back, so "8080a" or "" both yield defaultValue.
        return int.TryParse(Settings?[name], out var value) ? value : defaultValue;
    }

    protected bool GetBool(string name, bool defaultValue = false)
    {
        return bool.TryParse(Settings?[name], out var value) ? value : defaultValue;
    }

    protected T GetEnum<T>(string name, T defaultValue = default) where T : struct
    {
        // This goes through GetString, so a missing key becomes "" and TryParse fails into
        // defaultValue; numeric text parses even if the enum does not define that value.
        return Enum.TryParse(GetString(name), out T value) ? value : defaultValue;
    }

    #endregion

    #region Get Sections

    private IConfigurationSection Auth => Config.GetSection("Auth");

    protected string GetAuthValue(string name, string defaultValue = "")
    {
        return string.IsNullOrEmpty(Auth?[name]) ? defaultValue : Auth[name];
    }

    private IConfigurationSection PostInstall => Config.GetSection("PostInstall");

    protected string GetPostInstallValue(string name, string defaultValue = "")
    {
        return string.IsNullOrEmpty(PostInstall?[name]) ? defaultValue : PostInstall[name];
    }

    /// <summary>
    /// A missing or unconvertible value yields default(T).
    /// </summary>
    protected T GetSectionValue<T>(string section, string name)
    {
        return Config.GetSection(section).GetValue<T>(name);
    }

    #endregion

    #region Kafka

    private IConfigurationSection KafkaSettings => Config.GetSection("KafkaSettings");

    /// <summary>
    /// Only string, bool and int are handled; for any other T, value stays null before ChangeType.
    /// defaultValue is an object passed through ChangeType, so GetKafkaValue&lt;int&gt;("Retries",
    /// "5") returns 5 when the key is absent.
    /// </summary>
    protected T GetKafkaValue<T>(string name, object defaultValue = null)
    {
        object value = null;

        if (typeof(T) == typeof(string))
        {
            value = string.IsNullOrEmpty(KafkaSettings?[name]) ? defaultValue ?? "" : KafkaSettings[name];
        }

        if (typeof(T) == typeof(bool))
        {
            value = bool.TryParse(KafkaSettings?[name], out var on) ? on : defaultValue ?? false;
        }

        if (typeof(T) == typeof(int))
        {
            value = int.TryParse(KafkaSettings?[name], out var i) ? i : defaultValue ?? 0;
        }

        return (T)Convert.ChangeType(value, typeof(T));
    }

    /// <summary>
    /// The binder maps keys to ConsumerConfig properties by name and returns null when the
    /// subsection does not exist.
    /// </summary>
    public ConsumerConfig GetConsumerConfig() =>
        KafkaSettings.GetSection("ConsumerConfig").Get<ConsumerConfig>();

    public ConsumerConfig GetConsumerConfig(string section) =>
        KafkaSettings.GetSection(section).Get<ConsumerConfig>();

    public ProducerConfig GetProducerConfig() =>
        KafkaSettings.GetSection("ProducerConfig").Get<ProducerConfig>();

    #endregion

    /// <summary>
    /// Properties come from the runtime type of obj, and each is written as
    /// "sectionName:PropertyName"; the section must already exist at the top level of the file.
    /// </summary>
    public async Task WriteConfigAllPropertiesAsync<T>(string sectionName, T obj, string path = "appsettings.json")
    {
        var json = await File.ReadAllTextAsync(path);
        dynamic jsonObj = JsonConvert.DeserializeObject(json);

        var properties = obj.GetType().GetProperties();
        foreach (var property in properties)
            AddOrUpdateSetting(sectionName + ":" + property.Name, property.GetValue(obj), jsonObj);

        var output = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);

        // save the file async
        await File.WriteAllTextAsync(path, output);
    }

    public async Task WriteConfigPropertyAsync<T>(string sectionName, string property, T obj,
        string path = "appsettings.json")
    {
        var json = await File.ReadAllTextAsync(path);
        dynamic jsonObj = JsonConvert.DeserializeObject(json);

        AddOrUpdateSetting(sectionName + ":" + property, obj, jsonObj);

        var output = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);

        // save the file async
        await File.WriteAllTextAsync(path, output);
    }

    /// <summary>
    /// Only the first two ':' segments are used, so "Kafka:Topic" sets jsonObj["Kafka"]["Topic"]
    /// and any deeper segment is ignored. A null value is stored as JSON null.
    /// </summary>
    private static void AddOrUpdateSetting<T>(string key, T value, dynamic jsonObj)
    {
        try
        {
            var result = key.Split(":")[0];
            if (jsonObj[result] == null)
                throw new Exception("The section doesn't exists");

            if (!string.IsNullOrEmpty(result))
            {
                var name = key.Split(":")[1];
                jsonObj[result][name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                return;
            }

            jsonObj[key] = value;
        }
        catch (Exception e)
        {
            // The error is printed to the console and then rethrown with its stack intact, so the
            // file is never written.
            Console.WriteLine(e);
            throw;
        }
    }
}
