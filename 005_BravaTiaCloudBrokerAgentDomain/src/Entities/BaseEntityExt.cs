namespace BravaTia.CloudBrokerAgent.Domain.Entities;

/// <summary>
/// Base of every stored entity: its LiteDB id and its creation and update times.
/// </summary>
public abstract class BaseEntityExt
{
    public int Id { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime UpdatedOn { get; set; }
}
