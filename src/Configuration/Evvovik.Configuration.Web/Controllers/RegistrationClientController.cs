/*
 * Reads and changes a display name held by the injected registration mediator, through two
 * endpoints that require an authenticated caller.
 */
#region

using System;
using Microsoft.AspNetCore.Mvc;
using Evvovik.Registration;
using Microsoft.AspNetCore.Authorization;

#endregion

namespace Evvovik.Configuration.Web.Controllers
{
    [Authorize]
    [Route("api/v2/[controller]")]
    public class RegistrationClientController : Controller
    {
        private readonly ServiceRegistrationClientMediator _mediator;

        public RegistrationClientController(ServiceRegistrationClientMediator mediator)
        {
            if (mediator == null) throw new ArgumentNullException(nameof(mediator));

            _mediator = mediator;
        }

        /// <summary>
        /// The body binds to a single JSON string, so a client posts a quoted value such as "Press
        /// 2" rather than an object.
        /// </summary>
        [HttpPost("ChangeDisplayName")]
        public void ChangeDisplayName([FromBody] string displayName)
        {
            _mediator.ChangeDisplayName(displayName);
        }

        [HttpGet("GetDisplayName")]
        public IActionResult GetDisplayName()
        {
            return Json(_mediator.GetDisplayName());
        }
    }
}
