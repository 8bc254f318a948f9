namespace SympholightCore.Workflow.Blocks.Rdm
{
    using System;
    using System.Collections.Generic;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.DataTypes;
    using SympholightCore.Workflow.Model.Descriptors;
    using SympholightCore.Workflow.Persistence;

    /// <summary>
    /// The common part of RDMDeviceIDGenerator to reduce duplication and reuse.
    /// </summary>
    internal static class RdmDeviceIdGeneratorBlock
    {
        #region Private fields
        /// <summary>
        /// The id used to uniqueley identify an IRdmDeviceIdGeneratorBlock block type.
        /// </summary>
        private const string BlockTypeId = "3B546DD2-E728-45C7-9171-FD29C4FF70E9";

        /// <summary>
        /// The friendly name for an IRdmDeviceIdGeneratorBlock.
        /// </summary>
        private const string FriendlyName = "RDM Device Id Generator";
        #endregion private fields

        #region Static fields
        /// <summary>
        /// The low level blcok information of this instance.
        /// </summary>
        internal static readonly IBlockType BlockType;

        /// <summary>
        /// The controller IDDescriptor.
        /// </summary>
        internal static readonly GuidDescriptionPairBlockPropertyDescriptor ControllerIdDescriptor;

        /// <summary>
        /// The port IDDescriptor.
        /// </summary>
        internal static readonly GuidDescriptionPairBlockPropertyDescriptor PortIdDescriptor;

        /// <summary>
        /// The device IDDescriptor.
        /// </summary>
        private static readonly ObjectPortDescriptor DeviceIdDescriptor;
        #endregion Static fields
        #region Static constructors
        /// <summary>
        /// Initializes static members of the <see cref="RdmDeviceIdGeneratorBlock"/> class.
        /// </summary>
        static RdmDeviceIdGeneratorBlock()
        {
            // Both property descriptors are built before the block type, because the block type
            // takes them as its property list.
            ControllerIdDescriptor = new GuidDescriptionPairBlockPropertyDescriptor(
                "controllerId",
                "Controller",
                null,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Controller Id",
                "Select a controller from the list.",
                Array.Empty<IBlockDataType>());
            PortIdDescriptor = new GuidDescriptionPairBlockPropertyDescriptor(
                "portId",
                "Port",
                null,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "Port Id",
                "Select a controller from the list.",
                Array.Empty<IBlockDataType>());
            DeviceIdDescriptor = new ObjectPortDescriptor(
                "Port",
                "Device ID",
                PortDirection.Out,
                AllowedPortModes.Both,
                null,
                1,
                1);

            IList<IPortDescriptor> ports = new IPortDescriptor[] { DeviceIdDescriptor };
            IList<BlockPropertyDescriptor> blockProperties = new BlockPropertyDescriptor[] { ControllerIdDescriptor, PortIdDescriptor };
            // The block type is built once per process in the static constructor and shared by
            // every user of this class.
            BlockType = new Workflow.Model.BlockType(BlockTypeId, FriendlyName, true, ports, blockProperties, null);
        }
        #endregion Static constructors

        #region Internal methods
        /// <summary>
        /// Gets the specified name with the specified index appended.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="index">The index to append.</param>
        /// <returns>The name with the index appended.</returns>
        internal static string GetIndexedName(string name, int index)
        {
            // For example, name "Dev" with index 3 gives "Dev_3". GetIndex reads that value back.
            return name + "_" + string.Format("{0}", index);
        }

        /// <summary>
        /// Gets the index that follows the last underscore of the specified name.
        /// </summary>
        /// <param name="indexedName">The name with an index appended.</param>
        /// <returns>The index, or -1 if there is none.</returns>
        internal static int GetIndex(string indexedName)
        {
            if (!string.IsNullOrEmpty(indexedName))
            {
                int index;
                string indexText = string.Empty;
                for (int i = indexedName.Length - 1; i >= 0; i--)
                {
                    if (indexedName[i] == '_')
                    {
                        break;
                    }

                    // Characters are prepended while scanning backwards, so the suffix keeps its
                    // original order.
                    indexText = string.Concat(indexedName[i].ToString(), indexText);
                }

                if (int.TryParse(indexText, out index))
                {
                    return index;
                }
            }

            return -1;
        }
        #endregion Internal methods
    }
}
