/*
 * Exposes a PUT endpoint that validates incoming component authentication settings and hands them
 * to the worker only when validation passes. Failed validation is turned into an error response by
 * the base class. A successful save goes through PrepareActionResult, so the worker's result
 * becomes an error status, a 200 with a body, or a 204.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Validators;
using BravaTia.ExtPlatformService.Workers;

namespace BravaTia.ExtPlatformService.Controllers
{
    [Route("api/security/configure")]
    [ApiController]
    public class ComponentAuthSettingsController : JalderenBaseController
    {

        private readonly ComponentAuthSettingsWorker _worker;
        private readonly ComponentAuthSettingsValidator _validator;

        public ComponentAuthSettingsController(ComponentAuthSettingsWorker worker, ComponentAuthSettingsValidator validator)
        {
            _worker = worker;
            _validator = validator;
        }


        [HttpPut]
        public IActionResult SaveComponentAuthSettings(AuthSettings request)
        {
            var errorMessages = _validator.ValidateComponentAuthSettingsRequest(request);
            // The worker is never called for an invalid request, so nothing is saved when any
            // validation rule fails.
            if (!errorMessages.IsValid)
                return GetErrorResponse(errorMessages);

            var result = this._worker.SaveComponentAuthSettings(request);
            return PrepareActionResult(result);
        }

    }

}
