/*
 * Extension wrappers that let an LmType value query AiLicenseTypeAttribute's cached map for its
 * license status and provider.
 */
using BravaTia.BrokerClient.Attributes;
using BravaTia.BrokerClient.Models.AIProxy.Enums;
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Extensions;

public static class LmTypeExtensions
{
    public static bool IsAiLicenseType(this LmType lmType) => AiLicenseTypeAttribute.IsAiLicenseType(lmType);

    public static LLMProviderType? GetLlmProviderType(this LmType lmType) => AiLicenseTypeAttribute.GetLlmProviderType(lmType);
}
