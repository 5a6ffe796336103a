/*
 * Maps each LmType member to an LLM provider type through the AiLicenseTypeAttribute placed on the
 * enum field, and answers whether a member has such a mapping. The static methods and the LmType
 * extension wrappers all read one frozen map.
 */
using System.Collections.Frozen;
using BravaTia.BrokerClient.Models.AIProxy.Enums;
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Attributes;

[AttributeUsage(AttributeTargets.Field)]
public class AiLicenseTypeAttribute(LLMProviderType llmProviderType) : Attribute
{
    public LLMProviderType LlmProviderType { get; } = llmProviderType;

    /// <summary>
    /// Built once, when the type is first used, by reflecting over every LmType value. Members
    /// without the attribute get no entry, so lookups for them return false or null.
    /// </summary>
    private static readonly FrozenDictionary<LmType, LLMProviderType> AiLicenseTypes =
        Enum.GetValues<LmType>()
            .Select(value => new
            {
                Value = value,
                Attribute = typeof(LmType).GetField(value.ToString())
                    .GetCustomAttributes(typeof(AiLicenseTypeAttribute), false)
                    .OfType<AiLicenseTypeAttribute>()
                    .FirstOrDefault()
            })
            .Where(x => x.Attribute != null)
            .ToFrozenDictionary(x => x.Value, x => x.Attribute!.LlmProviderType);

    public static bool IsAiLicenseType(LmType lmType) => AiLicenseTypes.ContainsKey(lmType);

    public static LLMProviderType? GetLlmProviderType(LmType lmType)
    {
        return AiLicenseTypes.TryGetValue(lmType, out var providerType) ? providerType : null;
    }
}
