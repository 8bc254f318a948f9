/*
 * Builds, once at type initialization, the block type of a converter variant that has an object
 * input port limited to passive mode and an event output port. Both port descriptors are exposed
 * as fields and then bundled into the block type, with no property or init descriptors.
 */
using System;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Blocks.Misc.Model;

namespace A
{
    /// <summary>
    /// Define the virtual converter model.
    /// </summary>
    static class VirtualConverterBlock
    {
        #region Block type
        /// <summary>
        /// Assigned only in the static constructor, after both port descriptors exist, so it is
        /// complete before any caller can read it.
        /// </summary>
        public static readonly IBlockType Type;
        #endregion Block type

        #region Ports
        /// <summary>
        /// An input port for this block.
        /// </summary>
        public static readonly SympholightCore.Workflow.Model.Descriptors.ObjectPortDescriptor InputPort;

        /// <summary>
        /// An output port for this block.
        /// </summary>
        public static readonly SympholightCore.Workflow.Model.Descriptors.EventOutPortDescriptor OutputPort;
        #endregion
        
        #region Static constructor
        static VirtualConverterBlock()
		{
            InputPort = new SympholightCore.Workflow.Model.Descriptors.ObjectPortDescriptor(OPS.K(58658), OPS.K(58658),
                PortDirection.In, AllowedPortModes.Passive, null, 1, 1);
            OutputPort = new SympholightCore.Workflow.Model.Descriptors.EventOutPortDescriptor(OPS.K(63310), OPS.K(63333), null);

			// Port descriptors.
            var portDescrs = new SympholightCore.Workflow.Model.Descriptors.IPortDescriptor[]
			{
				InputPort,
				OutputPort
			};

            // Ports are passed in input, output order; the property and init descriptor lists are
            // left null.
            Type = new SympholightCore.Workflow.Model.BlockType(OPS.K(63310), OPS.K(63358),
                false, portDescrs, null, null);
		}
        #endregion Static constructor
    }
}
