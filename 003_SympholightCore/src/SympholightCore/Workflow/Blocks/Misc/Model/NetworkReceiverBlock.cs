/*
 * Defines, in a static constructor, the network receiver block: an Int64 port input that can also
 * be set as a property with default 5984, an encryption key string, and two string properties
 * holding the comma-separated port and group ids, plus the common enable ports. The two id
 * properties are hidden from the property grid. All of these are combined into the Type that the
 * design-time receiver block and its factory build on.
 */
using System;
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public static class NetworkReceiverBlock
    {
        #region Member Variables
        public static readonly IBlockType Type;
        public static readonly InterchangeableInputDescriptor PortInput;
        public static readonly StringBlockPropertyDescriptor EncryptionKey;
        /// <summary>
        /// Holds the comma-separated ids that the design-time block reads to rebuild its dynamic
        /// ports. The attribute added below hides it from the property grid, so the grid does not
        /// offer it for editing.
        /// </summary>
        public static readonly StringBlockPropertyDescriptor ConfiguredPorts;
        public static readonly StringBlockPropertyDescriptor ConfiguredGroups;
        #endregion

        static NetworkReceiverBlock()
        {
            PortInput = new InterchangeableInputDescriptor(
                new Int64PortDescriptor("IpPort", "IpPort", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new Int64BlockPropertyDescriptor("IpPort", "IpPort", 5984L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(78416), null),
                InterchangeableInputType.Property);

            EncryptionKey = new StringBlockPropertyDescriptor("EncryptionKey_Name", "EncryptionKey_Description", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "EncryptionKey_Description");

            ConfiguredPorts = new StringBlockPropertyDescriptor("ConfiguredPorts", "ConfiguredPorts", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "ConfiguredPortsDescription");
            ConfiguredGroups = new StringBlockPropertyDescriptor("ConfiguredGroups", "ConfiguredGroups", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "ConfiguredGroupsDescription");

            IPortDescriptor[] ports = new IPortDescriptor[]
                {
                    CommonDescriptors.EnablePort,
                    CommonDescriptors.IsEnabledPort
                };

            InterchangeableInputDescriptor[] inputs = new InterchangeableInputDescriptor[] { PortInput };

            // Attributes are attached before Type is built. The properties array holds these same
            // instances, so the hidden flag goes with them.
            ConfiguredPorts.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            ConfiguredGroups.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[]
            {
                EncryptionKey,
                ConfiguredPorts,
                ConfiguredGroups
            };

            Type = new BlockType(OPS.K(79572),
                OPS.K(79613),
                true,
                ports,
                properties,
                inputs);
        }
    }
}
