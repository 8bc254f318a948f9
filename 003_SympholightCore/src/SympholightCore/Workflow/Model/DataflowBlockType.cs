using System.Collections.Generic;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Block type of a data-flow block, stated with whether it was imported and whether it is
    /// deprecated; neither changes how the block is built.
    /// </summary>
    public class DataflowBlockType : BlockType
    {
        public DataflowBlockType(string identifier, string displayName, bool isImported, bool isDeprecated, IList<IPortDescriptor> ports = null, IList<BlockPropertyDescriptor> properties = null)
            : base(identifier, displayName, false, ports, properties)
        {
            IsImported = isImported;
            IsDeprecated = isDeprecated;
        }

        public bool IsImported { get; }

        public bool IsDeprecated { get; }
    }
}
