/*
 * Declares database upgrade and deletion operations driven by an AssemblyName, for one customer
 * or, in bulk, for a list of cloud database names.
 */
using BravaTia.Ldap.Models.Response;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;

namespace BravaTia.Ldap.Models.Interface
{
    public interface IUpgradeService
    {
        /// <summary>
        /// customerName defaults to an empty string and the flags default to false. The
        /// cancellation token is nullable and defaults to null rather than CancellationToken.None.
        /// </summary>
        Task<BaseResponse> ProcessUpgradeAsync(
            AssemblyName assembly,
            LdapServiceDbConfigDto dbConfig,
            string customerName = "",
            bool needCreateSchema = false,
            CancellationToken? cancellationToken = default,
            bool clearEntitiesRelations = false);
        Task<BaseResponse> ProcessDeleteDbAsync(AssemblyName assembly, string customerName = "");
        Task<UpgradeAllCloudDbResponse> ProcessUpgradeAllCloudDbAsync(AssemblyName assembly, IList<string> dbNames);
    }
}
