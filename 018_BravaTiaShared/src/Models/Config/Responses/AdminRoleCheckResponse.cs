/*
 * Wraps one boolean Status for an admin role check.
 */
namespace BravaTia.Shared.Models.Config.Responses;

public class AdminRoleCheckResponse
{
    public bool Status { get; set; }
}
