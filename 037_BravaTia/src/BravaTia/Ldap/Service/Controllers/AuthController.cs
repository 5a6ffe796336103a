using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using Microsoft.AspNetCore.Mvc;

namespace BravaTia.Ldap.Service.Controllers
{
	/// <summary>
	/// Only the route prefix is set here; no actions are declared in this class.
	/// </summary>
	[Route("api/auth")]
	public class AuthController : BaseController
	{
		private readonly IAuthWorker _worker;

		public AuthController(IAuthWorker worker)
		{
			_worker = worker;
		}
	}
}
