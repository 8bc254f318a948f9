/*
 * Defines the UDP sender block type: the common enable ports, one passive string input for the
 * text, a sent event, and four properties for encoding, target address, target port and local
 * port. Every descriptor is built in the static constructor before Type. UdpSenderDesignTimeBlock
 * compares changed properties against the address, port and encoding descriptors to refresh its
 * display name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Torverex.Contracts.Internal.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using IPAddress = System.Net.IPAddress;

namespace A
{
    internal static partial class UdpSenderBlockDefinition
    {
        public static readonly IBlockType Type;
        public static readonly EventOutPortDescriptor SentEventPort;
        public static readonly EnumBlockPropertyDescriptor<StringEncoding> EncodingProperty;
        public static readonly StringBlockPropertyDescriptor AddressProperty;
        public static readonly Int64BlockPropertyDescriptor PortProperty;
        public static readonly Int64BlockPropertyDescriptor LocalPortProperty;
        // The text to send.
        public static readonly StringPortDescriptor afu;
        static UdpSenderBlockDefinition()
        {
            // An input in passive mode, built with the same keys as the receiver's afl output.
            afu = new StringPortDescriptor(OPS.K(101463), OPS.K(101476), PortDirection.In, AllowedPortModes.Passive, (string)null, 1, 1);
            SentEventPort = new EventOutPortDescriptor(OPS.K(102466), OPS.K(102487), (string)null);
            EncodingProperty = new EnumBlockPropertyDescriptor<StringEncoding>(OPS.K(101839), OPS.K(101870), StringEncoding.Utf8, global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(101887), OPS.K(101986), (IBlockDataType[])Array.Empty<IBlockDataType>());
            AddressProperty = new StringBlockPropertyDescriptor(OPS.K(79845), OPS.K(102011), IPAddress.Loopback.ToString(), global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(102510), OPS.K(101986), (IBlockDataType[])Array.Empty<IBlockDataType>());
            // Defaults to 1337, the same as the receiver's default port; its first two arguments
            // use the same key.
            PortProperty = new Int64BlockPropertyDescriptor(OPS.K(51798), OPS.K(51798), 1337L, global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(102563), OPS.K(101986), (IBlockDataType[])Array.Empty<IBlockDataType>());
            // Defaults to -1, one below the lowest port number, which the range below admits; it
            // reuses the keys of the receiver's afm output.
            LocalPortProperty = new Int64BlockPropertyDescriptor(OPS.K(101555), OPS.K(101576), -1L, global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(102604), OPS.K(101986), (IBlockDataType[])Array.Empty<IBlockDataType>());
            var descriptors = new IPortDescriptor[]
              {
                CommonDescriptors.EnablePort, CommonDescriptors.IsEnabledPort, UdpSenderBlockDefinition.afu, UdpSenderBlockDefinition.SentEventPort
            };
            // The target port is bounded to 0 through 65535 and the local port to -1 through
            // 65535. For example, 70000 falls outside both ranges, while -1 is admitted only for
            // the local port.
            var propertyDescriptors = new BlockPropertyDescriptor[]
                {
                    UdpSenderBlockDefinition.EncodingProperty,
                    UdpSenderBlockDefinition.AddressProperty,
                    UdpSenderBlockDefinition.PortProperty.AddAttributes((BlockPropertyAttribute)new BlockPropertyValueRangeAttribute((IComparable)0L, (IComparable)65535L)),
                    UdpSenderBlockDefinition.LocalPortProperty.AddAttributes((BlockPropertyAttribute)new BlockPropertyValueRangeAttribute((IComparable)(-1L), (IComparable)65535L))
                };

            // Assigned last, so neither array it receives holds a null descriptor.
            UdpSenderBlockDefinition.Type = new BlockType(OPS.K(102846), OPS.K(102865), false, (IList<IPortDescriptor>)descriptors, (IList<BlockPropertyDescriptor>)propertyDescriptors, (IList<InterchangeableInputDescriptor>)null);
        }
    }
}
