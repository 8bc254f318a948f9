/*
 * Builds the junction block's shared descriptors once, in a static constructor. There are two
 * properties: a port-mode enum that defaults to data ports and an output count that defaults to 2.
 * The block type lists both properties and declares no fixed ports.
 */
using System;
using System.Collections.Generic;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal static class JunctionBlockDescriptors
	{
		public static string DisplayName;

		public static string Description;

		public static string TypeID;

		public static readonly IBlockType Type;

		public static readonly EnumBlockPropertyDescriptor<PortClass> InOutModePropertyDescriptor;

		public static readonly Int64BlockPropertyDescriptor OutCountPropertyDescriptor;

		static JunctionBlockDescriptors()
		{
			// The port mode can only be set at design time, while the output count is also
			// readable at runtime.
			InOutModePropertyDescriptor = new EnumBlockPropertyDescriptor<PortClass>(OPS.K(72088), OPS.K(72105), PortClass.DataPort, WorkflowPropertyAccess.DesignTimeOnly, OPS.K(72124), null, Array.Empty<IBlockDataType>());
			OutCountPropertyDescriptor = new Int64BlockPropertyDescriptor(OPS.K(89275), OPS.K(89330), 2L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(89375), null, Array.Empty<IBlockDataType>());
			// The port array is empty because JunctionDesignTimeBlock creates the input and output
			// ports itself from the two property values.
			IPortDescriptor[] ports = new IPortDescriptor[0];
			BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[]
			{
				InOutModePropertyDescriptor,
				OutCountPropertyDescriptor
			};
			Type = new BlockType(OPS.K(89430), OPS.K(89430), false, (IList<IPortDescriptor>)ports, (IList<BlockPropertyDescriptor>)properties, (IList<InterchangeableInputDescriptor>)null);
		}
	}
}
