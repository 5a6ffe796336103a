/*
 * Lists the LLM provider backends, each tagged with a route. CursorAi is an alias of CursorAI: it
 * shares value 5 and the route cursor-ai with it.
 */
using BravaTia.BrokerClient.Attributes;

namespace BravaTia.BrokerClient.Models.AIProxy.Enums;


/// <summary>
/// Enum representing supported LLM provider backends.
/// </summary>
public enum LLMProviderType
{
    [ProviderRoute("openai")]
    OpenAI = 1,

    [ProviderRoute("anthropic")]
    Anthropic = 2,

    [ProviderRoute("google")]
    GoogleGemini = 3,

    [ProviderRoute("vertex-ai")]
    VertexAI = 4,

    [ProviderRoute("cursor-ai")]
    CursorAI = 5,

    [ProviderRoute("cursor-ai")]
    CursorAi = CursorAI,
}
