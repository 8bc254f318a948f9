/*
 * Reports on the controllers known to the controller info provider, either as a list of
 * per-controller details or as a set of counts. Both endpoints call GetControllerInfos again on
 * each request, so nothing is cached between calls.
 */
using System.Linq;
using Torverex.Contracts.Devices;
using Torverex.License.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using SympholightWebApi.Entities;

namespace SympholightWebApi.Controllers
{
   /// <summary>
   /// Controller for getting informations about all registered controllers and the project.
   /// </summary>
   [Authorize]
   [ApiController()]
   [Route("api/[controller]")]
   [Ensure(LicenseOptions.Professional)]
   public class ControllersController : ControllerBase
   {
      private readonly IControllerInfos controllerInfoProvider;


      /// <summary>
      /// Initializes a new instance of the <see cref="ControllersController" /> class.
      /// </summary>
      /// <param name="controllerInfoProvider">The controller info provider.</param>
      public ControllersController(IControllerInfos controllerInfoProvider)
      {
         // The provider is stored as given and used by both endpoints.
         this.controllerInfoProvider = controllerInfoProvider;
      }

      /// <summary>
      /// Gets a result object containing all available informations about all registered controllers.
      /// </summary>
      /// <returns>An <seealso cref="ActionResult" /> containing an array of informations of all available controllers.</returns>
      [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(ControllerInfo[]))]
      [HttpGet]
      public ActionResult<ControllerInfo[]> Get()
          => Ok(controllerInfoProvider.GetControllerInfos().Select(c => new ControllerInfo(c)).ToArray());

      /// <summary>
      /// Gets a summary of all registered controllers.
      /// </summary>
      /// <returns>A summary of all registered controllers in the project.</returns>
      [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(ControllerSummary))]
      [SwaggerResponse(System.Net.HttpStatusCode.Unauthorized, typeof(ApiResponse), Description = "Username or password is incorrect.")]
      [Route("summary")]
      [HttpGet]
      public ActionResult<ControllerSummary> Summary()
      {
         var infos = controllerInfoProvider.GetControllerInfos();
         // All counts are taken from a single array read. For example, five infos with three
         // online, four in the project and two of those online give Total 5, Online 3,
         // TotalInProject 4, OnlineInProject 2 and OfflineInProject 2.
         var result = new ControllerSummary
         {
            Total = infos.Length,
            Online = infos.Count(c => c.IsOnline),
            TotalInProject = infos.Count(c => c.IsInProject),
            OnlineInProject = infos.Count(c => c.IsInProject && c.IsOnline),
            OfflineInProject = infos.Count(c => c.IsInProject && !c.IsOnline)
         };
         return Ok(result);
      }
   }
}
