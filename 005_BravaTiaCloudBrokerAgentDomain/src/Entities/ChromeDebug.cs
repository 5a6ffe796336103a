/*
 * Stored switch recording whether Chrome debugging is on.
 */
namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class ChromeDebug : BaseEntityExt
{
    public const string CollectionName = "chromedebug";
    public bool DebugEnable { get; set; }
}
