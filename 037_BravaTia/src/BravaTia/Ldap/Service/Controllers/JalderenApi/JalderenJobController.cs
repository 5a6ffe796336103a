/*
 * Lets the Jalderen side set a job's status by id. Both route segments must be integers for the
 * route to match, and the status is passed to the sync job worker as a raw int without any
 * conversion or checking here.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers.JalderenApi;

[LdapServiceAuthorization]
public class JalderenJobController : BaseController
{
    private readonly ISyncJobWorker _worker;
    
    public JalderenJobController(ISyncJobWorker worker)
    {
        _worker = worker;
    }

    /// <summary>
    /// Updates the job status.
    /// </summary>
    /// <param name="jobId">The job identifier.</param>
    /// <param name="jobStatus">The job status.</param>
    [HttpPatch]
    [Route("api/jalderen/jobs/{jobId:int}/{jobStatus:int}")]
    public async Task<BaseResponse> UpdateJobStatusAsync(int jobId, int jobStatus)
        => await _worker.UpdateJobStatusAsync(jobId, jobStatus);
}
