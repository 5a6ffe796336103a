/*
 * Carries a user name that is set once through the primary constructor.
 */
namespace BravaTia.Shared.Models.Config.Requests;

public class AdminRoleCheckRequest(string userName)
{
    public string UserName { get; } = userName;
}
