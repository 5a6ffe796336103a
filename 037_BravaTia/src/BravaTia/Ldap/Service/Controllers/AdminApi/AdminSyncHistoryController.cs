/*
 * Serves read-only admin endpoints for sync job history under api/admin/synchistory: a filtered
 * and paged list, the stages of one job, and file exports of both. Each action makes one
 * ISyncJobWorker call, and the response's HasError chooses between the payload and
 * GetErrorResponse. The details endpoint and its export share GetSyncHistoryDetailsByJobId, so
 * both return the same stages, one through Ok and one through GetExportFile.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.DTOs.SyncHistory;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers.AdminApi;

[LdapServiceAuthorization]
[Route("api/admin/synchistory")]
public class AdminSyncHistoryController : BaseController
{
    private readonly ISyncJobWorker _worker;

    public AdminSyncHistoryController(
        ISyncJobWorker worker
        )
    {
        _worker = worker;
    }

    [HttpGet]
    [ProducesResponseType(200, Type = typeof(PaginatedList<SyncJobHistoryDto>))]
    [ProducesResponseType(400, Type = typeof(ErrorResponse))]
    [ProducesResponseType(404, Type = typeof(ErrorResponse))]
    [ProducesResponseType(500, Type = typeof(ErrorResponse))]
    public async Task<IActionResult> GetSyncHistory([FromQuery] SyncHistoryRequestFilter filter, [FromQuery] SyncHistoryPaginatedRequestParameters parameters)
    {
        // Both the filter and the paging parameters bind from the query string and go to the
        // worker unchanged, because this controller runs no validator.
        var response = await _worker.GetPaginatedSyncHistory(filter, parameters);
        return response is { HasError: false } ? Ok(response.PaginatedSyncHistory) : GetErrorResponse(response);
    }

    /// <summary>
    /// Unlike the sync definition routes, this template has no type constraint, so the segment
    /// relies on binding to a long.
    /// </summary>
    [HttpGet("{jobId}")]
    [ProducesResponseType(200, Type = typeof(List<SyncJobHistoryStageDto>))]
    [ProducesResponseType(400, Type = typeof(ErrorResponse))]
    [ProducesResponseType(404, Type = typeof(ErrorResponse))]
    [ProducesResponseType(500, Type = typeof(ErrorResponse))]
    public async Task<IActionResult> GetSyncHistoryDetailsByJobId([FromRoute] long jobId)
    {
        var response = await _worker.GetSyncHistoryDetailsByJobId(jobId);
        return response is { HasError: false } ? Ok(response.Stages) : GetErrorResponse(response);
    }

    [HttpGet("export")]
    [ProducesResponseType(200, Type = typeof(FileStreamResult))]
    [ProducesResponseType(400, Type = typeof(ErrorResponse))]
    [ProducesResponseType(404, Type = typeof(ErrorResponse))]
    [ProducesResponseType(500, Type = typeof(ErrorResponse))]
    public async Task<IActionResult> ExportSyncHistoryCsvFile()
    {
        // The full, unpaged history is loaded for the export, and its count and items feed
        // GetExportFile under the "Sync_History" name.
        var response = await _worker.GetFullSyncHistory();

        return response is { HasError: false } 
            ? GetExportFile<SyncJobHistoryDto>(response.SyncHistory.Count, response.SyncHistory, "Sync_History") 
            : GetErrorResponse(response);
    }

    [HttpGet("{jobId}/export")]
    [ProducesResponseType(200, Type = typeof(FileStreamResult))]
    [ProducesResponseType(400, Type = typeof(ErrorResponse))]
    [ProducesResponseType(404, Type = typeof(ErrorResponse))]
    [ProducesResponseType(500, Type = typeof(ErrorResponse))]
    public async Task<IActionResult> ExportSyncHistoryDetailsCsvFile(long jobId)
    {
        // This is the same lookup the details endpoint uses, so the exported rows match what
        // GetSyncHistoryDetailsByJobId returns for that job.
        var response = await _worker.GetSyncHistoryDetailsByJobId(jobId);

        return response is { HasError: false }
            ? GetExportFile<SyncJobHistoryStageDto>(response.Stages.Count, response.Stages, "Sync_History_Details")
            : GetErrorResponse(response);
    }
}
