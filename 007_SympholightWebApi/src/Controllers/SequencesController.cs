using Torverex.Contracts.Providers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using SympholightWebApi.Entities;
using SympholightWebApi.Properties;
using SympholightWebApi.ResponseCodes;
using System.Net;
using System.Linq;
using System;
using Torverex.License.Contracts.Internal;

namespace SympholightWebApi.Controllers
{
    /// <summary>
    /// Receives and fulfills requests pertaining to Torverex's Sequences
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    [Ensure(LicenseOptions.AddonLicense)]
    public class SequencesController : ControllerBase
    {
        private readonly IRuntimeContentProvider runtimeContentProvider;

        /// <summary>
        /// Constructor of the controller class. The runtime content provider is injected  to provide access to all sequences.
        /// </summary>
        /// <param name="runtimeContentProvider">Instance implementating <see cref="IRuntimeContentProvider"/> which will be injected at runtime.</param>
        public SequencesController(IRuntimeContentProvider runtimeContentProvider)
        {
            // Fails at construction rather than on the first request if the container supplies no
            // provider.
            if (runtimeContentProvider is null) { throw new ArgumentNullException(nameof(runtimeContentProvider)); }
            this.runtimeContentProvider = runtimeContentProvider;
        }

        /// <summary>
        /// Returns all sequences of the currently loaded project.
        /// </summary>
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Sequence[]))]
        public ActionResult<Sequence[]> GetAll()
        {
            // Each sequence is wrapped in a new Sequence entity; with no sequences loaded the
            // result is an empty array with OK.
            return Ok(runtimeContentProvider.Sequences.Select(ss => new Sequence(ss)).ToArray());
        }

        /// <summary>
        /// Returns the specified sequence.
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpGet]
        [Route("{sequenceidentifier}")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found in the currently loaded project.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Sequence))]
        public ActionResult<Sequence> Get(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            if (sequence is null)
            {
                // The requested identifier is formatted into the message so the client sees which
                // lookup failed.
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            return Ok(new Sequence(sequence));
        }

        /// <summary>
        /// Updates the state of a sequence.
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        /// <param name="sequenceUpdate">The request body.</param>
        [HttpPut]
        [Route("{sequenceidentifier}")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found in the currently loaded project.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Sequence))]
        public ActionResult<Sequence> UpdateSequence(string sequenceidentifier, [FromBody]Sequence sequenceUpdate)
        {
            // Only a missing body is checked; the sequence identifier is never looked up, and the
            // body is returned unchanged without altering any sequence.
            if (sequenceUpdate is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            return Ok(sequenceUpdate);
        }

        /// <summary>
        /// Starts a sequence, if not already running.
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpPost]
        [Route("{sequenceidentifier}/play")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found in the currently loaded project.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Sequence), Description = "In case of success, the sequence with the updated state will be returned.")]
        public ActionResult<Sequence> Play(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            // Start the sequence
            sequence.Play();

            // The sequence is looked up again after Play so the response reflects its state after
            // the call rather than the object fetched before it.
            return Ok(new Sequence(runtimeContentProvider.GetSequence(sequenceidentifier)));
        }

        /// <summary>
        /// Pauses a sequence.
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpPost]
        [Route("{sequenceidentifier}/pause")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found in the currently loaded project.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Sequence), Description = "In case of success, the sequence with the updated state will be returned.")]
        public ActionResult<Sequence> Pause(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            sequence.Pause();

            // Re-fetched after Pause so the returned state is the one after the call.
            return Ok(new Sequence(runtimeContentProvider.GetSequence(sequenceidentifier)));
        }

        /// <summary>
        /// Stops a sequence.
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpPost]
        [Route("{sequenceidentifier}/stop")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found in the currently loaded project.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Sequence), Description = "In case of success, the sequence with the updated state will be returned.")]
        public ActionResult<Sequence> Stop(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            sequence.Stop();

            // Re-fetched after Stop so the returned state is the one after the call.
            return Ok(new Sequence(runtimeContentProvider.GetSequence(sequenceidentifier)));
        }

        /// <summary>
        /// Finishes a sequence.
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpPost]
        [Route("{sequenceidentifier}/finish")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found in the currently loaded project.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Sequence), Description = "In case of success, the sequence with the updated state will be returned.")]
        public ActionResult<Sequence> Finish(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            sequence.Finish();

            // Re-fetched after Finish so the returned state is the one after the call.
            return Ok(new Sequence(runtimeContentProvider.GetSequence(sequenceidentifier)));
        }

        /// <summary>
        /// Resumes a sequence that was paused or stopped.
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpPost]
        [Route("{sequenceidentifier}/resume")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found in the currently loaded project.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Sequence), Description = "In case of success, the sequence with the updated state will be returned.")]
        public ActionResult<Sequence> Resume(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            sequence.Resume();

            // Re-fetched after Resume so the returned state is the one after the call.
            return Ok(new Sequence(runtimeContentProvider.GetSequence(sequenceidentifier)));
        }

        /// <summary>
        /// Returns the current cue or its status.
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpGet]
        [Route("{sequenceidentifier}/currentcue")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier or the current cue is not found.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Cue))]
        public ActionResult<Cue> CurrentCue(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            // Check if there is a running cue
            if (sequence.CurrentCue is null)
            {
                // A sequence that exists but has no current cue also yields 404, distinguished
                // from an unknown sequence only by the message.
                return new ApiNotFound(Resources.GenericStrings.CueNotRunning);
            }

            // Cue indices are one-based: the first cue in the list is reported as index 1.
            // CurrentCue was checked for null above, so First throws only if the current cue is
            // not in the Cues list.
            var (cue, index) = sequence.Cues.Select((c, i) => (cue: c, index: i + 1)).First(tuple => tuple.cue == sequence.CurrentCue);

            return Ok(new Cue(index, cue));
        }

        /// <summary>
        /// Returns a list of all cues in the sequence
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpGet]
        [Route("{sequenceidentifier}/cues")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Cue[]))]
        public ActionResult<Cue[]> GetAllCues(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            // Indices are one-based here as in CurrentCue, so a sequence with three cues yields
            // indices 1, 2 and 3; an empty sequence yields an empty array with OK.
            return Ok(sequence.Cues.Select((cue, index) => new Cue(index + 1, cue)).ToArray());
        }

        /// <summary>
        /// Returns information about a specific cue
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        /// <param name="cueidentifier">Can only be the cue's unique identifier.</param>
        [HttpGet]
        [Route("{sequenceidentifier}/cues/{cueidentifier}")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence or the cue is not found.")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Cue))]
        public ActionResult<Cue> GetCueStatus(string sequenceidentifier, string cueidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            // The counter starts at 1 to match the one-based indices returned by GetAllCues and
            // CurrentCue.
            var cueIndex = 1;
            foreach (var currentCue in sequence.Cues)
            {
                // The match compares only the identifier, ordinal and case-sensitive, so a cue
                // name is not accepted here, unlike the sequence identifier. The first matching
                // cue wins.
                if (currentCue.Identifier.Equals(cueidentifier))
                {
                    return Ok(new Cue(cueIndex, currentCue));
                }
                cueIndex++;
            }

            // Reached only when no cue matched, including when the sequence has no cues.
            return new ApiNotFound(string.Format(Resources.GenericStrings.CueNotFound, cueidentifier));
        }

        /// <summary>
        /// Switch to the next Cue of the sequence
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpPost]
        [Route("{sequenceidentifier}/cues/next")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found.")]
        [SwaggerDefaultResponse]
        public IActionResult NextCue(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            // Returns OK with no body, so the client must query currentcue to see which cue is now
            // active.
            sequence.GoToNextCue();

            return Ok();
        }

        /// <summary>
        /// Switch to the previous Cue of the sequence
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        [HttpPost]
        [Route("{sequenceidentifier}/cues/previous")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence identifier is not found.")]
        [SwaggerDefaultResponse]
        public IActionResult PreviousCue(string sequenceidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            sequence.GoToPreviousCue();

            return Ok();
        }

        /// <summary>
        /// Switch directly to the cue specified.
        /// </summary>
        /// <param name="sequenceidentifier">Can either be the sequence's unique identifier or the name.</param>
        /// <param name="cueidentifier">Can only be the cue's unique identifier.</param>
        [HttpPost]
        [Route("{sequenceidentifier}/cues/{cueidentifier}/goto")]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the sequence or the cue is not found.")]
        [SwaggerDefaultResponse]
        public IActionResult GoToCue(string sequenceidentifier, string cueidentifier)
        {
            var sequence = runtimeContentProvider.GetSequence(sequenceidentifier);

            // Check if the sequence exists
            if (sequence is null)
            {
                return new ApiNotFound(string.Format(Resources.GenericStrings.SequenceNotFound, sequenceidentifier));
            }

            foreach (var cue in sequence.Cues)
            {
                if (cue.Identifier.Equals(cueidentifier))
                {
                    // Only the first cue with a matching identifier is used; the method returns
                    // immediately after switching.
                    sequence.GoToCue(cue);
                    return Ok();
                }
            }

            // Returned when the sequence exists but none of its cues has this identifier.
            return new ApiNotFound(string.Format(Resources.GenericStrings.CueNotFound, cueidentifier));
        }
    }
}
