/*
 * Identifies a socket client by user name and customer id, with equality that ignores the case of
 * the user name.
 */
using System;

namespace BravaTia.Shared.Models.Notifications;

public class SocketNotificationClientInfo
{
    public string Username { get; set; }
    public string CustomerId { get; set; }

    /// <summary>
    /// Computed on every read rather than stored, so it always shows the current time.
    /// </summary>
    public DateTime SubscribedAt => DateTime.Now;
    
    public override string ToString() => $"{nameof(Username)}={Username}, {nameof(CustomerId)}={CustomerId}, {nameof(SubscribedAt)}={SubscribedAt}";

    public override bool Equals(object obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requires an exact runtime type match, so objects of different types are never equal.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals(obj as SocketNotificationClientInfo);
    }

    /// <summary>
    /// Upper-casing matches the case-insensitive Equals, so "Bob" and "BOB" hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Username?.ToUpperInvariant(), CustomerId);

    private bool Equals(SocketNotificationClientInfo other)
    {
        if (other == null)
        {
            return false;
        }

        return Username.Equals(other.Username, StringComparison.InvariantCultureIgnoreCase) && CustomerId == other.CustomerId;
    }
}
