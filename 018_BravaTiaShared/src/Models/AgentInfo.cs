/*
 * Describes an agent by host, address, user, session and version, with value equality so it can
 * serve as a set or dictionary key. Only HostName, UserName, CustomerId and SessionID take part in
 * Equals and GetHashCode. The settable logging and project fields can therefore change without
 * moving an instance within a hash set.
 */
namespace BravaTia.Shared.Models;

public class AgentInfo
{
    public string HostName { get; }
    public string IpAddress { get; }
    public string UserName { get; }
    public string CustomerId { get; }
    public string SessionID { get; }
    public string AgentVer { get; }
    public string AgentUTC { get; }
    public string LogsPath { get; set; }
    public string MinimumLogEventLevel { get; set; }
    public int ActiveProjectId { get; set; } = -1;
    public string ProjectEnvironmentVariableValue { get; set; } = string.Empty;

    public AgentInfo(string hostName, string ipAddress, string userName, string sessionId, string agentVer, string agentUtc,
        string customerId)
    {
        HostName = hostName;
        IpAddress = ipAddress;
        UserName = userName;
        SessionID = sessionId;
        AgentVer = agentVer;
        AgentUTC = agentUtc;
        CustomerId = customerId;
    }

    /// <summary>
    /// Omits CustomerId and SessionID, so two unequal agents can print the same text.
    /// </summary>
    public override string ToString()
    {
        return $"{UserName}, {HostName}, {IpAddress}, {AgentVer}";
    }

    /// <inheritdoc />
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

        // An exact type match is required, so a subclass instance never equals an AgentInfo.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return Equals(obj as AgentInfo);
    }
    public override int GetHashCode()
    {
        // UserName is upper-cased to mirror the case-insensitive comparison in Equals, so "Bob"
        // and "BOB" produce the same hash.
        return HashCode.Combine(HostName, UserName?.ToUpperInvariant(), CustomerId, SessionID);
    }
    private bool Equals(AgentInfo other)
    {
        if (other == null)
        {
            return false;
        }

        bool hostNameEqual = HostName == other.HostName;

        bool userNameEqual = UserName.Equals(other.UserName, StringComparison.InvariantCultureIgnoreCase);
        bool customerIdEqual = CustomerId == other.CustomerId;
        bool sessionIdEqual = SessionID == other.SessionID;

        return hostNameEqual && userNameEqual && customerIdEqual && sessionIdEqual;
    }
}
