/*
 * Fetches workstation hostnames over the XML message channel: it builds a message root holding a
 * workstations request and pagination settings, sends it through
 * ServerCommunicator.GetWorkstations, parses the returned text back into a message root and maps
 * each entry to a Workstation carrying only its hostname. Every failure, from the transport, the
 * parse or a missing response element, ends as a failure result with status 500.
 */
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Server.Requests;
using BravaTia.Shared.Models.Server.Responses;
using BravaTia.Shared.Models.XML;
using System.Net;

namespace BravaTia.EUS.Services
{
    public class WorkstationsService : IWorkstationsService
    {
        private readonly ILogger _logger;
        private readonly IServerCommunicator _serverCommunicator;

        public WorkstationsService(ILogger logger,
                                   IServerCommunicator serverCommunicator)
        {
            _logger = logger;
            _serverCommunicator = serverCommunicator;
        }

        public async Task<ServiceResult<List<Workstation>>> GetAllWorkstations()
        {
            // One message carries the request and its pagination: End passed as the string 100000,
            // sorted by hostname.
            var request = new ULMMessageRoot
            {
                Elements = [
                    new WorkstationsRequest(), new XMLPaginationParams
                    {
                        End = "100000",
                        Sort = "hostname"
                    }]
            };

            try
            {

                var result = await _serverCommunicator.GetWorkstations(request);

                if (!result.Success)
                {
                    return ServiceResult<List<Workstation>>
                        .Create()
                        .FailResult($"Failed to get workstations: {result.ErrorsToString()}", HttpStatusCode.InternalServerError);
                }
                _logger.Info(FunctionalPart.Services_WorkstationService, $"GetAllWorkstations: Parsing XML result.");
                // The raw response text is parsed into a message root, and only the first
                // WorkstationsResponse element is used; any others are ignored.
                var response = new ULMMessageRoot(result.Data)
                    .Elements
                    .OfType<WorkstationsResponse>()
                    .FirstOrDefault();

                if (response == null)
                {
                    return ServiceResult<List<Workstation>>
                        .Create()
                        .FailResult("Failed to get workstations", HttpStatusCode.InternalServerError);
                }

                // A response without a Workstations collection counts as success with an empty
                // list, unlike a missing response element.
                if (response.Workstations != null)
                {
                    var workstations = response.Workstations.Select(w => new Workstation
                    {
                        Hostname = w.Hostname,
                    }).ToList();
                    return ServiceResult<List<Workstation>>
                        .Create()
                        .SuccessResult(workstations, HttpStatusCode.OK);
                }
                else
                {
                    return ServiceResult<List<Workstation>>
                        .Create()
                        .SuccessResult(new List<Workstation>(), HttpStatusCode.OK);
                }
            }
            catch (Exception ex)
            {
                // The exception message reaches only the log; callers get a fixed failure text.
                _logger.Error(FunctionalPart.Services_WorkstationService, "GetAllWorkstations: Failed to get workstations. \n Error: " + ex.Message);
                return ServiceResult<List<Workstation>>
                    .Create()
                    .FailResult($"Failed to get workstations.", HttpStatusCode.InternalServerError);
            }
        }
    }
}
