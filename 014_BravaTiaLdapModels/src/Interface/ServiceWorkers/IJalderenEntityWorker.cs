using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    /// <summary>
    /// Entity operations tied to JALDEREN object ids.
    /// </summary>
    public interface IJalderenEntityWorker
    {
        /// <summary>
        /// Maps an LDAP id to its JALDEREN object id.
        /// </summary>
        Task<BaseResponse> GetJalderenObjectId(string ldapId);
        Task<LdapSyncEntity> GetSyncEntityByPath(string path);
        /// <summary>
        /// Saves a single entity. SaveLdapEntitiesList is the batch form.
        /// </summary>
        Task<BaseResponse> SaveLdapEntity(LdapEntityDto requestEntity);
        Task<BaseResponse> SaveLdapEntitiesList(List<LdapEntityDto> requestEntities);
        Task<LdapEntity> GetEntityById(int entityId);
        /// <summary>
        /// Updates the entity with relation data in JALDEREN
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<GenericResponse> UpdateEntity(UpdateEntityRequest request);
        /// <summary>
        /// Updates the entity with relation data in JALDEREN in a single API call
        /// </summary>
        /// <param name="requests"></param>
        /// <returns></returns>
        Task<GenericResponse> UpdateEntitiesList(List<UpdateEntityRequest> requests);
        /// <summary>
        /// Returns Ids of the groups in which a user is a member
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="syncDefId"></param>
        /// <returns></returns>
        Task<List<int>> GetGroupIdsInDef(int entityId, int syncDefId);
        /// <summary>
        /// Retrieves the changes LDAP related entities to be sent to JALDERENCore.
        /// </summary>
        /// <returns></returns>
        Task<List<LdapEntity>> GetLdapEntitiesBatchForJalderen();
        /// <summary>
        /// Deletes the entity by JALDEREN ID
        /// </summary>
        /// <param name="jalderenObjectId"></param>
        /// <returns></returns>
        Task<GenericResponse> DeleteEntitiesByJalderenObjectId(int jalderenObjectId);
    }
}
