/*
 * Lets collections compare subscriptions by handing off to the model's own Equals and GetHashCode.
 */
#nullable enable

namespace BravaTia.Shared.Models.Notifications
{
    public class PushSubscriptionModelComparer: IEqualityComparer<PushSubscriptionModel?>
    {
        public bool Equals(PushSubscriptionModel? x, PushSubscriptionModel? y)
        {
            // A null first argument never matches, even when the second one is null too.
            if (x == null)
            {
                return false;
            }

            return x.Equals(y);
        }

        public int GetHashCode(PushSubscriptionModel? obj)
        {
            return obj.GetHashCode();
        }
    }
}
