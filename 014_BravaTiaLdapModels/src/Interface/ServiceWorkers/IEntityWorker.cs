using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    /// <summary>
    /// Entity and relation queries used by the UI, along with ignore toggles and save and delete
    /// operations.
    /// </summary>
    public interface IEntityWorker
    {
        /// <summary>
        /// Retrieve a list of the currently responding LDAP trees for UI use.
        /// </summary>
        /// <returns>LdapEntityResponse</returns>
        Task<LdapEntitiesResponse> GetLdapEntities();
        /// <summary>
        /// Paged and filtered version of GetLdapEntities.
        /// </summary>
        Task<LdapEntitiesResponse> GetPaginatedLdapEntities(LdapEntitiesRequestFilter filter, PaginatedRequestParameters parameters);
        /// <summary>
        /// Retrieve a list of entites which have been changed in the last update.
        /// </summary>
        /// <returns>ChangedEntityResponse</returns>
        Task<ChangedEntityResponse> GetChangedEntitiesAsync();
        /// <summary>
        /// Retrieve a list of the currently responding LDAP relations for UI use.
        /// </summary>
        /// <returns>LdapRelationsResponse</returns>
        Task<LdapRelationsResponse> GetRelatedLdapEntities();
        /// <summary>
        /// Paged and filtered version of GetRelatedLdapEntities.
        /// </summary>
        Task<LdapRelationsResponse> GetPaginatedRelatedLdapEntities(LdapEntitiesRequestFilter filter, PaginatedRequestParameters parameters);
        /// <summary>
        /// Toggle a dictionary of entity ids to ignored values.
        /// </summary>
        /// <param name="entityDict"></param>
        /// <returns>ErrorResponse</returns>
        Task<ErrorResponse> IgnoreEntities(Dictionary<int, bool> entityDict);
        /// <summary>
        /// Toggle a dictionary of relation ids to ignored values.
        /// </summary>
        /// <param name="relationDictionary"></param>
        /// <returns>ErrorResponse</returns>
        Task<ErrorResponse> IgnoreRelations(Dictionary<string, bool> relationDictionary);
        /// <summary>
        /// Saves a new version of an existing LDAP tree in the sync job database.
        /// </summary>
        /// <param name="syncEntity"></param>
        /// <returns>BaseResponse</returns>
        Task<BaseResponse> SaveSyncEntity(LdapSyncEntity syncEntity);
        /// <summary>
        /// Saves a new version of an existing LDAP tree in the entity database.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns>BaseResponse</returns>
        Task<BaseResponse> SaveEntity(LdapEntity entity);
        /// <summary>
        /// Deletes the existing entities from the DB
        /// </summary>
        /// <returns>BaseResponse</returns>
        Task<DeleteSyncsResponse> DeleteLdapEntities();
    }
}
