/*
 * Answers GET api/ping/_status with 200 and a body whose Message is "Ok", and carries no
 * authorization attribute.
 */
using Microsoft.AspNetCore.Mvc;

namespace BravaTia.Ldap.Service.Controllers
{
    [ApiController]
    public class PingController : ControllerBase
    {
        [HttpGet]
        [Route("api/ping/_status")]
        public IActionResult Ping()
        {
            return Ok(new
            {
                Message = "Ok"
            });
        }
    }
}
