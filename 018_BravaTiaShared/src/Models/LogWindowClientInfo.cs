/*
 * Identifies a connected log-window client by user, customer and connection time.
 */
namespace BravaTia.Shared.Models;

public class LogWindowClientInfo
{
    public string Username { get; set; }

    public string CustomerId { get; set; }
    /// <summary>
    /// Defaults to local time at construction, and Equals compares it as well, so separately built
    /// instances match only when ConnectedAt is set equal.
    /// </summary>
    public DateTime ConnectedAt { get; set; } = DateTime.Now;

    /// <inheritdoc />
    public override string ToString()
    {
        return $"Username={Username}, CustomerId={CustomerId}, ConnectedAt={ConnectedAt}";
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

        // The exact runtime type must match, so a subclass instance never compares equal.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return Equals(obj as LogWindowClientInfo);
    }
    public override int GetHashCode()
    {
        return HashCode.Combine(Username, CustomerId);
    }
    private bool Equals(LogWindowClientInfo other)
    {
        if (other == null)
        {
            return false;
        }

        // Username is compared ignoring case, while CustomerId and ConnectedAt must match exactly.
        return  
            Username.Equals(other.Username, StringComparison.InvariantCultureIgnoreCase) &&
            CustomerId == other.CustomerId && ConnectedAt == other.ConnectedAt;
    }
}
