/*
 * Exposes HTTP endpoints that list design-time effects and swap the medium an effect shows. Effect
 * lists come from the design-time content provider and are handed to the layout content provider
 * before they are returned. The exchange endpoints check ids against the design-time effects and
 * the media library items, validate the optional black level, and then call the media content
 * exchanger. The exchanger's Apply and Reset operations are exposed as separate POST endpoints.
 * All four dependencies are injected through the constructor and must be non-null.
 */
using System;
using System.Linq;
using Torverex.Contracts.Content;
using Torverex.Contracts.Content.Effects;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Mediums;
using Torverex.Contracts.Providers;
using Torverex.License.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using SympholightWebApi.Entities;
using SympholightWebApi.Properties;
using SympholightWebApi.ResponseCodes;

namespace SympholightWebApi.Controllers
{
   /// <summary>
   /// Provides media content exchange at runtime.
   /// </summary>
   [Authorize]
   [ApiController()]
   [Route("api/[controller]")]
   [Ensure(LicenseOptions.Standard)]
   public class ContentManagementController : ControllerBase
   {
      /// <summary>
      /// Supplies the effect list both for the listing endpoints and for the existence checks in
      /// the exchange endpoints.
      /// </summary>
      private readonly IDesignTimeContentProvider designTimeContentProvider;
      private readonly ILayoutContentProvider layoutContentProvider;
      /// <summary>
      /// Carries out exchanges, Apply and Reset; it is the only dependency that the exchange
      /// endpoints write to.
      /// </summary>
      private readonly IMediaContentExchanger contentExchanger;
      /// <summary>
      /// Its Items are searched by Id to confirm a media library id before any exchange is
      /// attempted.
      /// </summary>
      private readonly IMediaLibraryProvider mediaLibrary;

      /// <summary>
      /// Initializes a new instance of the <see cref="ContentManagementController"/> class.
      /// </summary>
      /// <param name="designTimeContentProvider">The design time content provider.</param>
      /// <param name="layoutContentProvider">The layout content provider.</param>
      /// <param name="contentExchanger">The content exchanger.</param>
      /// <param name="mediaLibrary">The media library.</param>
      /// <exception cref="System.ArgumentNullException">
      /// layoutContentProvider
      /// or
      /// designTimeContentProvider
      /// or
      /// contentExchanger
      /// or
      /// mediaLibrary
      /// </exception>
      public ContentManagementController(IDesignTimeContentProvider designTimeContentProvider, ILayoutContentProvider layoutContentProvider, IMediaContentExchanger contentExchanger, IMediaLibraryProvider mediaLibrary)
      {
         // Every dependency is checked before any field is assigned, so a failed construction
         // never leaves a half-built instance. When several are null, the first check in this
         // order decides which name is reported.
         if (layoutContentProvider == null)
            throw new ArgumentNullException(nameof(layoutContentProvider));
         if (designTimeContentProvider == null)
            throw new ArgumentNullException(nameof(designTimeContentProvider));
         if (contentExchanger == null)
            throw new ArgumentNullException(nameof(contentExchanger));
         if (mediaLibrary == null)
            throw new ArgumentNullException(nameof(mediaLibrary));

         this.mediaLibrary = mediaLibrary;
         this.layoutContentProvider = layoutContentProvider;
         this.designTimeContentProvider = designTimeContentProvider;
         this.contentExchanger = contentExchanger;
      }

      /// <summary>
      /// Applies all changed effects and playlist to the controller server.
      /// </summary>
      [HttpPost("effects/apply")]
      [SwaggerDefaultResponse]
      public IActionResult ApplyContentChanges()
      {
         // Takes no input and answers 200 once the call returns; an exception from the exchanger
         // is not caught here and goes to the framework's handling.
         contentExchanger.Apply();
         return Ok();
      }

      /// <summary>
      /// Gets a list of all available effects.
      /// </summary>
      /// <returns>Returns all available effects.</returns>
      [HttpGet()]
      [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(IEffect[]))]
      [Route("effects")]
      public ActionResult<IEffect[]> GetEffects()
      {
         var effects = designTimeContentProvider.GetEffects();
         // The same array is passed to the layout provider and then returned, so whatever that
         // call does to the effects happens before serialization.
         layoutContentProvider.SetLayoutAndGroupName(effects);
         return Ok(effects);
      }

      /// <summary>
      /// Gets a list of all available video effects.
      /// </summary>
      /// <returns>Returns all available video effects.</returns>
      [HttpGet()]
      [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(IEffect[]))]
      [Route("effects/video")]
      public ActionResult<IEffect[]> GetVideoEffects()
      {
         // The generic overload is asked only for IVideoEffect items; the layout step is the same
         // as for the full list.
         var videoEffects = designTimeContentProvider.GetEffects<IVideoEffect>();
         layoutContentProvider.SetLayoutAndGroupName(videoEffects);
         return Ok(videoEffects);
      }

      /// <summary>
      /// Gets a list of all available image effects.
      /// </summary>
      /// <returns>Returns all available image effects.</returns>
      [HttpGet()]
      [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(IEffect[]))]
      [Route("effects/image")]
      public ActionResult<IEffect[]> GetImageEffects()
      {
         var imageEffects = designTimeContentProvider.GetEffects<IImageEffect>();
         layoutContentProvider.SetLayoutAndGroupName(imageEffects);
         return Ok(imageEffects);
      }

      /// <summary>
      /// Call this method to reset all effects and playlist changes done through this Interface.
      /// </summary>
      [HttpPost("effects/reset")]
      [SwaggerDefaultResponse]
      public IActionResult ResetContentChanges()
      {
         // Works like ApplyContentChanges: no input, 200 on return, and exceptions are not caught
         // here.
         contentExchanger.Reset();
         return Ok();
      }

      /// <summary>
      /// Exchanges the medium of the specified <paramref name="effectid" /> with the specified arguments. This only works for non static effects as well as for effects/media that are not currently in use. 
      /// </summary>
      /// <param name="effectid">The effect identifier.</param>
      /// <param name="arguments">All arguments required for the exchange.</param>
      /// <returns>A status code of the request.</returns>
      [HttpPut("effects/{effectid}/exchange")]
      [SwaggerDefaultResponse]
      [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Invalid client request, malformed id or black level out of range.")]
      [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the effect id or the media library id is not found.")]
      public IActionResult ExchangeMediaContent(Guid effectid, [FromBody] ExchangeMediumArguments arguments)
      {
         // An empty GUID for either id is rejected with 400 before any lookup, so the lookups
         // below only ever see non-empty ids.
         if (effectid == Guid.Empty || arguments.MediaLibraryId == Guid.Empty)
            return new ApiBadRequest(Resources.MalformedGuid);
         // The effect must exist in the full design-time list, which is fetched again on every
         // request. This lookup runs before the medium lookup, so an unknown effect yields 404
         // even when the media id is also unknown.
         var hasEffect = designTimeContentProvider.GetEffects().Any(e => e.Id == effectid);
         if (!hasEffect)
            return new ApiNotFound(string.Format(Resources.EffectNotFound, effectid));

         var hasMedium = mediaLibrary.Items.Any(i => i.Id == arguments.MediaLibraryId);
         if (!hasMedium)
            return new ApiNotFound(string.Format(Resources.MediumNotFound, arguments.MediaLibraryId));

         // BlackLevel is optional: null skips this check and is passed on as null. A set value
         // must lie in 0 to 100 inclusive, so 0 and 100 pass and 150 yields 400. The range check
         // runs after both lookups, so a request with an unknown id and a bad black level gets
         // 404, not 400.
         if (arguments.BlackLevel != null && (arguments.BlackLevel.Value < 0 || arguments.BlackLevel.Value > 100))
            return new ApiBadRequest(string.Format(Resources.BlackLevelOutOfRange, arguments.BlackLevel.Value));

         // Every exception from the exchanger, whatever its cause, becomes a 400 carrying the
         // wrong-media-type message with the effect and media ids.
         try
         {
            contentExchanger.ExchangeMedium(effectid, arguments.MediaLibraryId, arguments.BlackLevel, arguments.AspectRatioMode);
         }
         catch (Exception )
         {
            return new ApiBadRequest(string.Format(Resources.WrongEffectMediaType, effectid, arguments.MediaLibraryId));
         }

         return Ok();
      }

      /// <summary>
      /// Exchanges the medium of the specified <paramref name="effectid" /> with the specified arguments. This only works for non static effects as well as for effects/media that are not currently in use. 
      /// </summary>
      /// <param name="effectid">The effect identifier.</param>
      /// <param name="arguments">All arguments required for the exchange.</param>
      /// <returns>A status code of the request.</returns>
      [HttpPut("effects/image/{effectid}/exchange")]
      [SwaggerDefaultResponse]
      [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Invalid client request, malformed id or black level out of range.")]
      [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the effect id or the media library id is not found.")]
      public IActionResult ExchangeImageContent(Guid effectid, [FromBody] ExchangeMediumArguments arguments)
          => ExchangeMediaContent(effectid, arguments);


      /// <summary>
      /// Exchanges the video of the specified <paramref name="effectid" /> with the specified arguments. This only works for non static effects as well as for effects/media that are not currently in use. 
      /// </summary>
      /// <param name="effectid">The effect identifier.</param>
      /// <param name="arguments">All arguments required for the exchange.</param>
      /// <returns>A status code of the request.</returns>
      [HttpPut("effects/video/{effectid}/exchange")]
      [SwaggerDefaultResponse]
      [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Invalid client request, malformed id or value out of range.")]
      [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if the effect id or the media library id is not found.")]
      public IActionResult ExchangeVideoContent(Guid effectid, [FromBody] ExchangeVideoArguments arguments)
      {
         if (effectid == Guid.Empty || arguments.MediaLibraryId == Guid.Empty)
            return new ApiBadRequest(Resources.MalformedGuid);
         // Existence is checked against all effects, not only video ones, so an effect of another
         // kind passes here and only the exchanger call below can reject it.
         var hasEffect = designTimeContentProvider.GetEffects().Any(e => e.Id == effectid);
         if (!hasEffect)
            return new ApiNotFound(string.Format(Resources.EffectNotFound, effectid));

         var hasMedium = mediaLibrary.Items.Any(i => i.Id == arguments.MediaLibraryId);
         if (!hasMedium)
            return new ApiNotFound(string.Format(Resources.MediumNotFound, arguments.MediaLibraryId));

         // Uses the same 0 to 100 rule as media exchange. Repeat and FrameRate get no validation
         // here and are passed to the exchanger as received.
         if (arguments.BlackLevel != null && (arguments.BlackLevel.Value < 0 || arguments.BlackLevel.Value > 100))
            return new ApiBadRequest(string.Format(Resources.BlackLevelOutOfRange, arguments.BlackLevel.Value));


         try
         {
            // Any exception is mapped to the same 400 as in ExchangeMediaContent.
            contentExchanger.ExchangeVideo(effectid, arguments.MediaLibraryId, arguments.BlackLevel, arguments.Repeat, arguments.FrameRate, arguments.AspectRatioMode);
         }
         catch (Exception )
         {
            return new ApiBadRequest(string.Format(Resources.WrongEffectMediaType, effectid, arguments.MediaLibraryId));
         }

         return Ok();
      }
   }
}
