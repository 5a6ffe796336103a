/*
 * Recipient data: an email string and a customer GUID string.
 */
namespace BravaTia.NotificationService.Classes;

public class Address
{
    public string Email { get; set; }
    public string CustomerGuid { get; set; }
}
