/*
 * Declares asynchronous batch user operations: add and remove take DirectoryEntity lists, while
 * update takes UpdatedEntities items.
 */
using BravaTia.Ldap.Models.Class;
using System.Collections.Generic;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Request;

namespace BravaTia.Ldap.Models.Interface;

public interface IWorker
{
    Task AddUsersBatchAsync(IList<DirectoryEntity> entities);
    Task RemoveUsersBatchAsync(IList<DirectoryEntity> entities);
    Task UpdateUsersBatchAsync(IList<UpdatedEntities> entities);
}
