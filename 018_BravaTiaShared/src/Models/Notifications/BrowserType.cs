/*
 * Browser kinds, with Other for any browser not listed.
 */
namespace BravaTia.Shared.Models.Notifications;

public enum BrowserType
{
    Edge,
    Opera,
    Chrome,
    IE,
    Firefox,
    Safari,
    Other,
}
