/*
 * Gives derived data-access classes shared NHibernate operations: upserts, inserts, deletes,
 * existence checks, and filtered, sorted, projected or paginated reads. Every operation first
 * calls CheckSessionFactory, which builds the factory held by the shared SessionFactoryBuilder on
 * first need and throws if it still cannot be built. Each operation then opens its own short-lived
 * session, and writes run inside a transaction that is committed before the session is disposed.
 * Failures are logged through the injected logger and are mostly rethrown, though a few helpers
 * log and skip errors for single objects instead. Raw SQL deletes use table and column names only
 * after checking them against an identifier pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using NHibernate;
using NHibernate.Dialect;
using NHibernate.Linq;
using NHibernate.Tool.hbm2ddl;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.DTOs.DbProjections.Base;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Pagination.Handlers.Base;
using AutoMapper.QueryableExtensions;
using MySqlConnector;

namespace BravaTia.Ldap.Dal.DataAccess {
   /// <summary>
   /// Holds no per-call state beyond the logger and the session builder, so each helper is
   /// self-contained and may be called in any order by subclasses.
   /// </summary>
   public abstract class DalBase {
      protected readonly ILogger Logger;
      /// <summary>
      /// Public and mutable, so a subclass or caller may swap the builder; every helper reads it
      /// afresh on each call.
      /// </summary>
      public SessionFactoryBuilder ApplicationSession;

      /// <summary>
      /// Allows only letters, digits, underscore, dot, square brackets and backtick. For example,
      /// "dbo.[Users]" passes, while "Users; DROP" fails because of its space and semicolon.
      /// </summary>
      private static readonly Regex SqlIdentifierRegex = new Regex(@"^[A-Za-z0-9_.\[\]`]+$", RegexOptions.Compiled);

      protected DalBase(ILogger logger, SessionFactoryBuilder applicationSession) {
         Logger = logger;
         ApplicationSession = applicationSession;
      }

      /// <summary>
      /// While the factory is null, each call tries to build it again, so a database that was
      /// unreachable earlier can still be picked up by a later call. If the build still leaves the
      /// factory null, the error is logged and thrown.
      /// </summary>
      protected void CheckSessionFactory() {
         if (ApplicationSession.SessionFactory == null)
            ApplicationSession.TryBuildSessionFactory();

         if (ApplicationSession.SessionFactory != null) return;

         var ex = new Exception("SessionFactory == null");
         Logger.LogError(ex, "CheckSessionFactory error");

         throw ex;
      }

      /// <summary>
      /// Saves or updates a single object in its own transaction. With exThrow false, the failure
      /// is only logged, and the call completes normally; the duplicate-key fallback in
      /// SaveObjectsListAsyncBatch relies on this.
      /// </summary>
      protected async Task UpsertObjectAsync<T>(T obj, bool exThrow = true) {
         CheckSessionFactory();
         try {
            using var s = ApplicationSession.OpenSession();

            using var tx = s.BeginTransaction();
            await s.SaveOrUpdateAsync(obj);
            await tx.CommitAsync();
         } catch (Exception ex) {
            Logger.LogError(ex, $"DAL::UpsertObjectAsync error. object={obj}");
            if (exThrow)
               throw;
         }
      }

      /// <summary>
      /// Errors from single saves are logged and skipped; an error at commit is logged and
      /// rethrown, so the caller learns that the list was not stored.
      /// </summary>
      protected async Task UpserObjectsListAsync<T>(List<T> objects) {
         // All objects share one session and one transaction, so the commit stores either all of
         // the objects that saved without error or none of them.
         CheckSessionFactory();

         try {
            using var s = ApplicationSession.OpenSession();

            using var tx = s.BeginTransaction();

            // A failing save is logged, and the loop carries on with the next object instead of
            // abandoning the list.
            foreach (var obj in objects)
               try {
                  await s.SaveOrUpdateAsync(obj);
               } catch (Exception ex) {
                  Logger.LogError(ex, $"DAL::UpsertObjectAsync error. object={obj}");
               }

            await tx.CommitAsync();
         } catch (Exception ex) {
            Logger.LogError(ex, "DAL::UpsertObjectsListAsync error.");
            throw;
         }
      }

      /// <summary>
      /// The cast to int requires the entity's generated identifier to be an int. Any other type
      /// throws InvalidCastException, which the catch logs and rethrows.
      /// </summary>
      protected async Task<int> InsertObjectAsync<T>(T obj) {
         CheckSessionFactory();

         try {
            using var s = ApplicationSession.OpenSession();
            using var tx = s.BeginTransaction();

            var createdId = (int)await s.SaveAsync(obj);
            await tx.CommitAsync();

            return createdId;
         } catch (Exception ex) {
            Logger.LogError(ex, $"DAL::InsertObjectAsync error. object={obj}");
            throw;
         }
      }

      /// <summary>
      /// Returns the ids only after the commit succeeds. The ids follow the input order, minus any
      /// objects whose save failed; for example, if the second of three saves fails, the list holds
      /// the first and third ids.
      /// </summary>
      protected async Task<IList<int>> InsertObjectsListAsync<T>(IEnumerable<T> objects) {
         CheckSessionFactory();

         IList<int> listIds = new List<int>();
         try {
            using var s = ApplicationSession.OpenSession();
            using var tx = s.BeginTransaction();

            foreach (var obj in objects)
               try {
                  var createdId = (int)await s.SaveAsync(obj);
                  listIds.Add(createdId);
               } catch (Exception ex) {
                  Logger.LogError(ex, $"DAL::InsertObjectAsync error. object={obj}");
               }

            await tx.CommitAsync();

            return listIds;
         } catch (Exception ex) {
            Logger.LogError(ex, ex.Message);
            throw;
         }
      }

      /// <summary>
      /// Each filtered object gets its own transaction within one session. A commit failure stops
      /// the loop, but objects committed before it stay stored.
      /// </summary>
      protected async Task SaveObjectsListAsync<T>(IList<T> objList, List<Func<T, bool>> condList = null) {
         CheckSessionFactory();

         try {
            var filteredObjects = GetFilteredObjects(objList, condList);

            using (var s = ApplicationSession.OpenSession())
               foreach (var obj in filteredObjects) {
                  using var tx = s.BeginTransaction();
                  await s.SaveOrUpdateAsync(obj);
                  try {
                     await tx.CommitAsync();
                  } catch (Exception ex) {
                     Logger.LogError(ex, $"DAL::SaveObjectsListAsync. save object error. object={obj}");
                     throw;
                  }
               }
         } catch (Exception ex) {
            Logger.LogError(ex, "DAL::SaveObjectsListAsync error.");
            throw;
         }
      }

      /// <summary>
      /// Saves all filtered objects in one transaction. Only if that fails with a duplicate-key
      /// error does it fall back to saving them one by one.
      /// </summary>
      protected async Task SaveObjectsListAsyncBatch<T>(IList<T> objList, List<Func<T, bool>> condList = null) {
         CheckSessionFactory();
         try {
            var filteredObjects = GetFilteredObjects(objList, condList);

            using (var s = ApplicationSession.OpenSession()) {
               using var tx = s.BeginTransaction();

               try {
                  // With identity keys (MySQL, SQL Server) a new object is inserted as it is
                  // saved, so a duplicate key can fail here as well as at commit.
                  foreach (var obj in filteredObjects)
                     await s.SaveOrUpdateAsync(obj);

                  await tx.CommitAsync();
               }
               catch (Exception ex)
               {
                  // A duplicate key fails the whole transaction, so every object is
                  // retried in its own session with errors swallowed; objects already saved by
                  // other callers are updated rather than rejected. The codes are SQL Server's
                  // unique index and unique constraint violations and MySQL's duplicate key
                  // errors.
                  if (ex.InnerException is System.Data.SqlClient.SqlException { Number: 2601 or 2627 } 
                      || ex.InnerException is MySqlException { ErrorCode: MySqlErrorCode.MultiplePrimaryKey or MySqlErrorCode.DuplicateKeyEntry })
                  {
                     Logger.LogWarning(ex, "Duplicate entry was detected, objects are inserted one by one.");
                     // filteredObjects is a lazy Where chain, so enumerating it again here re-runs
                     // every condition over objList. Each object goes through UpsertObjectAsync
                     // with exThrow false, so single failures are logged and skipped, and the
                     // method returns normally.
                     foreach (var obj in filteredObjects)
                           await UpsertObjectAsync(obj, false);
                     
                     return;
                  }
                  // Any other commit failure is logged here and then logged again by the outer
                  // catch before it propagates.
                  Logger.LogError(ex, "DAL::SaveObjectsListAsync error while commiting transaction");
                  throw;
               }
            }
         }
         catch (Exception e) {
            Logger.LogError(e, "DAL::SaveObjectsListAsync error.");
            throw;
         }
      }

      /// <summary>
      /// Conditions are combined with AND and evaluated lazily. For example, conditions x &gt; 0
      /// and x &lt; 10 over [-1, 5, 12] yield [5]. A null condList returns the input unchanged; an
      /// empty one does the same, because Aggregate starts from the input.
      /// </summary>
      private static IEnumerable<T> GetFilteredObjects<T>(IEnumerable<T> objList,
                                                          IReadOnlyCollection<Func<T, bool>> condList) {
         IEnumerable<T> filteredObjects = objList;

         if (condList != null)
            filteredObjects = condList.Aggregate(filteredObjects,
                                                 (current, cond) => current.Where(cond));
         return filteredObjects;
      }

      /// <summary>
      /// Runs synchronously. A null expression asks whether any row of T exists at all.
      /// </summary>
      protected bool ObjectExists<T>(Expression<Func<T, bool>> evaluationExpression = null) {
         CheckSessionFactory();

         try {
            using var s = ApplicationSession.OpenSession();
            return evaluationExpression == null ? s.Query<T>().Any() : s.Query<T>().Any(evaluationExpression);
         } catch (Exception ex) {
            Logger.LogError(ex, "ObjectExists method failed.");
            throw;
         }
      }

      /// <summary>
      /// Maps the database type to an NHibernate dialect only so that DatabaseMetadata can look up
      /// the table on the session's connection. Unlike the other helpers, failures return false
      /// rather than throw; this includes the ArgumentOutOfRangeException for an unsupported type,
      /// because it is raised inside the try.
      /// </summary>
      protected bool TableExists(string tableName, DataBaseType dbType) {
         CheckSessionFactory();
         try {
            using var s = ApplicationSession.OpenSession();

            Dialect dbDialect;

            switch (dbType) {
               case DataBaseType.MsSql:
               case DataBaseType.MsSqlWindowsAuth:
                  dbDialect = new MsSql2008Dialect();
                  break;
               case DataBaseType.MySql:
               case DataBaseType.MySqlWindowsAuth:
                  dbDialect = new MySQLDialect();
                  break;
               default:
                  throw new ArgumentOutOfRangeException();
            }

            var metadata = new DatabaseMetadata(s.Connection, dbDialect);
            return metadata.IsTable(tableName);
         } catch (Exception ex) {
            Logger.LogError(ex, $"{nameof(TableExists)} method failed for table {tableName}");
            return false;
         }
      }

      /// <summary>
      ///    Returns one object by evaluator expression
      /// </summary>
      protected async Task<T> GetObjectAsync<T>(Expression<Func<T, bool>> evaluationExpression = null) {
         // With a null expression, the first row of T is returned, with no ordering applied. If
         // nothing matches, the result is default(T).
         CheckSessionFactory();
         try {
            using var session = ApplicationSession.OpenSession();
            var result = evaluationExpression == null
                            ? await session.Query<T>().FirstOrDefaultAsync()
                            : await session.Query<T>().FirstOrDefaultAsync(evaluationExpression);

            return result;
         } catch (Exception ex) {
            Logger.LogError(ex, "GetObjectAsync method failed.");
            throw;
         }
      }

      /// <summary>
      ///    Returns objects list from DB by evaluator expressions list
      /// </summary>
      protected async Task<IList<T>> GetObjectsAsyncList<T>(IList<Expression<Func<T, bool>>> filters = null) {
         // Issues one query per filter and adds one entry per filter, so the results line up with
         // filters by position. A null filter fetches the first row of T, and a filter with no
         // match adds default(T).
         CheckSessionFactory();

         IList<T> resultList = new List<T>();

         try {
            using var session = ApplicationSession.OpenSession();
            session.Query<T>();

            foreach (var filter in filters)
               resultList.Add(filter == null
                                 ? await session.Query<T>().FirstOrDefaultAsync()
                                 : await session.Query<T>().FirstOrDefaultAsync(filter));

            return resultList;
         } catch (Exception ex) {
            Logger.LogError(ex, "GetObjectsAsyncList method failed.");
            throw;
         }
      }

      /// <summary>
      ///    Returns objects list from DB by evaluator expressions list
      /// </summary>
      protected async Task<IList<T>> GetObjectsListAsync<T>(List<Expression<Func<T, bool>>> filters = null) {
         // Passes object as the sort key type and a null orderBy, so the rows are filtered but not
         // sorted.
         return await GetSortedObjectListAsync<T, object>(filters, null);
      }

      /// <summary>
      /// Filters are combined with AND on the entity query. ProjectTo then builds the select from
      /// the mapper configuration, so the mapping is translated into the query rather than applied
      /// to loaded entities.
      /// </summary>
      protected async Task<IList<T1>> GetProjectedObjectListAsync<T, T1>(IMapper mapper, List<Expression<Func<T, bool>>> filters = null) {
         CheckSessionFactory();
         try {
            using var session = ApplicationSession.OpenSession();
            IQueryable<T> queryable = session.Query<T>();

            if (!filters.IsNullOrEmpty())
               queryable = filters.Aggregate(queryable, (current, expression) => current.Where(expression));

            return await queryable.ProjectTo<T1>(mapper.ConfigurationProvider).ToListAsync();
         } catch (Exception ex) {
            Logger.LogError(ex, "Error GetProjectedObjectListAsync");
            throw;
         }
      }

      /// <summary>
      /// orderBy is optional; when given, orderDir picks an ascending or descending sort. Null or
      /// empty filters return every row of T.
      /// </summary>
      protected async Task<IList<T>> GetSortedObjectListAsync<T, T1>(List<Expression<Func<T, bool>>> filters, Expression<Func<T, T1>> orderBy,
                                                                     OrderDir orderDir = OrderDir.Ascending) {
         CheckSessionFactory();
         try {
            using var session = ApplicationSession.OpenSession();

            IQueryable<T> queryable = session.Query<T>();

            if (!filters.IsNullOrEmpty())
              queryable = filters.Aggregate(queryable, (current, expression) => current.Where(expression));

            if (orderBy != null)
               queryable = orderDir == OrderDir.Ascending
                              ? queryable.OrderBy(orderBy)
                              : queryable.OrderByDescending(orderBy);

            return await queryable.ToListAsync();
         } catch (Exception ex) {
            Logger.LogError(ex, "Error GetSortedObjectsListAsync");
            throw;
         }
      }

      /// <summary>
      /// The total is counted after filtering but before paging, so it reflects every matching row.
      /// </summary>
      protected async Task<PaginatedList<T>> GetPaginatedObjectListAsync<T, T1>(PaginatedRequestParameters parameters, Expression<Func<T, T1>> sortExpression=null, List<Expression<Func<T, bool>>> filters = null) {
         CheckSessionFactory();
         try {
            using var session = ApplicationSession.OpenSession();
            IQueryable<T> queryable = session.Query<T>();

            if (!filters.IsNullOrEmpty())
               queryable = filters.Aggregate(queryable, (current, expression) => current.Where(expression));

            if (sortExpression != null)
               queryable = parameters.OrderDir == OrderDir.Ascending
                              ? queryable.OrderBy(sortExpression)
                              : queryable.OrderByDescending(sortExpression);
            // Count runs as its own synchronous query, separate from the page fetch below.
            var itemCount = queryable.Count();
            // This runs before Skip reads PageNumber, so any change it makes to parameters
            // determines the page taken.
            PaginationParameters.CalculateCurrentPage(parameters, itemCount);

            // Page numbers start at 1. For example, PageNumber 3 with PageSize 20 skips 40 rows
            // and takes rows 41 to 60.
            queryable = queryable
                       .Skip((parameters.PageNumber - 1) * parameters.PageSize)
                       .Take(parameters.PageSize);

            return new PaginatedList<T>(await queryable.ToListAsync(),
                                        itemCount,
                                        parameters.PageNumber,
                                        parameters.PageSize);
         } catch (Exception ex) {
            Logger.LogError(ex, "Error GetPaginatedObjectListAsync");
            throw;
         }
      }

      /// <summary>
      /// Same flow as the entity version, but the object-typed sort key and the paging apply to T1
      /// before ProjectTo maps only the page to T2.
      /// </summary>
      protected async Task<PaginatedList<T2>> GetPaginatedProjectedObjectListAsync<T1, T2>(PaginatedRequestParameters parameters, IMapper mapper, Expression<Func<T1, object>> sortExpression=null, List<Expression<Func<T1, bool>>> filters = null) {
         CheckSessionFactory();
         try {
            using var session = ApplicationSession.OpenSession();
            IQueryable<T1> queryable = session.Query<T1>();

            if (!filters.IsNullOrEmpty())
               queryable = filters.Aggregate(queryable, (current, expression) => current.Where(expression));

            if (sortExpression != null)
               queryable = parameters.OrderDir == OrderDir.Ascending
                              ? queryable.OrderBy(sortExpression)
                              : queryable.OrderByDescending(sortExpression);

            // The count uses the filtered T1 query, so the total counts entities, not projected
            // rows.
            var itemCount = queryable.Count();
            PaginationParameters.CalculateCurrentPage(parameters, itemCount);

            queryable = queryable
                       .Skip((parameters.PageNumber - 1) * parameters.PageSize)
                       .Take(parameters.PageSize);

            return new PaginatedList<T2>(await queryable.ProjectTo<T2>(mapper.ConfigurationProvider).ToListAsync(),
                                        itemCount,
                                        parameters.PageNumber,
                                        parameters.PageSize);
         }
         catch (Exception ex) {
            Logger.LogError(ex, "Error GetPaginatedProjectedObjectListAsync");
            throw;
         }
      }

      /// <summary>
      /// Wraps each T1 row in a T4 whose related entities are the whole T3 query. The handler's
      /// filters and sort expression can therefore reach both sides of the join before projecting
      /// to T2.
      /// </summary>
      protected async Task<PaginatedList<T2>> GetPaginatedProjectedObjectListAsync<T1, T2, T3, T4>(PaginatedRequestParameters parameters, IMapper mapper,
                                                                                                   BasePaginatedRequestHandler<T4> paginatedRequestHandler)
         where T4 : BaseProjectionForJoinedDatabaseQuery<T1, T3>, new() {
         CheckSessionFactory();
         try {
            using var session = ApplicationSession.OpenSession();
            var queryable = session.Query<T1>();
            var relatedQuery = session.Query<T3>();

            var projectedQueryable = queryable.Select(a => new T4 {
                                                         QueriedEntity = a,
                                                         RelatedQueriedEntities = relatedQuery
                                                      });

            if (!paginatedRequestHandler.Filters.IsNullOrEmpty())
               projectedQueryable = paginatedRequestHandler.Filters.Aggregate(projectedQueryable, (queryable, expression) => queryable.Where(expression));

            // Unlike the other paginated helpers, the handler's SortExpression is applied
            // unconditionally here, in the direction given by parameters.
            projectedQueryable = parameters.OrderDir == OrderDir.Ascending
                                    ? projectedQueryable.OrderBy(paginatedRequestHandler.SortExpression)
                                    : projectedQueryable.OrderByDescending(paginatedRequestHandler.SortExpression);

            IQueryable<T2> finalQuery = projectedQueryable.ProjectTo<T2>(mapper.ConfigurationProvider);

            // Counts the projected query asynchronously, after filtering and before paging.
            var itemCount = await finalQuery.CountAsync();
            PaginationParameters.CalculateCurrentPage(parameters, itemCount);

            finalQuery = finalQuery
                        .Skip((parameters.PageNumber - 1) * parameters.PageSize)
                        .Take(parameters.PageSize);

            return new PaginatedList<T2>(await finalQuery.ToListAsync(),
                                         itemCount,
                                         parameters.PageNumber,
                                         parameters.PageSize);
         } catch (Exception ex) {
            Logger.LogError(ex, "Error GetPaginatedProjectedObjectListAsync");
            throw;
         }
      }

      /// <summary>
      /// logError only chooses between error and warning logging; the exception is rethrown in both
      /// cases. Only failures at commit reach this catch, because DeleteAsync runs before the try.
      /// </summary>
      protected async Task DeleteObjectAsync<T>(T obj, bool logError = true) {
         CheckSessionFactory();
         using (var s = ApplicationSession.OpenSession()) {
            using var tx = s.BeginTransaction();
            await s.DeleteAsync(obj);

            try {
               await tx.CommitAsync();
            } catch (Exception ex) {
               if (logError) {
                  Logger.LogError(ex, $"DeleteObjectAsync error. Type={obj.GetType()}");
                  throw;
               }

               Logger.LogWarning($"DeleteObjectAsync warning. Type={obj.GetType()}");
               throw;
            }
         }
      }

      /// <summary>
      /// All filtered objects are deleted in one transaction, so a failed commit removes none of
      /// them. The log message names the list's type, not the element type.
      /// </summary>
      protected async Task DeleteObjectsAsync<T>(IList<T> objList, List<Func<T, bool>> condList = null) {
         CheckSessionFactory();

         var filteredObjects = GetFilteredObjects(objList, condList);

         using (var s = ApplicationSession.OpenSession()) {
            using var tx = s.BeginTransaction();
            foreach (var obj in filteredObjects)
               await s.DeleteAsync(obj);

            try {
               await tx.CommitAsync();
            } catch (Exception ex) {
               Logger.LogError(ex, $"DeleteObjectsAsync error. Type={objList.GetType()}");
               throw;
            }
         }
      }

      /// <summary>
      /// Uses raw SQL so that rows go by id without loading entities. The ids are bound as a
      /// parameter list, so [3, 7] becomes IN with two parameters, and the return value is the
      /// database's count of deleted rows.
      /// </summary>
      protected async Task<int> DeleteObjectsByIdAsync(List<int> deleteList, string tableName, string keyColumnName) {
         CheckSessionFactory();
         try {
            using var s = ApplicationSession.OpenSession();
            using var tx = s.BeginTransaction();

            // Only the table and column names are inserted into the SQL text, and
            // EnsureSqlIdentifier checks both first; the ids are never inserted.
            var rowsAffected = await s.CreateSQLQuery($"DELETE FROM {EnsureSqlIdentifier(tableName)} WHERE {EnsureSqlIdentifier(keyColumnName)}  IN (:deleteList)")
                                      .SetParameterList("deleteList", deleteList)
                                      .ExecuteUpdateAsync();

            await tx.CommitAsync();

            return rowsAffected;
         } catch (Exception ex) {
            Logger.LogError(ex, "DAL::DeleteObjectsByIdAsync error." +
                                "IDs=" + String.Join(",", deleteList));
            throw;
         }
      }

      /// <summary>
      /// Removes every row of the named table in one transaction and returns the deleted count.
      /// </summary>
      protected async Task<int> DeleteAllObjectsAsync(string tableName) {
         CheckSessionFactory();
         try {
            using var s = ApplicationSession.OpenSession();
            using var tx = s.BeginTransaction();

            var rowsAffected = await s.CreateSQLQuery($"DELETE FROM {EnsureSqlIdentifier(tableName)};").ExecuteUpdateAsync();
            // A commit failure is logged here and then logged again by the outer catch, so it
            // produces two log entries before propagating.
            try {
               await tx.CommitAsync();
            } catch (Exception ex) {
               Logger.LogError(ex, $"DeleteAllObjectsAsync: An Error occured when tying to commit changes for {tableName}");
               throw;
            }

            return rowsAffected;
         } catch (Exception ex) {
            Logger.LogError(ex, $"DeleteAllObjectsAsync: An Error occured while deleting all objects for {tableName}");
            throw;
         }
      }

      /// <summary>
      /// Rejects null or any name outside the identifier pattern with ArgumentException before any
      /// SQL is built. Since the callers invoke it inside their try blocks, the rejection is logged
      /// and rethrown there.
      /// </summary>
      private static string EnsureSqlIdentifier(string name) {
         if (name == null || !SqlIdentifierRegex.IsMatch(name))
            throw new ArgumentException($"Invalid SQL identifier: {name}");

         return name;
      }
   }
}
