/*
 * Exposes PersonalDashboardAgentActionsClientInfo's own Equals and GetHashCode as an
 * IEqualityComparer; a null first argument never compares equal, not even when the second argument
 * is also null.
 */
using System.Diagnostics.CodeAnalysis;

namespace BravaTia.Shared.Models;

public class PersonalDashboardAgentActionsClientInfoComparer : IEqualityComparer<PersonalDashboardAgentActionsClientInfo>
{
    public bool Equals(PersonalDashboardAgentActionsClientInfo? x, PersonalDashboardAgentActionsClientInfo? y)
    {
        if (x is null)
        {
            return false;
        }

        return x.Equals(y);
    }
    public int GetHashCode([DisallowNull] PersonalDashboardAgentActionsClientInfo obj)
    {
        return obj.GetHashCode();
    }
}
