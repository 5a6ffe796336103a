/*
 * GetUserId yields a nullable id for a user name, and GetUsersLookup returns the user list.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;

namespace BravaTia.Shared.DI;

public interface IUserService
{
    Task<int?> GetUserId(string username);
    Task<ServiceResult<LookupResponse>> GetUsersLookup();
}
