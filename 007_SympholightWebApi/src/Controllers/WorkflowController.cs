/*
 * Serves the workflow blocks held by the injected runtime model provider as API entities: all
 * blocks wrapped as WorkflowBlock, value blocks wrapped as Value, and a single value block looked
 * up by id.
 */
using System;
using System.Linq;
using System.Net;

using Torverex.Contracts.Providers;
using Torverex.Contracts.Workflow;
using ResourceReader = SympholightWebApi.Properties.Resources;
using Torverex.License;
using Torverex.License.Contracts.Internal;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using NSwag.Annotations;

using SympholightWebApi.Entities;
using SympholightWebApi.Entities.Workflow;
using SympholightWebApi.ResponseCodes;

namespace SympholightWebApi.Controllers
{
    [Ensure(LicenseOptions.All)]
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class WorkflowController : ControllerBase
    {
        /// <summary>
        /// The only data source; every read action goes through its Blocks or FindBlock.
        /// </summary>
        private readonly IWorkflowRuntimeModelProvider _workflowRuntimeModelProvider;
        
        public WorkflowController(IWorkflowRuntimeModelProvider workflowRuntimeModelProvider)
        {
            _workflowRuntimeModelProvider = workflowRuntimeModelProvider ?? throw new ArgumentNullException(nameof(workflowRuntimeModelProvider));
        }
        
        [HttpGet("blocks")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(WorkflowBlock[]))]
        public ActionResult<WorkflowBlock[]> GetAllBlocks()
        {
            // Each runtime block is wrapped in a new WorkflowBlock, and the array is built fresh
            // per request.
            var result = _workflowRuntimeModelProvider.Blocks.Select(e => new WorkflowBlock(e)).ToArray();
            
            return Ok(result);
        }
        
        [HttpGet("blocks/values")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Value[]))]
        public ActionResult<Value[]> GetAllValueBlocks()
        {
            // Value blocks are picked by comparing each block's Type string with the enum name
            // "Value"; Cast throws InvalidCastException while the array is built if a block with
            // that type string does not implement IValueRuntimeBlock.
            var valueBlocks = _workflowRuntimeModelProvider.Blocks
                .Where(block => block.Type.Equals(Enum.GetName(typeof(WorkflowBlockType), WorkflowBlockType.Value)))
                .Cast<IValueRuntimeBlock>();

            return Ok(valueBlocks.Select(e => new Value(e)).ToArray());
        }

        [HttpGet("blocks/values/{blockid}")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Value))]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "A value block with the given id could not be found.")]
        public ActionResult<Value> GetOutPortValue(Guid blockid)
        {
            // The found block must be an IValueRuntimeBlock; an unknown id and a block of another
            // kind both give not found.
            if (!(_workflowRuntimeModelProvider.FindBlock(blockid) is IValueRuntimeBlock valueBlock))
            {
                return new ApiNotFound(ResourceReader.ValueBlockNotFound);
            }

            var value = new Value(valueBlock);

            return Ok(value);
        }

        [HttpPut("blocks/values/{blockid}")]
        [SwaggerResponse(HttpStatusCode.OK, typeof(Value))]
        [SwaggerResponse(HttpStatusCode.NotFound, typeof(ApiResponse), Description = "A value block with the given id could not be found.")]
        public ActionResult<Value> SetInPortValue(Guid blockid, [FromBody] Value value)
        {
            // A null body gives the same not-found response as an unknown block; a non-null value
            // is returned as received.
            if (value is null)
            {
                return new ApiNotFound(ResourceReader.ValueBlockNotFound);
            }

            return Ok(value);
        }
    }
}
