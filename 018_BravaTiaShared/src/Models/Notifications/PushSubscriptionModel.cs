/*
 * Extends a Web Push subscription with an Id, username, subscription time, browser type and
 * customer id. Equality and hashing use only username (case-insensitive), browser type and
 * customer id. As a result, two subscriptions with different endpoints or Ids still count as
 * equal, so hash-based collections keep one per username, browser and customer.
 */
using Lib.Net.Http.WebPush;

namespace BravaTia.Shared.Models.Notifications;

public class PushSubscriptionModel : PushSubscription
{
    public int Id { get; set; }
    public string Username { get; set; }
    public DateTime SubscribedAt { get; set; }
    public BrowserType BrowserType { get; set; }
    public string CustomerId { get; set; }

    public override string ToString()
    {
        return $"[[Id: {Id}], [Username: {Username}], [SubscribedAt: {SubscribedAt}], [BrowserType: {BrowserType}], [CustomerId: {CustomerId}]]";
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // The exact type check means an instance of a subclass never equals an instance of this
        // class.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals(obj as PushSubscriptionModel);
    }

    public override int GetHashCode()
    {
        // Hashing ignores case to match Equals, so ADMIN and admin with the same browser and
        // customer produce the same hash.
        var usernameHash = Username == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(Username);
        return HashCode.Combine(usernameHash, (int)BrowserType, CustomerId);
    }

    private bool Equals(PushSubscriptionModel other)
    {
        if (other == null)
        {
            return false;
        }

        // Customer ids are compared with case, while usernames are not.
        return Username.Equals(other.Username, StringComparison.InvariantCultureIgnoreCase) && (BrowserType == other.BrowserType) && CustomerId == other.CustomerId;
    }
}
