/*
 * Keeps the stored active users and computers in step with name lists that callers pass in. Reads
 * go through the base class's condition-list queries. Writes go through its upsert and delete
 * helpers, or through a session and transaction opened on the shared session factory.
 * AddNewObjectsAsync and DeletedObjectsAsync both start from the per-type list returned by
 * GetActiveObjectsFromDbAsync, so they see at most one row per exact name.
 * DeleteDuplicatedActiveObjects works on the full list and matches names while ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using NHibernate;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Dal.DataAccess
{
    public class DalActiveObjects : DalBase, IDalActiveObjects
    {
        public DalActiveObjects(ILogger<DalActiveObjects> logger, SessionFactoryBuilder applicationSession) : base(logger, applicationSession)
        { }

        public async Task<IList<ActiveObject>> GetActiveObjectsFromDbAsync(ActiveObjectType type)
        {
            var conditions = new List<Expression<Func<ActiveObject, bool>>>
            {
                x => (int) x.ObjectType == (int) type
            };

            // The name grouping is case-sensitive and keeps the first row of each group in query
            // order; rows named "a", "a", "B" give one "a" and one "B".
            return (await GetObjectsListAsync(conditions)).GroupBy(obj => obj.ObjectName).Select(g => g.First()).ToList();
        }

        public async Task SaveActiveUserAsync(ActiveObject activeObject)
        {
            await UpsertObjectAsync(activeObject);
        }

        public async Task<IList<ActiveObject>> GetActiveUsersByUsername(string userName)
        {
            var conditions = new List<Expression<Func<ActiveObject, bool>>>
            {
                e => e.ObjectName == userName && e.ObjectType == ActiveObjectType.User
            };

            return await GetObjectsListAsync(conditions);
        }

        /// <summary>
        /// Every User row with exactly this name gets the new name and a fresh UTC update time, and
        /// each row is written by its own upsert call; with no match, nothing is written.
        /// </summary>
        public async Task AnonymizeActiveUserAsync(string userName, string anonymizedValue)
        {
            var users = await GetActiveUsersByUsername(userName);

            foreach (var user in users)
            {
                user.ObjectName = anonymizedValue;
                user.ObjectUpdateDate = DateTime.UtcNow;

                await SaveActiveUserAsync(user);
            }
        }

        public async Task<bool> AddNewObjectsAsync(List<string> jalderenActiveObjects, ActiveObjectType type)
        {
            try
            {
                var dbActiveObjects = await GetActiveObjectsFromDbAsync(type);

                // A name counts as missing when Utils.FindUserByName finds no match for it in the
                // stored list; a name repeated in the input is kept once per occurrence, so it is
                // inserted that many times.
                var missedUsers = jalderenActiveObjects.Where(u => Utils.FindUserByName(dbActiveObjects, u, type) == null).ToList();

                if (missedUsers.Count == 0)
                    return false; //skip updating of active user if there are not users to update

                // All inserts share one transaction, so an exception before the commit leaves it
                // uncommitted and reaches the catch, which returns the same false as the
                // nothing-to-add case.
                using (var s = ApplicationSession.OpenSession())
                using (var tx = s.BeginTransaction())
                {
                    foreach (var user in missedUsers)
                        await s.SaveAsync(new ActiveObject { ObjectName = user, ObjectType = type, ObjectUpdateDate = DateTime.UtcNow });

                    await tx.CommitAsync();
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.LogError(e, $"Error AddNewObjectsAsync. type={type}");
                return false;
            }
        }

        public async Task<bool> DeletedObjectsAsync(List<string> jalderenActiveObjects, ActiveObjectType type)
        {
            try
            {
                var dbActiveObjects = await GetActiveObjectsFromDbAsync(type);

                // Stored rows whose name is not present in the given list, compared
                // case-sensitively, are removed; because the stored list was grouped by name, only
                // the first row of a repeated name can be picked here.
                var deleteUsers = dbActiveObjects.Where(x => !jalderenActiveObjects.Contains(x.ObjectName) || x.ObjectType != type).ToList();

                if (deleteUsers.Count == 0)
                    return false; //skip updating of active user if there are not users to update

                using (var s = ApplicationSession.OpenSession())
                using (var tx = s.BeginTransaction())
                {
                    foreach (var user in deleteUsers)
                        await s.DeleteAsync(user);

                    await tx.CommitAsync();
                }

                return true;
            }
            catch (Exception e)
            {
                // Failures are only logged as warnings, and the caller gets the same false as when
                // nothing needed deleting.
                Logger.LogWarning(e, $"Warning DeletedObjectsAsync. type={type}");
                return false;
            }
        }

        public async Task DeleteDuplicatedActiveObjects(ActiveObjectType type)
        {
            // Any type other than User is labelled as computers in the log messages.
            string typeObjects = type == ActiveObjectType.User ? "users" : "computers";

            var conditions = new List<Expression<Func<ActiveObject, bool>>>
            {
                x => (int) x.ObjectType == (int) type
            };

            IList<ActiveObject> activeObjects = await GetObjectsListAsync(conditions);
            // Names are grouped case-insensitively, and only groups with more than one row are
            // kept, each with its highest ObjectId.
            var groups = activeObjects.GroupBy(e => e.ObjectName.ToLower())
                                      .Where(g => g.Count() > 1)
                                      .Select(g =>
                                              new
                                              {
                                                  objName = g.Key, 
                                                  count = g.Count(),
                                                  maxId = g.Max(e => e.ObjectId)
                                               })
                                      .OrderBy(e => e.objName);

            // A row is deleted when its lower-cased name is in a duplicate group and its id is no
            // group's highest id, so the highest-id row of each group stays; for "Bob" id 3 and
            // "bob" id 7, only id 3 is deleted.
            List<ActiveObject> objectsForDelete = activeObjects.Where(e => groups.Any(g => g.objName == e.ObjectName.ToLower()) 
                                                                           && !groups.Any(g => g.maxId == e.ObjectId))
                                                               .ToList();

            Logger.LogInformation($"Defined {objectsForDelete.Count} duplicated active {typeObjects} for delete");

            if (objectsForDelete.Count > 0)
            {
                await DeleteObjectsAsync(objectsForDelete);
                Logger.LogInformation($"Deleted {objectsForDelete.Count} duplicated active {typeObjects}");
            }
        }
    }
}
