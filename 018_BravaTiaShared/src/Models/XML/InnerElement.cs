/*
 * Base for the parts of an XML message, which map themselves to and from XElement trees by
 * reflection over the ULM attributes on their properties. The parsing constructor fills string
 * properties from attributes, then builds nested elements and item lists from children, then sets
 * text content. ToXElement walks the same annotations in reverse. Nested and item types need a
 * public constructor that takes an XElement, and list property types need a public parameterless
 * constructor, because Activator with BindingFlags.Default searches only public instance
 * constructors.
 */
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.XML.Attributes;
using System.Reflection;
using System.Xml.Linq;

namespace BravaTia.Shared.Models.XML;

public abstract class InnerElement
{
    public abstract XMLMessageType MessageType { get; }

    protected InnerElement()
    {
    }

    protected InnerElement(XElement rootElement)
    {
        // The property array is read once and reused by every pass below.
        var properties = GetType().GetProperties();

        // For each XML attribute, the first property whose ULM name matches with an ordinal,
        // case-sensitive comparison gets the raw string value, so mapped properties must be of
        // type string; attributes that match nothing are ignored.
        foreach (var attribute in rootElement.Attributes())
        {
            foreach (var propInfo in properties)
            {
                ULMAttribute ulmAttr = propInfo.GetCustomAttribute<ULMAttribute>();
                if (ulmAttr != null)
                {
                    if (string.CompareOrdinal(ulmAttr.Name, attribute.Name.LocalName) == 0)
                    {
                        propInfo.SetValue(this, attribute.Value);
                        break;
                    }
                }
            }
        }

        // Every child element is checked against every property, and with no break one child can
        // fill several properties.
        foreach (var innerElement in rootElement.Elements())
        {
            foreach (var propInfo in properties)
            {
                ULMElementAttribute innerElAttr = propInfo.GetCustomAttribute<ULMElementAttribute>();

                if (innerElAttr != null)
                {
                    if (string.CompareOrdinal(innerElAttr.Name, innerElement.Name.LocalName) == 0)
                    {
                        // Builds the property's type through its XElement constructor, which runs
                        // this same constructor again for that subtree; continue then moves to the
                        // next property and skips the array check for this one.
                        var value = Activator.CreateInstance(propInfo.PropertyType, BindingFlags.Default, null, [innerElement], null, null);
                        propInfo.SetValue(this, value);
                        continue;
                    }
                }

                ULMArrayAttribute ulmArr = propInfo.GetCustomAttribute<ULMArrayAttribute>();

                if (ulmArr != null)
                {
                    string itemName = ulmArr.ItemName;
                    if (String.CompareOrdinal(innerElement.Name.LocalName, itemName) == 0)
                    {
                        var propertyType = propInfo.PropertyType;

                        // The list is created only when the first matching child appears, so with
                        // no matches the property keeps its earlier value, often null.
                        if (propInfo.GetValue(this) == null)
                        {
                            var value = Activator.CreateInstance(propertyType, BindingFlags.Default, null, [], null, null);
                            propInfo.SetValue(this, value);
                        }

                        // The first generic argument is the item type, so for
                        // List<WorkstationULMItem> each WORKSTATION child becomes new
                        // WorkstationULMItem(child); a list type with no generic argument gets
                        // nothing added.
                        var listType = propInfo.PropertyType.GenericTypeArguments.FirstOrDefault();
                        if (listType != null)
                        {
                            var item = Activator.CreateInstance(listType, BindingFlags.Default, null, [innerElement], null, null);
                            ((System.Collections.IList)propInfo.GetValue(this)).Add(item);
                        }
                    }
                }
            }
        }

        // XElement.Value joins the text of all descendants, so text inside child elements also
        // counts here; the value goes to the first ULMValue property, if one exists.
        if (!string.IsNullOrWhiteSpace(rootElement.Value))
        {
            var valueProperty = properties.FirstOrDefault(p => p.GetCustomAttribute<ULMValueAttribute>() != null);

            if (valueProperty != null)
            {
                valueProperty.SetValue(this, rootElement.Value);
            }
        }
    }

    /// <summary>
    /// Rebuilds an element from the same annotations; a class with no ULMXName attribute becomes an
    /// empty element named after the class, and none of its properties are written.
    /// </summary>
    public XElement ToXElement()
    {
        var xRootName = GetType().GetCustomAttribute<ULMXNameAttribute>()?.Name;
        if (string.IsNullOrWhiteSpace(xRootName))
        {
            return new XElement(GetType().Name);
        }

        var xElement = new XElement(xRootName);

        var properties = GetType().GetProperties();

        foreach (var property in properties)
        {
            var ulmAttributeAttr = property.GetCustomAttribute<ULMAttribute>();

            // The checks run in the order ULM, ULMValue, ULMElement, ULMArray, so a property with
            // more than one of these annotations is written only under the first one.
            if (ulmAttributeAttr != null)
            {
                // Null values are written as empty strings, so the attribute is always present;
                // XMLPaginationParams with its defaults gets start_record 0, end_record 30, dir
                // ASC, and sort and search empty.
                xElement.Add(new XAttribute(ulmAttributeAttr.Name, property.GetValue(this) ?? string.Empty));
            }
            else if (property.GetCustomAttribute<ULMValueAttribute>() != null)
            {
                var value = property.GetValue(this);

                if (value != null)
                {
                    // A null value leaves the element's content as it is.
                    xElement.SetValue(value);
                }
            }
            else if (property.GetCustomAttribute<ULMElementAttribute>() != null)
            {
                var internalElement = property.GetValue(this) as InnerElement;

                if (internalElement != null)
                {
                    xElement.Add(internalElement.ToXElement());
                }
            }
            else if (property.GetCustomAttribute<ULMArrayAttribute>() != null &&
                property.PropertyType.GenericTypeArguments.FirstOrDefault() != null)
            {
                var internalElements = ((System.Collections.IEnumerable)property.GetValue(this));

                if (internalElements != null)
                {
                    foreach (var item in internalElements)
                    {
                        var internalElement = item as InnerElement;
                        if (internalElement != null)
                        {
                            xElement.Add(internalElement.ToXElement());
                        }
                    }
                }
            }
        }

        return xElement;
    }
}
