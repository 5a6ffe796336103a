using System.Reflection;

namespace BravaTia.CloudBrokerAgent.Helpers.Attributes;

/// <summary>
/// Links one enum field to the type describing its plugin metadata.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public sealed class PluginMetadataAttribute : Attribute
{
    public PluginMetadataAttribute(Type metadataType)
    {
        MetadataType = metadataType;
    }

    public Type MetadataType { get; }

    /// <summary>
    /// Returns the metadata Type associated with the specified enum value.
    /// </summary>
    /// <param name="enumValue">The enum value to retrieve the metadata type for.</param>
    /// <returns>The metadata type, or null if not found.</returns>
    public static Type? GetMetadataType(Enum enumValue)
    {
        // Looks the field up by its name, so a value that matches no declared member, such as a
        // combined or out-of-range value, returns null.
        var field = enumValue.GetType().GetField(enumValue.ToString());
        if (field == null)
        {
            return null;
        }

        return (Attribute.GetCustomAttribute(field, typeof(PluginMetadataAttribute)) as PluginMetadataAttribute)?.MetadataType;
    }
}
