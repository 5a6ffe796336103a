/*
 * Names a user by id and the TimeFrame to ask about.
 */
using BravaTia.Shared.Enums;

namespace BravaTia.Shared.Models.Server.Requests;

public class ProjectUsageForUserRequest
{
    public int UserId { get; set; }

    public TimeFrame TimeFrame { get; set; }
}
