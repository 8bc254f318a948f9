/*
 * Defines, in a static constructor, the network sender block: a string IP address and an Int64
 * port, each of which may be wired or set as a property (the port defaults to 5984), plus an
 * encryption key and two hidden string properties that list the configured port and group ids. The
 * common enable ports are included too. Everything is assigned before the BlockType is built from
 * the ports, properties and inputs, and the design-time sender block reads the configured lists to
 * build its dynamic input ports.
 */
using System;
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public static class NetworkSenderBlock
    {
        #region Member Variables
        public static readonly IBlockType Type;
        public static readonly InterchangeableInputDescriptor IpAddressInput;
        public static readonly InterchangeableInputDescriptor PortInput;
        public static readonly StringBlockPropertyDescriptor EncryptionKey;
        public static readonly StringBlockPropertyDescriptor ConfiguredPorts;
        public static readonly StringBlockPropertyDescriptor ConfiguredGroups;


        #endregion

        static NetworkSenderBlock()
        {
            // Pairs a passive string input port with an IpAddress string property that defaults to
            // empty. Property is passed as the pair's selected form.
            IpAddressInput = new InterchangeableInputDescriptor(
                new StringPortDescriptor("IpAddress", "IPAddressDescription", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new StringBlockPropertyDescriptor("IpAddress", "IPAddressDescription", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IpAddressDescription"),
                InterchangeableInputType.Property);

            PortInput = new InterchangeableInputDescriptor(
                new Int64PortDescriptor("IpPort", "IpPort", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new Int64BlockPropertyDescriptor("IpPort", "IpPort", 5984L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "IpPortDescription", null),
                InterchangeableInputType.Property);

            EncryptionKey = new StringBlockPropertyDescriptor("EncryptionKey_Name", "EncryptionKey_Description", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "EncryptionKey_Description");

            ConfiguredPorts = new StringBlockPropertyDescriptor("ConfiguredPorts", "ConfiguredPorts", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "ConfiguredPortsDescription");
            ConfiguredGroups = new StringBlockPropertyDescriptor("ConfiguredGroups", "ConfiguredGroups", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "ConfiguredGroupsDescription");

            // Hiding these two from the property grid leaves them as stored values. The
            // design-time block watches them in OnPropertyChanged to regenerate its ports.
            ConfiguredPorts.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            ConfiguredGroups.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            IPortDescriptor[] ports = new IPortDescriptor[]
                {
                    CommonDescriptors.EnablePort,
                    CommonDescriptors.IsEnabledPort
                };

            BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[]
            {
                EncryptionKey,
                ConfiguredPorts,
                ConfiguredGroups
            };

            // IpAddressInput comes first and PortInput second; this is the order handed to
            // BlockType.
            InterchangeableInputDescriptor[] inputs = new InterchangeableInputDescriptor[] { IpAddressInput, PortInput };


            Type = new BlockType("NetworkSenderBlock",
                "NetworkSenderBlockDescription",
                true,
                ports,
                properties,
                inputs);
        }
    }
}
