/*
 * Marks a list property whose items are read from child elements named ItemName; a blank name
 * throws when the attribute is read.
 */
namespace BravaTia.Shared.Models.XML.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public sealed class ULMArrayAttribute : Attribute
{
    public string ItemName { get; }

    public ULMArrayAttribute(string itemName)
    {
        if (string.IsNullOrWhiteSpace(itemName))
        {
            throw new ArgumentNullException(nameof(itemName));
        }

        this.ItemName = itemName;
    }
}
