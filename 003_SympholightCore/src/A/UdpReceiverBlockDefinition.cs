/*
 * Defines the UDP receiver block type: the common enable and is-enabled ports, three active output
 * ports, a received event, and four properties for text, encoding, address and port. The static
 * constructor creates every descriptor before building Type from them. UdpReceiverDesignTimeBlock
 * compares changed properties against the address, port and encoding descriptors to decide when to
 * refresh its display name. Several descriptors here reuse the key arguments of descriptors in
 * UdpSenderBlockDefinition.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Logging;
using Torverex.Contracts.Internal.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using IPAddress = System.Net.IPAddress;
using Point = System.Windows.Point;

namespace A
{
    internal static partial class UdpReceiverBlockDefinition
    {
        public static readonly IBlockType Type;
        public static readonly EventOutPortDescriptor ReceivedEventPort;
        public static readonly StringBlockPropertyDescriptor TextProperty;
        public static readonly EnumBlockPropertyDescriptor<StringEncoding> EncodingProperty;
        public static readonly StringBlockPropertyDescriptor AddressProperty;
        public static readonly Int64BlockPropertyDescriptor PortProperty;
        // The received text, the sender's address and the sender's port.
        public static readonly StringPortDescriptor afl;
        /// <summary>
        /// A string output; all three outputs allow only the active mode and pass null as their
        /// fifth argument.
        /// </summary>
        public static readonly StringPortDescriptor D;
        public static readonly Int64PortDescriptor afm;
        static UdpReceiverBlockDefinition()
        {
            UdpReceiverBlockDefinition.afl = new StringPortDescriptor(OPS.K(101463), OPS.K(101476), PortDirection.Out, AllowedPortModes.Active, (string)null, 1, 1);
            UdpReceiverBlockDefinition.D = new StringPortDescriptor(OPS.K(101505), OPS.K(101536), PortDirection.Out, AllowedPortModes.Active, (string)null, 1, 1);
            UdpReceiverBlockDefinition.afm = new Int64PortDescriptor(OPS.K(101555), OPS.K(101576), PortDirection.Out, AllowedPortModes.Active, (string)null, 1, 1);
            UdpReceiverBlockDefinition.ReceivedEventPort = new EventOutPortDescriptor(OPS.K(101599), OPS.K(101628), (string)null);
            // TextProperty defaults to null. Its sixth argument differs from the one shared by the
            // other three properties.
            UdpReceiverBlockDefinition.TextProperty = new StringBlockPropertyDescriptor(OPS.K(101659), OPS.K(101684), (string)null, global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(101697), OPS.K(101812), Array.Empty<IBlockDataType>());
            // Defaults to UTF-8.
            UdpReceiverBlockDefinition.EncodingProperty = new EnumBlockPropertyDescriptor<StringEncoding>(OPS.K(101839), OPS.K(101870), StringEncoding.Utf8, global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(101887), OPS.K(101986), (IBlockDataType[])Array.Empty<IBlockDataType>());
            UdpReceiverBlockDefinition.AddressProperty = new StringBlockPropertyDescriptor(OPS.K(79845), OPS.K(102011), IPAddress.Any.ToString(), global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(102032), OPS.K(101986), (IBlockDataType[])Array.Empty<IBlockDataType>());
            // Defaults to 1337; the value range is attached below, while the property list is
            // built.
            UdpReceiverBlockDefinition.PortProperty = new Int64BlockPropertyDescriptor(OPS.K(102085), OPS.K(51798), 1337L, global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(102106), OPS.K(101986), (IBlockDataType[])Array.Empty<IBlockDataType>());
            // The two common enable ports come first, followed by the three outputs and then the
            // received event.
            var descriptors = new IPortDescriptor[]
              {
                CommonDescriptors.EnablePort, CommonDescriptors.IsEnabledPort, UdpReceiverBlockDefinition.afl, UdpReceiverBlockDefinition.D, UdpReceiverBlockDefinition.afm, UdpReceiverBlockDefinition.ReceivedEventPort
            };
            // The range attribute bounds the port to 0 through 65535, the span of a 16-bit UDP
            // port number; the default 1337 lies inside it.
            var propertyDescriptors = new BlockPropertyDescriptor[]
                {
                    UdpReceiverBlockDefinition.TextProperty,
                    UdpReceiverBlockDefinition.EncodingProperty,
                    UdpReceiverBlockDefinition.AddressProperty,
                    UdpReceiverBlockDefinition.PortProperty.AddAttributes((BlockPropertyAttribute)new BlockPropertyValueRangeAttribute((IComparable)0L, (IComparable)65535L))
                };
            // Built last, once no element of either array is null; as in the sender definition,
            // the third argument is false.
            UdpReceiverBlockDefinition.Type = new BlockType(OPS.K(102147), OPS.K(102170), false, (IList<IPortDescriptor>)descriptors, (IList<BlockPropertyDescriptor>)propertyDescriptors, (IList<InterchangeableInputDescriptor>)null);
        }
    }
}
