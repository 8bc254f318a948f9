/*
 * Exposes the grand master opacity held by IRuntimeContentProvider. GET reads it, and PUT
 * validates and writes it. Both reply with a GrandMaster built from the provider's current value.
 */
using Torverex.Contracts.Providers;
using Torverex.License.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using System;
using System.Net;
using SympholightWebApi.Entities;
using SympholightWebApi.ResponseCodes;
using SsrcResources = SympholightWebApi.Properties.Resources;

namespace SympholightWebApi.Controllers
{
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    [Ensure(LicenseOptions.Profiles)]
    public class GrandMasterController : ControllerBase
    {
        private readonly IRuntimeContentProvider m_runtimeContentProvider;

        public GrandMasterController(IRuntimeContentProvider runtimeContentProvider)
        {
            if (runtimeContentProvider == null) throw new ArgumentNullException(nameof(runtimeContentProvider));
            m_runtimeContentProvider = runtimeContentProvider;
        }

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, typeof(GrandMaster))]
        public ActionResult<GrandMaster> Get()
        {
            return Ok(new GrandMaster(m_runtimeContentProvider.GrandMaster));
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.OK, typeof(GrandMaster))]
        [SwaggerResponse(HttpStatusCode.BadRequest, typeof(ApiResponse),
            Description = "Invalid client request or opacity out of range.")]
        [SwaggerResponse(HttpStatusCode.Unauthorized, typeof(ApiResponse),
            Description = "Username or password is incorrect.")]
        public ActionResult<GrandMaster> Put([FromBody] GrandMaster grandmaster)
        {
            // A missing body is rejected here, before the range check reads Opacity.
            if (grandmaster == null) return new ApiBadRequest(SsrcResources.InvalidClientRequest);

            // The valid range is 0 to 100 inclusive. A value of 100 is accepted, while 101 or -1
            // returns 400 with the value formatted into the message.
            if (grandmaster.Opacity < 0 || grandmaster.Opacity > 100) return new ApiBadRequest(String.Format(SsrcResources.GrandmasterOpacityOutOfRange, grandmaster.Opacity));

            m_runtimeContentProvider.GrandMaster = grandmaster.Opacity;
            // The reply is read back from the provider instead of echoing the request, so it shows
            // whatever value the provider holds after the assignment.
            return Ok(new GrandMaster(m_runtimeContentProvider.GrandMaster));
        }
    }
}
