/*
 * Creates, upgrades, deletes and lists the service's databases, with every action behind the
 * class-level OpenedOnPremiseAuthorization attribute. The single-database actions take the name of
 * the assembly that contains this controller and pass it to IUpgradeService together with the
 * target database details. The two cloud actions first load the stored configuration through
 * ILdapServiceConfigWorker, then ask it for the database names on that server. The upgrade-all
 * action also passes those names to the upgrade service. Routes starting with ~/ leave the
 * api/system/upgrade prefix, giving DELETE api/system/db, PATCH api/system/upgrade/all and GET
 * api/system/db-names.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;
using System.Reflection;
using BravaTia.Ldap.Models.Request;


namespace BravaTia.Ldap.Service.Controllers.SystemApi
{
    [OpenedOnPremiseAuthorization]
    [Route("api/system/upgrade")]
    public class DbUpgradeController : BaseController
    {
        private readonly IUpgradeService _upgradeService;
        private readonly ILdapServiceConfigWorker _configWorker;
        public DbUpgradeController(IUpgradeService upgradeService,ILdapServiceConfigWorker configWorker)
        {
            _upgradeService = upgradeService;
            _configWorker = configWorker;
        }

        [HttpPatch]
        [ProducesResponseType(204)]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> ProcessUpgrade(LdapServiceDbConfigDto destConfig)
        {
            // AssemblyName carries the running assembly's name and version, which is what the
            // upgrade service receives to identify this build.
            Assembly currentAssembly = GetType().Assembly;
            AssemblyName assemblyName = currentAssembly.GetName();
            var result = await _upgradeService.ProcessUpgradeAsync(assemblyName, destConfig);
            return result.HasError ? ErrorResponse(result) : NoContent();
        }

        [HttpPost]
        [ProducesResponseType(204)]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> CreateDb([FromBody] CreateDbRequest createDbRequest)
        {
            Assembly currentAssembly = GetType().Assembly;
            AssemblyName assemblyName = currentAssembly.GetName();
            // Creating a database reuses the upgrade path with a default-constructed config DTO,
            // the requested customer name, and true as the final argument; ProcessUpgrade leaves
            // those trailing arguments out.
            var result = await _upgradeService.ProcessUpgradeAsync(assemblyName, new LdapServiceDbConfigDto(), createDbRequest.CustomerName, true);
            return result.HasError ? ErrorResponse(result) : NoContent();
        }

        [HttpDelete]
        [Route("~/api/system/db")]
        [ProducesResponseType(204)]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> DeleteDbAsync([FromQuery] string customerName)
        {
            Assembly currentAssembly = GetType().Assembly;
            AssemblyName assemblyName = currentAssembly.GetName();
            // The customer name comes straight from the query string and is not validated before
            // the delete is requested.
            var result = await _upgradeService.ProcessDeleteDbAsync(assemblyName, customerName);
            return result.HasError ? ErrorResponse(result) : NoContent();
        }

        [HttpPatch("~/api/system/upgrade/all")]
        [ProducesResponseType(200, Type = typeof(UpgradeAllCloudDbResponse))]
        [ProducesResponseType(207, Type = typeof(UpgradeAllCloudDbResponse))]
        [ProducesResponseType(400, Type = typeof(UpgradeAllCloudDbResponse))]
        [ProducesResponseType(404, Type = typeof(UpgradeAllCloudDbResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> UpgradeAllCloudDb()
        {
            Assembly currentAssembly = GetType().Assembly;
            AssemblyName assembly = currentAssembly.GetName();
            // The stored configuration is read with false, in contrast to the true used by
            // ConfigController.GetConfig; a failure stops the action before any database is
            // listed.
            var ldapServiceConfigResponse = _configWorker.GetCurrentConfig(false);
            if (ldapServiceConfigResponse.HasError)
                return GetErrorResponse(ldapServiceConfigResponse);

            // The listing request is built from the stored configuration with both flags set to
            // true, not from client input as in the db-names endpoint of ConfigController.
            var cloudDbsResult = await _configWorker.GetDbNamesFromServer(new DbListRequest(true, true, ldapServiceConfigResponse.Config));
            if (cloudDbsResult.HasError)
                return GetErrorResponse(cloudDbsResult);

            // Every name returned by the listing is handed to the upgrade service in one call, and
            // its full result is the 200 body.
            var result = await _upgradeService.ProcessUpgradeAllCloudDbAsync(assembly, cloudDbsResult.Items);
            return !result.HasError ? Ok(result) : GetErrorResponse(result);
        }

        [HttpGet]
        [Route("~/api/system/db-names")]
        [ProducesResponseType(200, Type = typeof(IList<string>))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetCloudDbNames()
        {
            var ldapServiceConfigResponse = _configWorker.GetCurrentConfig(false);
            if (ldapServiceConfigResponse.HasError)
                return GetErrorResponse(ldapServiceConfigResponse);

            var cloudDbsResult = await _configWorker.GetDbNamesFromServer(new DbListRequest(true, true, ldapServiceConfigResponse.Config));
            // The same lookup as UpgradeAllCloudDb, but it stops after listing; a listing failure
            // is sent with an explicit 500.
            return !cloudDbsResult.HasError ? Ok(cloudDbsResult.Items) : GetErrorResponse(cloudDbsResult, StatusCodes.Status500InternalServerError);
        }
    }
}
