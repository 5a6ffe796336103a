/*
 * Contract that handles an EtlResponse status asynchronously and returns no result.
 */
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Models.Interface
{
    public interface IEtlRequestWorker
    {
        Task ProcessEtlStatus(EtlResponse status);
    }
}
