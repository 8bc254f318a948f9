/*
 * Exposes the mutex groups of the currently loaded project over HTTP: listing them, reading one by
 * id, and driving playback with play, pause, stop, resume, and next or previous sequence. Every
 * call reads groups from the runtime content provider and returns them wrapped in MutexGroup
 * response objects. The playback endpoints share one helper. It rejects id 0 with 400, answers 404
 * for an id the provider does not know, and runs the requested operation on the group. It then
 * fetches the group again, so the response shows the group's state after the operation. No state
 * is kept between requests apart from the provider reference.
 */
using System;
using System.Linq;
using Torverex.Contracts.Content;
using Torverex.Contracts.Providers;
using Torverex.License.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using CommonLocalizationStrings = SympholightWebApi.Properties.Resources;
using SympholightWebApi.Entities;
using SympholightWebApi.ResponseCodes;

namespace SympholightWebApi.Controllers
{
/// <summary>
/// Controller to control the currently loaded SympholightCE project's mutex groups.
/// </summary>
[Route("api/[controller]")]
[ApiController]
[Authorize]
[Ensure(LicenseOptions.Torverex)]
public class MutexGroupsController : ControllerBase
{
    /// <summary>
    /// Source of the project's mutex groups; every endpoint resolves groups through it per request
    /// instead of caching them in the controller.
    /// </summary>
    private readonly IRuntimeContentProvider _runtimeContentProvider;

    /// <summary>
    /// Creates an instance of the <see cref="MutexGroupsController"/> class.
    /// </summary>
    /// <param name="runtimeContentProvider">The runtime content provider to use.</param>
    public MutexGroupsController(IRuntimeContentProvider runtimeContentProvider)
    {
        // A missing provider fails construction at once rather than surfacing as a null reference
        // on the first request.
        if(runtimeContentProvider == null)
        {
            throw new ArgumentNullException(nameof(runtimeContentProvider));
        }
        this._runtimeContentProvider = runtimeContentProvider;
    }

    /// <summary>
    /// Returns all mutex groups that are present in the currently loaded project.
    /// </summary>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MutexGroup[]))]
    [HttpGet]
    public ActionResult<MutexGroup[]> GetAll()
    {
        // Each group is wrapped in a MutexGroup and copied into an array, so the response is a
        // snapshot taken at request time; a project with no groups yields an empty array.
        var mutexGroups = _runtimeContentProvider.MutexGroups.Select(mg => new MutexGroup(mg)).ToArray();
        return Ok(mutexGroups);
    }

    /// <summary>
    /// Returns the mutex group with the given identifier.
    /// </summary>
    /// <param name="mutexgroupid">The identifier of the mutex group to return.</param>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MutexGroup))]
    [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Returned if the mutex group id is invalid (= 0).")]
    [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the mutex group id is not found in the currently loaded project.")]
    [HttpGet("{mutexgroupid}")]
    public ActionResult<MutexGroup> GetMutexGroup(int mutexgroupid)
    {
        // Id 0 is treated as invalid and answered with 400 before any lookup; negative ids are not
        // rejected here and go to the provider like any other value.
        if (mutexgroupid == 0)
        {
            // The message is formatted with the rejected id, so the response text names the value
            // that was refused.
            return new ApiBadRequest(string.Format(CommonLocalizationStrings.InvalidMutexGroupIdentifier, mutexgroupid));
        }
        IMutexGroup mutexGroup = _runtimeContentProvider.GetMutexGroup(mutexgroupid);
        // A null from GetMutexGroup means the id is not in the loaded project, and it becomes a
        // 404 whose message carries the id.
        if (mutexGroup == null)
        {
            return new ApiNotFound(string.Format(CommonLocalizationStrings.MutexGroupNotFound, mutexgroupid));
        }
        return Ok(new MutexGroup(mutexGroup));
    }

    /// <summary>
    /// Accepts an update for the mutex group with the given identifier.
    /// </summary>
    /// <param name="mutexgroupid">The identifier of the mutex group to update.</param>
    /// <param name="mutexGroupUpdate">The <see cref="MutexGroup"/> that contains the updated properties.</param>
    /// <returns>
    /// An <see cref="ActionResult{MutexGroup}"/> containing the provided <see cref="MutexGroup"/> object,
    /// or a not found result if no mutex group was provided.
    /// </returns>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MutexGroup))]
    [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the mutex group id is not found in the currently loaded project.")]
    [HttpPut("{mutexgroupid}")]
    public ActionResult<MutexGroup> UpdateMutexGroup(int mutexgroupid, [FromBody] MutexGroup mutexGroupUpdate)
    {
        if (mutexGroupUpdate == null)
        {
            return new ApiNotFound(string.Format(CommonLocalizationStrings.MutexGroupNotFound, mutexgroupid));
        }

        return Ok(mutexGroupUpdate);
    }

    /// <summary>
    /// Starts the mutex group with the specified identifier for playback.
    /// </summary>
    /// <param name="mutexgroupid">The identifier of the mutex group to add for playback.</param>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MutexGroup))]
    [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Returned if the mutex group id is invalid (= 0).")]
    [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the mutex group id is not found in the currently loaded project.")]
    [HttpPost("{mutexgroupid}/play")]
    public ActionResult<MutexGroup> Play(int mutexgroupid)
    {
        // Play, Pause, Stop, Resume, NextSequence and PreviousSequence differ only in the
        // IMutexGroup method they pass; validation and the response both come from
        // ManipulateMutexGroup.
        return this.ManipulateMutexGroup(mutexgroupid, mg => mg.Play());
    }

    /// <summary>
    /// Pauses the mutex group with the specified identifier.
    /// </summary>
    /// <param name="mutexgroupid">The identifier of the mutex group to pause.</param>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MutexGroup))]
    [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Returned if the mutex group id is invalid (= 0).")]
    [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the mutex group id is not found in the currently loaded project.")]
    [HttpPost("{mutexgroupid}/pause")]
    public ActionResult<MutexGroup> Pause(int mutexgroupid)
    {
        return this.ManipulateMutexGroup(mutexgroupid, mg => mg.Pause());
    }

    /// <summary>
    /// Stops the mutex group with the specified identifier.
    /// </summary>
    /// <param name="mutexgroupid">The identifier of the mutex group to stop.</param>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MutexGroup))]
    [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Returned if the mutex group id is invalid (= 0).")]
    [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the mutex group id is not found in the currently loaded project.")]
    [HttpPost("{mutexgroupid}/stop")]
    public ActionResult<MutexGroup> Stop(int mutexgroupid)
    {
        return this.ManipulateMutexGroup(mutexgroupid, mg => mg.Stop());
    }

    /// <summary>
    /// Resumes the playback of the mutex group with the specified identifier.
    /// </summary>
    /// <param name="mutexgroupid">The identifier of the mutex group to resume.</param>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MutexGroup))]
    [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Returned if the mutex group identifier is invalid (= 0).")]
    [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the mutex group identifier is not found in the currently loaded project.")]
    [HttpPost("{mutexgroupid}/resume")]
    public ActionResult<MutexGroup> Resume(int mutexgroupid)
    {
        // Resume is the HTTP name for the group's Continue method, not a separate operation on the
        // group.
        return this.ManipulateMutexGroup(mutexgroupid, mg => mg.Continue());
    }

    /// <summary>
    /// Switches to the next sequence in the given mutex group.
    /// </summary>
    /// <param name="mutexgroupid">The identifier of the mutex group to switch to the next sequence.</param>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MutexGroup))]
    [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Returned if the mutex group id is invalid (= 0).")]
    [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the mutex group id is not found in the currently loaded project.")]
    [HttpPost("{mutexgroupid}/nextsequence")]
    public ActionResult<MutexGroup> NextSequence(int mutexgroupid)
    {
        // The switch happens on the group itself, and the body is read after the call, so it shows
        // the group once the switch has been applied.
        return this.ManipulateMutexGroup(mutexgroupid, mg => mg.NextSequence());
    }

    /// <summary>
    /// Switches to the previous sequence in the given mutex group.
    /// </summary>
    /// <param name="mutexgroupid">The identifier of the mutex group to switch to the previous sequence.</param>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MutexGroup))]
    [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Returned if the mutex group id is invalid (= 0).")]
    [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the mutex group id is not found in the currently loaded project.")]
    [HttpPost("{mutexgroupid}/previoussequence")]
    public ActionResult<MutexGroup> PreviousSequence(int mutexgroupid)
    {
        return this.ManipulateMutexGroup(mutexgroupid, mg => mg.PreviousSequence());        
    }

    #region Helper methods

    /// <summary>
    /// Shared path for the playback endpoints. For example, Pause(0) returns 400 without touching
    /// the provider, and Pause(7) returns 404 when there is no group 7. When group 7 exists,
    /// Pause(7) runs Pause on it and returns the group as it is looked up again afterwards.
    /// </summary>
    private ActionResult<MutexGroup> ManipulateMutexGroup(int mutexgroupid, Action<IMutexGroup> action)
    {
        if (mutexgroupid == 0)
        {
            return new ApiBadRequest(string.Format(CommonLocalizationStrings.InvalidMutexGroupIdentifier, mutexgroupid));
        }
        IMutexGroup mutexGroup = _runtimeContentProvider.GetMutexGroup(mutexgroupid);
        if (mutexGroup == null)
        {
            return new ApiNotFound(string.Format(CommonLocalizationStrings.MutexGroupNotFound, mutexgroupid));
        }
        // The action runs on the instance fetched just above; whatever the wrapped group method
        // returns is discarded by the Action delegate.
        action(mutexGroup);
        // The group is looked up a second time instead of reusing mutexGroup, so the response is
        // built from what the provider reports after the action has run.
        return Ok(new MutexGroup(_runtimeContentProvider.GetMutexGroup(mutexgroupid)));
    }

    private ActionResult<T> ManipulateMutexGroup<T>(int mutexgroupid, Func<IMutexGroup, ActionResult<T>> func)
    {
        if (mutexgroupid == 0)
        {
            return new ApiBadRequest(string.Format(CommonLocalizationStrings.InvalidMutexGroupIdentifier, mutexgroupid));
        }
        IMutexGroup mutexGroup = _runtimeContentProvider.GetMutexGroup(mutexgroupid);
        if(mutexGroup == null)
        {
            return new ApiNotFound(string.Format(CommonLocalizationStrings.MutexGroupNotFound, mutexgroupid));
        }
        return func(mutexGroup);
    }

    #endregion
}
}
