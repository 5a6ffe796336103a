using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using Microsoft.AspNetCore.Mvc;

namespace BravaTia.Ldap.Service.Controllers
{
	[Route("api/auth")]
	public class AuthController : BaseController
	{
		private readonly IAuthWorker _worker;

		public AuthController(IAuthWorker worker)
		{
			_worker = worker;
		}

		/// <summary>
		/// The token for the agent, UI or BravaTia-server user (Settings:PostApiAuthPath of the agent).
		/// </summary>
		[HttpPost]
		public IActionResult GetToken(AuthRequest request)
		{
			var response = _worker.GetToken(request);
			return response.HasError ? ErrorResponse(response) : Ok(response);
		}
	}
}
