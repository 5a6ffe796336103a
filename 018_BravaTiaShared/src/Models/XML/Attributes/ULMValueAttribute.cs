/*
 * Marker that picks the property holding an element's text content.
 */
namespace BravaTia.Shared.Models.XML.Attributes;

public sealed class ULMValueAttribute : Attribute
{
    public ULMValueAttribute()
    {
    }
}
