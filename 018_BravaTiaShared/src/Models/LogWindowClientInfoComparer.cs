/*
 * Exposes LogWindowClientInfo's own Equals and GetHashCode as an IEqualityComparer; a null first
 * argument never compares equal, not even to another null.
 */
using System.Diagnostics.CodeAnalysis;

namespace BravaTia.Shared.Models;

public class LogWindowClientInfoComparer : IEqualityComparer<LogWindowClientInfo>
{
    public bool Equals(LogWindowClientInfo? x, LogWindowClientInfo? y)
    {
        if (x is null)
        {
            return false;
        }

        return x.Equals(y);
    }
    public int GetHashCode([DisallowNull] LogWindowClientInfo obj)
    {
        return obj.GetHashCode();
    }
}
