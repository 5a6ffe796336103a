/*
 * Stored record of one credential data length, kept as an integer.
 */
namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class ProtectedDataLenght : BaseEntityExt
{
    public const string CollectionName = "ProtectedDataLenght";
    public int CredentialsDataLenght { get; set; }
}
