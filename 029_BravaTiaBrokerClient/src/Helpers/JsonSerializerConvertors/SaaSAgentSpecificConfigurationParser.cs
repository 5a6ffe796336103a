using BravaTia.BrokerClient.Models.CloudBrokerAgent.SpecificConfiguration;
using System.Reflection;
using Newtonsoft.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;
public static class SaaSAgentSpecificConfigurationParser
{
    /// <summary>
    /// Get the specific configuration object from the JSON string
    /// Use this method when you know the type of the object that you want to get. Also use the SpecificConfigurationType enum to know the available configurations
    /// </summary>
    public static T GetSpecificConfiguration<T>(SpecificConfigurationType configurationType, string json)
    {
        var configType = GetConfigurationTypeFromEnum(configurationType);
        if (configType == null)
            throw new ArgumentException($"No configuration type found for {configurationType}");

        // The check runs before deserializing, so a T not assignable from the attribute's
        // ObjectType fails fast without parsing the JSON.
        if (!typeof(T).IsAssignableFrom(configType))
            throw new ArgumentException($"Type {configType.Name} is not assignable to {typeof(T).Name}");

        // Newtonsoft deserializes into the attribute-declared type, not into T, so converters and
        // attributes on that concrete type apply.
        var specificConfigurationObject = Newtonsoft.Json.JsonConvert.DeserializeObject(json, configType);

        return (T)specificConfigurationObject;
    }

    /// <summary>
    /// Get the specific configuration object from the JSON string
    /// Use this method when you don't know the type of the object that you want to get
    /// </summary>
    public static dynamic GetSpecificConfiguration(SpecificConfigurationType configurationType, string json)
    {
        var configType = GetConfigurationTypeFromEnum(configurationType);
        if (configType == null)
            throw new ArgumentException($"No configuration type found for {configurationType}");

        return Newtonsoft.Json.JsonConvert.DeserializeObject(json, configType);
    }

    /// <summary>
    /// Deserializes straight to ListTenantsConfiguration without the enum lookup, so it needs no
    /// SpecificConfigurationType value.
    /// </summary>
    public static ListTenantsConfiguration GetWhiteListConfiguration(string json)
    {
         return JsonConvert.DeserializeObject<ListTenantsConfiguration>(json);
    }

    /// <summary>
    /// Returns null when the enum member has no SpecificConfigurationAttribute or no member matches
    /// the name; both public overloads turn that into ArgumentException.
    /// </summary>
    private static Type GetConfigurationTypeFromEnum(SpecificConfigurationType configurationType)
    {
        Type type = typeof(SpecificConfigurationType);
        MemberInfo[] memInfo = type.GetMember(configurationType.ToString());

        if (memInfo.Length == 0)
            return null;

        var specConfigAttr = memInfo[0].GetCustomAttribute<SpecificConfigurationAttribute>();
        return specConfigAttr?.ObjectType;
    }
}
