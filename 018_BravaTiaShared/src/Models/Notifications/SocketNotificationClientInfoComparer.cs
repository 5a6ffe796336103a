/*
 * Equality comparer that defers to the class's own Equals and GetHashCode.
 */
using System.Collections.Generic;

namespace BravaTia.Shared.Models.Notifications;

public class SocketNotificationClientInfoComparer : IEqualityComparer<SocketNotificationClientInfo>
{
    public bool Equals(SocketNotificationClientInfo x, SocketNotificationClientInfo y)
    {
        if (x == null)
        {
            return false;
        }
        
        // Resolves to the public Equals(object) override, because the typed overload is private.
        return x.Equals(y);
    }

    public int GetHashCode(SocketNotificationClientInfo obj) => obj.GetHashCode();
}
