/*
 * Erases a user's data for an anonymization request. It first deletes the user's entities, then
 * overwrites the user's password-domain record and active-user record with an anonymized value. A
 * failure at any step is logged and returned as a 500 with a generic message. BoolVal is set to
 * true only after every step has finished.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Service.Workers
{
    public class AnonymizeWorker(ILogger<AnonymizeWorker> logger,
        ILdapServiceAppConfig appConfig,
        IDalEntity dalEntity,
        IDalDomains dalDomains,
        IDalActiveObjects dalActiveObjects)
        : BaseWorker(logger, appConfig), IAnonymizeWorker
    {
        private readonly IDalEntity _dalEntity = dalEntity;
        private readonly IDalDomains _dalDomains = dalDomains;
        private readonly IDalActiveObjects _dalActiveObjects = dalActiveObjects;

        public async Task<GenericResponse> AnonymizeUserAsync(AnonymizeUserRequest request)
        {
            Logger.LogDebug($"AnonymizeUserAsync: request={request}");

            var response = new GenericResponse();
            try
            {
                //step 1: delete all entities of the user
                if (request.JalderenObjectId.HasValue)
                    await _dalEntity.DeleteEntitiesByJalderenObjectId(request.JalderenObjectId.Value);
                else
                    await _dalEntity.DeleteEntitiesByEntityName(request.UserName);

                //step 2: anonymize user in domain and active user
                var anonymizedValue = request.AnonymizedValue;
                // When the request supplies no value, a fresh one is made per call: "GDPR_" plus
                // the new GUID in "N" format, which is 32 hex digits without hyphens.
                if (anonymizedValue.IsNullOrEmpty())
                {
                    var guid = Guid.NewGuid().ToString("N", System.Globalization.CultureInfo.InvariantCulture);;
                    anonymizedValue = "GDPR_" + guid;
                }
                
                // Both stores are keyed by UserName even when entities were deleted by
                // JalderenObjectId. The steps are not transactional, so a failure here leaves the
                // entities already deleted.
                await _dalDomains.AnonymizeUserPasswordDomainAsync(request.UserName, anonymizedValue);
                await _dalActiveObjects.AnonymizeActiveUserAsync(request.UserName, anonymizedValue);

                response.BoolVal = true;
                Logger.LogDebug("AnonymizeUserAsync finished");
            }
            catch (Exception e)
            {
                // The friendly message keeps the request out of the response, while the log still
                // records it.
                CreateErrorResponse(response, e, $"AnonymizeUserAsync error. request={request}", "Error anonymize user");
            }

            return response;
        }
    }
}
