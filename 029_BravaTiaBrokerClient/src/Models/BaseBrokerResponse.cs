/*
 * A response record whose HasError is true whenever ErrorMessage is neither null nor empty.
 */
namespace BravaTia.BrokerClient.Models
{
    public record BaseBrokerResponse
    {
        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        public string? ErrorMessage { get; set; }
    }
}
