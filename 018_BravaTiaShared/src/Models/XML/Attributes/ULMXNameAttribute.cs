/*
 * Gives a class its XML element name and, if wanted, a type string; both constructors reject blank
 * values with ArgumentNullException.
 */
namespace BravaTia.Shared.Models.XML.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ULMXNameAttribute : Attribute
{
    public string Name { get; }
    public string Type { get; }

    public ULMXNameAttribute(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentNullException(nameof(name));
        }

        this.Name = name;
    }

    /// <summary>
    /// Only this overload sets Type, so with the one-argument form it stays null, and
    /// InnerElement.ToXElement reads only Name.
    /// </summary>
    public ULMXNameAttribute(string name, string type)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentNullException(nameof(name));
        }

        if (string.IsNullOrWhiteSpace(type))
        {
            throw new ArgumentNullException(nameof(type));
        }

        this.Name = name;
        this.Type = type;
    }
}
