/*
 * Returns the injected configuration as a Configuration entity over GET, and [Authorize] turns
 * away requests that are not authenticated before Get runs.
 */
using System;
using System.Net;
using Torverex.Contracts;
using Torverex.Contracts.Licensing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using SympholightWebApi.Entities;

namespace SympholightWebApi.Controllers
{
    [TrackCoverage]
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    public class ConfigurationController : ControllerBase
    {
        private readonly ISympholightConfiguration _sympholightConfiguration;

        public ConfigurationController(ISympholightConfiguration sympholightConfiguration)
        {
            // Throwing here exposes a missing dependency when the controller is built, not later
            // inside Get.
            if (sympholightConfiguration == null)
            {
                throw new ArgumentNullException(nameof(sympholightConfiguration));
            }

            _sympholightConfiguration = sympholightConfiguration;
        }

        [SwaggerResponse(HttpStatusCode.OK, typeof(Configuration))]
        [HttpGet]
        public ActionResult<Configuration> Get()
        {
            // A new Configuration wrapper is built from the service on every call.
            return Ok(new Configuration(_sympholightConfiguration));
        }
    }
}
