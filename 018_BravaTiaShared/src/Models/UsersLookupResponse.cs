/*
 * Wraps a list of User objects in Data.
 */
namespace BravaTia.Shared.Models;

public class UsersLookupResponse
{
    public List<User> Data { get; set; }
}
