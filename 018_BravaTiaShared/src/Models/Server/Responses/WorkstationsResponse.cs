/*
 * Maps a WORKSTATIONS element to a list of WORKSTATION items, each of which takes its hostname
 * attribute, through the reflection-based InnerElement constructor.
 */
using System.Xml.Linq;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.XML;
using BravaTia.Shared.Models.XML.Attributes;

namespace BravaTia.Shared.Models.Server.Responses;

[ULMXName("WORKSTATIONS")]
public class WorkstationsResponse : InnerElement
{
    public override XMLMessageType MessageType => XMLMessageType.None;

    /// <summary>
    /// Each child named WORKSTATION becomes a WorkstationULMItem appended in document order; the
    /// list stays null when no such child is present.
    /// </summary>
    [ULMArray("WORKSTATION")]
    public List<WorkstationULMItem> Workstations { get; set; }

    public WorkstationsResponse() { }

    public WorkstationsResponse(XElement element) : base(element){}
}

[ULMXName("WORKSTATION")]
public class WorkstationULMItem : InnerElement
{
    [ULM("hostname")]
    public string Hostname { get; set; }

    public override XMLMessageType MessageType => XMLMessageType.None;

    public WorkstationULMItem() { }

    public WorkstationULMItem(XElement element)
        : base(element) { }
}
