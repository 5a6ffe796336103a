/*
 * Maps a property to an XML attribute of the given name, and rejects a null, empty or whitespace
 * name with ArgumentNullException.
 */
namespace BravaTia.Shared.Models.XML.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public sealed class ULMAttribute : Attribute
{
    public string Name { get; }

    public ULMAttribute(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentNullException(nameof(name));
        }

        this.Name = name;
    }
}
