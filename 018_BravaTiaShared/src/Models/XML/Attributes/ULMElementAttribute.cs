/*
 * Maps a property to a single child element of the given name; a null, empty or whitespace name
 * throws ArgumentNullException.
 */
namespace BravaTia.Shared.Models.XML.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class ULMElementAttribute : Attribute
{
    public string Name { get; }

    public ULMElementAttribute(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentNullException(nameof(name));
        }

        this.Name = name;
    }
}
