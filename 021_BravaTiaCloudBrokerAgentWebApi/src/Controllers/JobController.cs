/*
 * Exposes one read-only endpoint that lists job information gathered by the static
 * HangFireExtension helper, bypassing the sender passed to the base controller.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Helpers;
using BravaTia.CloudBrokerAgent.Infrastructure.Common.Extensions.HangFireExtension;

namespace BravaTia.CloudBrokerAgent.WebApi.Controllers
{
    public class JobController : BaseController
    {
        public JobController(ISender sender) : base(sender) { }

        [HttpGet("JobsInfo")]
        public Task<List<JobInfoDto>> GetJobsInfo()
        {
            // The helper is called synchronously and its list is wrapped in a completed Task.
            return Task.FromResult(HangFireExtension.GetAllJobInfos());
        }

    }
}
