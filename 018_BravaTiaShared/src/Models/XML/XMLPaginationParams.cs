/*
 * A PAGING element that carries a record window, sort column, direction and search text as string
 * attributes; the defaults are start 0, end 30, direction ASC, and sort and search empty.
 */
using System.Xml.Linq;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.XML.Attributes;

namespace BravaTia.Shared.Models.XML;

[ULMXName("PAGING")]
public sealed class XMLPaginationParams : InnerElement
{
    public override XMLMessageType MessageType => XMLMessageType.None;

    [ULM("start_record")]
    public string Start { get; set; } = "0";
    [ULM("end_record")]
    public string End { get; set; } = "30";
    [ULM("sort")]
    public string Sort { get; set; } = "";
    [ULM("dir")]
    public string Direction { get; set; } = "ASC";
    [ULM("search")]
    public string Search { get; set; } = "";

    public XMLPaginationParams() { }

    /// <summary>
    /// Fills the five attributes from a parsed PAGING element, and any attribute that is missing
    /// keeps its default.
    /// </summary>
    public XMLPaginationParams(XElement rootElement) : base(rootElement) { }
}
