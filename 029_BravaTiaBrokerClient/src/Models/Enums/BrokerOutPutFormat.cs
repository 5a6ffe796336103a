/*
 * Lists the license manager output formats a broker can report. Each member carries a Description,
 * and the custom converters for both JSON libraries turn that Description into the text that is
 * sent. Numeric values follow declaration order from FLEXlm at 0 to HTML at 23.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;

namespace BravaTia.BrokerClient.Models.Enums;

/// <summary>
/// Both converters are custom and may rely on the Description text, which differs from the member
/// name for BravaTiaGeneric and FlexNetEmbedded.
/// </summary>
[Newtonsoft.Json.JsonConverter(typeof(BrokerOutPutFormatConverterNSJson))]
[JsonConverter(typeof(BrokerOutPutFormatConverter))]
public enum BrokerOutPutFormat
{
    [Description("FLEXlm")]
    FLEXlm,

    [Description("MathLM")]
    MathLM,

    [Description("LUM")]
    LUM,

    [Description("RMS")]
    RMS,

    [Description("HASP")]
    HASP,

    [Description("LMX")]
    LMX,

    [Description("RLM")]
    RLM,

    [Description("DSLS")]
    DSLS,

    [Description("BetaLM")]
    BetaLM,

    /// <summary>
    /// Description text "BravaTia Generic" has a space, while ToString gives "BravaTiaGeneric", so
    /// text read by name and text read by Description do not match here.
    /// </summary>
    [Description("BravaTia Generic")]
    BravaTiaGeneric,

    [Description("EPDM")]
    EPDM,
    
    [Description("SPLM")]
    SPLM,
    
    [Description("CodeMeter")]
    CodeMeter,
    
    [Description("LSDYNA")]
    LSDYNA,
    
    [Description("SlickEdit")]
    SlickEdit,
    
    [Description("GreenHills")]
    GreenHills,
    
    [Description("Licman")]
    Licman,
    
    [Description("Olicense")]
    Olicense,
    [Description("Altium")]
    Altium,
    [Description("ArcGISOnline")]
    ArcGISOnline,
    [Description("AutodeskCloud")]
    AutodeskCloud,

    [Description("FlexNet Embedded")]
    FlexNetEmbedded,
    [Description("Office365Cloud")]
    Office365Cloud,
    /// <summary>
    /// Adding a member before this one would move HTML away from 23 and shift the value of every
    /// member after the insert.
    /// </summary>
    [Description("HTML")]
    HTML
}
