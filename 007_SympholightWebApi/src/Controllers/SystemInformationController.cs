/*
 * Serves one authorized GET that returns a SystemInformation entity built from the injected
 * ISystemInformation service on each request.
 */
#region Using Directives

using Torverex.Contracts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using SympholightWebApi.Entities;
using System;
using System.Net;
using Torverex.License.Contracts.Internal;

#endregion

namespace SympholightWebApi.Controllers
{
    /// <summary>
    /// Passes the default LicenseOptions value to Ensure, whereas the sequences controller passes
    /// AddonLicense.
    /// </summary>
    [Ensure(default(LicenseOptions))]
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class SystemInformationController : ControllerBase
    {
        #region Private Variables

        private readonly ISystemInformation systemInformation;

        #endregion

        #region Constructor

        public SystemInformationController(ISystemInformation systemInformation)
        {
            // Rejecting a null dependency here makes a misconfigured container fail when the
            // controller is built, not later inside Get.
            if (systemInformation is null)
            {
                throw new ArgumentNullException(nameof(systemInformation));
            }

            this.systemInformation = systemInformation;
        }

        #endregion

        #region Methods

        /// <summary> Returns the TORVEREX version.  </summary>
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, typeof(SystemInformation))]
        public ActionResult<SystemInformation> Get()
        {
            // Builds a new SystemInformation entity per call and returns it with status 200.
            return Ok(new SystemInformation(systemInformation));
        }

        #endregion
    }
}
