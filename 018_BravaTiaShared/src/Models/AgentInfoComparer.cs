/*
 * Adapts AgentInfo's own equality and hashing to IEqualityComparer; a null first argument is never
 * equal, not even to null.
 */
using System.Diagnostics.CodeAnalysis;

namespace BravaTia.Shared.Models;

public class AgentInfoComparer : IEqualityComparer<AgentInfo>
{
    public bool Equals(AgentInfo? x, AgentInfo? y)
    {
        if (x is null)
        {
            return false;
        }

        return x.Equals(y);
    }
    public int GetHashCode([DisallowNull] AgentInfo obj)
    {
        return obj.GetHashCode();
    }
}
