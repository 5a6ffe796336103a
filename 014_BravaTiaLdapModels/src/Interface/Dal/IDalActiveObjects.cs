/*
 * Declares asynchronous storage for active objects, scoped by ActiveObjectType: a read, bulk add
 * and delete of string identifiers, duplicate removal, and anonymizing a user by name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Interface.Dal;

public interface IDalActiveObjects
{
    Task<IList<ActiveObject>> GetActiveObjectsFromDbAsync(ActiveObjectType type);
    Task<bool> AddNewObjectsAsync(List<string> jalderenActiveObjects, ActiveObjectType type);
    Task<bool> DeletedObjectsAsync(List<string> jalderenActiveObjects, ActiveObjectType type);
    Task AnonymizeActiveUserAsync(string userName, string anonymizedValue);
    Task DeleteDuplicatedActiveObjects(ActiveObjectType type);
}
