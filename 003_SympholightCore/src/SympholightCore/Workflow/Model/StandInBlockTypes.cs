using System.Collections.Generic;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Stand-in: the block types of the blocks that are not in this source tree (see
    /// StandInBlockFactory). One type per block name, shared by the block's design-time and runtime
    /// stand-in factories, so that a saved block of that name loads and gets its runtime block. The
    /// types have no ports and no properties.
    /// </summary>
    internal static class StandInBlockTypes
    {
        private static readonly Dictionary<string, IBlockType> types = new Dictionary<string, IBlockType>();

        public static IBlockType Get(string name)
        {
            lock (types)
            {
                IBlockType type;
                if (!types.TryGetValue(name, out type))
                {
                    type = new BlockType(name, name, false, new IPortDescriptor[0]);
                    types.Add(name, type);
                }
                return type;
            }
        }
    }
}
