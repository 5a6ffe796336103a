using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions;

public static class LmTypeHelper
{
    /// <summary>
    /// The output format of the same name as the licence manager type, else the generic format.
    /// </summary>
    public static BrokerOutPutFormat GetLmTypefetch(LmType lmType)
        => Enum.TryParse(lmType.ToString(), out BrokerOutPutFormat format) ? format : BrokerOutPutFormat.BravaTiaGeneric;
}
