/*
 * Picks a concrete InnerElement for a parsed child by its local name. Only WORKSTATIONS is
 * recognised, and any other name returns null, which ULMMessageRoot then skips.
 */
using System.Xml.Linq;
using BravaTia.Shared.Models.Server.Responses;
using BravaTia.Shared.Models.XML;

namespace BravaTia.Shared.Models.XML;

public static class ElementFactory
{
    public static InnerElement Create(XElement xElement)
    {
        if (xElement == null)
        {
            throw new ArgumentNullException();
        }

        switch (xElement.Name.LocalName)
        {
            case "WORKSTATIONS":
                return new WorkstationsResponse(xElement);
        }

        return null;
    }
}
