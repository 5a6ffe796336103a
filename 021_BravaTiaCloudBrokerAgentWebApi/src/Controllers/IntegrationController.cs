/*
 * Exposes HTTP CRUD endpoints for integration records plus a developer-mode flag, with all storage
 * delegated to IPersistorIntegrationService. Each action calls the service synchronously and wraps
 * the outcome in an already-completed Task. Actions that mutate or fetch a single record first
 * confirm the id exists and answer 404 if not. Any exception inside an action is caught and
 * returned as a 500 whose body includes the exception message. The mediator is handed to the base
 * controller and is not used here.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using Microsoft.Extensions.Options;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;

namespace BravaTia.CloudBrokerAgent.WebApi.Controllers
{
    public class IntegrationController : BaseController
    {
        /// <summary>
        /// Shared by every action; each request runs its existence check and its mutation as
        /// separate calls on this service.
        /// </summary>
        private IPersistorIntegrationService _persistorIntegrationService;
        private readonly GeneralSettings _setting;

        public IntegrationController(IPersistorIntegrationService persistorIntegrationService, IOptions<GeneralSettings> setting,
            IMediator mediator) : base(mediator)
        {
            this._persistorIntegrationService = persistorIntegrationService;
            // The options value is read once, when the controller is constructed, and kept for the
            // lifetime of this instance.
            _setting = setting.Value;
        }

        [HttpGet("developer-mode")]
        public Task<ActionResult<bool>> IsDeveloperMode()
        {
            // The bool converts implicitly to ActionResult<bool>, so the response is a 200
            // carrying true or false.
            return Task.FromResult<ActionResult<bool>>(_setting.DeveloperMode);
        }

        [HttpGet]
        public Task<ActionResult<List<Integration>>> GetIntegrations()
        {
            try
            {
                // Returns whatever list the service produces; an empty store still yields a 200.
                var integrations = _persistorIntegrationService.GetAllIntegrations();
                return Task.FromResult<ActionResult<List<Integration>>>(Ok(integrations));
            }
            catch (Exception ex)
            {
                // The exception message is placed in the response body, so callers see the
                // underlying error text.
                return Task.FromResult<ActionResult<List<Integration>>>(StatusCode(500, $"Error retrieving integrations: {ex.Message}"));
            }
        }

        [HttpGet("{id}")]
        public Task<ActionResult<Integration>> GetIntegration(int id)
        {
            try
            {
                var integration = _persistorIntegrationService.GetIntegrationById(id);
                // A null from the service is treated as "no such id" and becomes a 404, not a 200
                // with an empty body.
                if (integration == null)
                {
                    return Task.FromResult<ActionResult<Integration>>(NotFound($"Integration with ID {id} not found"));
                }

                return Task.FromResult<ActionResult<Integration>>(Ok(integration));
            }
            catch (Exception ex)
            {
                return Task.FromResult<ActionResult<Integration>>(StatusCode(500, $"Error retrieving integration: {ex.Message}"));
            }
        }

        [HttpPost]
        public Task<ActionResult<Integration>> AddIntegration([FromBody] Integration integration)
        {
            try
            {
                // Guards against an empty or unparseable body before integration.Name is
                // dereferenced below.
                if (integration == null)
                {
                    return Task.FromResult<ActionResult<Integration>>(BadRequest("Integration data is required"));
                }

                // Names must be unique: a name that already exists returns 409 and nothing is
                // inserted.
                if (_persistorIntegrationService.IsIntegrationPresentByName(integration.Name))
                {
                    return Task.FromResult<ActionResult<Integration>>(Conflict($"Integration with name '{integration.Name}' already exists"));
                }

                _persistorIntegrationService.AddIntegration(integration);
                // Id is read after AddIntegration returns, so the Location header points at
                // GetIntegration with whatever Id the object holds at that point.
                return Task.FromResult<ActionResult<Integration>>(CreatedAtAction(nameof(GetIntegration), new { id = integration.Id }, integration));
            }
            catch (Exception ex)
            {
                return Task.FromResult<ActionResult<Integration>>(StatusCode(500, $"Error adding integration: {ex.Message}"));
            }
        }

        [HttpPut("{id}")]
        public Task<ActionResult<Integration>> UpdateIntegration(int id, [FromBody] Integration integration)
        {
            try
            {
                // Update only replaces existing records; an unknown id returns 404 and nothing is
                // created.
                if (!_persistorIntegrationService.IsIntegrationPresentById(id))
                {
                    return Task.FromResult<ActionResult<Integration>>(NotFound($"Integration with ID {id} not found"));
                }

                // The route id overrides any Id in the body. For example, PUT /5 with a body Id of
                // 9 stores the record under 5. A missing body makes this line throw, and the catch
                // turns that into a 500.
                integration.Id = id;
                _persistorIntegrationService.UpdateIntegrationById(id, integration);
                // The record is read back after the update, so the response reflects the stored
                // state, not the request body.
                var updatedIntegration = _persistorIntegrationService.GetIntegrationById(id);
                return Task.FromResult<ActionResult<Integration>>(Ok(updatedIntegration));
            }
            catch (Exception ex)
            {
                return Task.FromResult<ActionResult<Integration>>(StatusCode(500, $"Error updating integration: {ex.Message}"));
            }
        }

        [HttpDelete("{id}")]
        public Task<ActionResult<bool>> DeleteIntegration(int id)
        {
            try
            {
                if (!_persistorIntegrationService.IsIntegrationPresentById(id))
                {
                    return Task.FromResult<ActionResult<bool>>(NotFound($"Integration with ID {id} not found"));
                }

                // The service's boolean result is returned as-is inside a 200.
                var result = _persistorIntegrationService.DeleteIntegrationById(id);
                return Task.FromResult<ActionResult<bool>>(Ok(result));
            }
            catch (Exception ex)
            {
                return Task.FromResult<ActionResult<bool>>(StatusCode(500, $"Error deleting integration: {ex.Message}"));
            }
        }

        [HttpDelete]
        public Task<ActionResult<int>> DeleteAllIntegrations()
        {
            try
            {
                // Skips the existence check that other actions make. Returns the service's count,
                // which can be zero on an empty store.
                var deletedCount = _persistorIntegrationService.DeleteAllIntegrations();
                return Task.FromResult<ActionResult<int>>(Ok(deletedCount));
            }
            catch (Exception ex)
            {
                return Task.FromResult<ActionResult<int>>(StatusCode(500, $"Error deleting all integrations: {ex.Message}"));
            }
        }

        /// <summary>
        /// The body must be a bare JSON value that binds to DateTime, not an object wrapping it.
        /// </summary>
        [HttpPatch("{id}/last-run")]
        public Task<ActionResult> UpdateIntegrationLastRun(int id, [FromBody] DateTime lastRun)
        {
            try
            {
                if (!_persistorIntegrationService.IsIntegrationPresentById(id))
                {
                    return Task.FromResult<ActionResult>(NotFound($"Integration with ID {id} not found"));
                }

                _persistorIntegrationService.UpdateIntegrationLastRun(id, lastRun);
                // Success returns 204 with no body. Callers must re-fetch the record to see the
                // new value.
                return Task.FromResult<ActionResult>(NoContent());
            }
            catch (Exception ex)
            {
                return Task.FromResult<ActionResult>(StatusCode(500, $"Error updating integration last run: {ex.Message}"));
            }
        }

		/// <summary>
		/// Takes no body. How the count changes is left entirely to the service call below.
		/// </summary>
		[HttpPatch("{id}/execution-count")]
		public Task<ActionResult> UpdateIntegrationExecutionCount(int id)
		{
			try
			{
				if (!_persistorIntegrationService.IsIntegrationPresentById(id))
				{
					return Task.FromResult<ActionResult>(NotFound($"Integration with ID {id} not found"));
				}
                _persistorIntegrationService.UpdateIntegrationExecutionCount(id);
				return Task.FromResult<ActionResult>(NoContent());
			}
			catch (Exception ex)
			{
				return Task.FromResult<ActionResult>(StatusCode(500, $"Error updating integration execution count: {ex.Message}"));
			}
		}
        /// <summary>
        /// errorMessage binds from a bare JSON string in the body and is passed to the service
        /// unchanged.
        /// </summary>
        [HttpPatch("{id}/error")]
        public Task<ActionResult> UpdateIntegrationError(int id, [FromBody] string errorMessage)
        {
            try
            {
                if (!_persistorIntegrationService.IsIntegrationPresentById(id))
                {
                    return Task.FromResult<ActionResult>(NotFound($"Integration with ID {id} not found"));
                }
                _persistorIntegrationService.UpdateIntegrationError(id, errorMessage);
                return Task.FromResult<ActionResult>(NoContent());
            }
            catch (Exception ex)
            {
                return Task.FromResult<ActionResult>(StatusCode(500, $"Error updating integration error: {ex.Message}"));
            }

        }
    }
}
