/*
 * Defines the GetWorkstationsStatus3 message part, which is written as a MESSAGE element whose
 * type attribute defaults to the name of that message type.
 */
using System.Xml.Linq;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.XML;
using BravaTia.Shared.Models.XML.Attributes;

namespace BravaTia.Shared.Models.Server.Requests;

[ULMXName("MESSAGE", "GetWorkstationsStatus3")]
public class WorkstationsRequest : InnerElement
{
    public override XMLMessageType MessageType => XMLMessageType.GetWorkstationsStatus3;

    [ULM("type")]
    public string Type { get; set; } = XMLMessageType.GetWorkstationsStatus3.ToString();

    public WorkstationsRequest() { }

    /// <summary>
    /// Fills Type from the type attribute of a parsed element, through the base reflection
    /// constructor.
    /// </summary>
    public WorkstationsRequest(XElement rootElement) : base(rootElement) { }
}
