/*
 * Parses a raw ULM document into the child elements it recognises, and writes those elements back
 * as unformatted XML under a new ULM root.
 */
using System.Xml.Linq;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.XML.Attributes;

namespace BravaTia.Shared.Models.XML;

[ULMXName("ULM")]
public class ULMMessageRoot
{
    public List<InnerElement> Elements { get; set; }

    public ULMMessageRoot()
    {
    }

    public ULMMessageRoot(string rawXML)
    {
        // XElement.Parse throws an XmlException on malformed input before any state is set.
        var root = XElement.Parse(rawXML);

        // A root with any other name returns early and leaves Elements null.
        if (string.CompareOrdinal(root.Name.LocalName, "ULM") != 0)
        {
            return;
        }

        Elements = new List<InnerElement>();
        foreach (var xElement in root.Elements())
        {
            // Children the factory does not recognise are dropped, so a parse followed by ToXML
            // keeps only the recognised elements.
            InnerElement innerElement = ElementFactory.Create(xElement);
            if (innerElement != null)
            {
                Elements.Add(innerElement);
            }
        }
    }

    public string ToXML()
    {
        var rootXElement = new XElement("ULM");

        foreach (var innerElement in this.Elements)
        {
            var xElement = innerElement.ToXElement();
            rootXElement.Add(xElement);
        }

        // DisableFormatting writes the output on one line, without indentation.
        return rootXElement.ToString(SaveOptions.DisableFormatting);
    }
}
