/*
 * Lists license manager and service types; both JSON libraries write them by name, and their
 * numbers follow declaration order.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
using BravaTia.BrokerClient.Attributes;
using BravaTia.BrokerClient.Models.AIProxy.Enums;

namespace BravaTia.BrokerClient.Models.Enums;

[JsonConverter(typeof(JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
public enum LmType
{
    AutodeskCloud,
    Office365Cloud,
    LinkedInSales,
    Monday,
    ZoomInfo,
    Syncfusion,
    Figma,
    AdobeCloud,
    Bentley,
    JetBrainsCloud,
    Apollo,
    Zoom,
    Canva,

    VertexAi,
    GeminiWorkspaces,
    ClaudeAi,
    LinkedInCompanyPage,
    
    Dummy,
    
    /// <summary>
    /// CursorAi, value 18, is the only member tied by an attribute to an AI provider type, so code
    /// reading AiLicenseType finds no attribute on any other member.
    /// </summary>
    [AiLicenseType(LLMProviderType.CursorAI)]
    CursorAi
}
