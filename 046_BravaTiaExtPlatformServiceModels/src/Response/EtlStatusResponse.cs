/*
 * API reply that says whether ETL is running.
 */
namespace BravaTia.ExtPlatformService.Models.Response
{
    public class EtlStatusResponse : BaseApiResponse
    {
        public bool IsRunning { get; set; }
    }
}
