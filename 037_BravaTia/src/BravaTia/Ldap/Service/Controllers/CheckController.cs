/*
 * Two GET endpoints return an empty 200. api/check has no authorization attribute, while
 * api/check/auth carries LdapServiceAuthorization, so a 200 there shows the caller passed that
 * check.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers
{
    public class CheckController : BaseController
    {
        [HttpGet]
        [Route("api/check")]
        public IActionResult LifeCheck()
        {
            return Ok();
        }

        [LdapServiceAuthorization]
        [HttpGet]
        [Route("api/check/auth")]
        public IActionResult CheckAuthRequest()
        {
            return Ok();
        }
    }
}
