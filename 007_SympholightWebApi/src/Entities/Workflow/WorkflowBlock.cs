/*
 * Presents a runtime workflow block to clients as a read-only entity; the constructor rejects
 * null, and every member reads through to the wrapped block when accessed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torverex.Contracts.Workflow;
using Newtonsoft.Json;

namespace SympholightWebApi.Entities.Workflow
{
    public class WorkflowBlock : IRuntimeBlock
    {
        #region fields
        private readonly IRuntimeBlock _runtimeBlock;
        #endregion

        #region constructor
        public WorkflowBlock(IRuntimeBlock runtimeBlock)
        {
            if (runtimeBlock == null)
            {
                throw new ArgumentNullException(nameof(runtimeBlock));
            }

            _runtimeBlock = runtimeBlock;
        }
        #endregion

        #region IRuntimeBlock

        /// <summary>
        /// Id, DisplayName and Type are the only members that reach JSON output, since both
        /// collections below are ignored.
        /// </summary>
        [ReadOnly(true)]
        public Guid Id
        {
            get
            {
                return _runtimeBlock.Id;
            }
        }

        [ReadOnly(true)]
        public string DisplayName
        {
            get
            {
                return _runtimeBlock.DisplayName;
            }
        }

        [ReadOnly(true)]
        public string Type
        {
            get
            {
                return _runtimeBlock.Type;
            }
        }

        /// <summary>
        /// Ports and Properties still pass through for code that uses the entity as an
        /// IRuntimeBlock, but JsonIgnore keeps them out of responses.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<IRuntimePort> Ports
        {
            get { return _runtimeBlock.Ports; }
        }

        [JsonIgnore]
        public IEnumerable<IRuntimeBlockProperty> Properties
        {
            get { return _runtimeBlock.Properties; }
        }

        #endregion
    }
}
