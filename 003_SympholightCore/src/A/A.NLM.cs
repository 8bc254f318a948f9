/*
 * Builds the NLM block type once, in the static constructor, from the acg bool output, the start,
 * started and finished event ports, and one duration input that can be either a property or a
 * passive double port.
 */
using System;
using System.Collections.Generic;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal static partial class NLM
	{
		public static readonly IBlockType Type;

		public static readonly EventInPortDescriptor StartPort;

		public static readonly EventOutPortDescriptor StartedPort;

		public static readonly EventOutPortDescriptor FinishedPort;

		public static double Duration;

		public static readonly InterchangeableInputDescriptor DurationPropertyInterchangeableInputDescriptor;

		static NLM()
		{
			acg = new BoolPortDescriptor(OPS.K(75729), OPS.K(75729), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
			StartPort = new EventInPortDescriptor(OPS.K(57564), OPS.K(57564), null);
			StartedPort = new EventOutPortDescriptor(OPS.K(89010), OPS.K(19867), null);
			FinishedPort = new EventOutPortDescriptor(OPS.K(89029), OPS.K(76347), null);
			// The port and the property share the same OPS.K keys, and the property defaults to
			// 1.0 and is readable at design time and run time.
			DurationPropertyInterchangeableInputDescriptor = new InterchangeableInputDescriptor(new DoublePortDescriptor(OPS.K(75712), OPS.K(89046), PortDirection.In, AllowedPortModes.Passive, null, 1, 1), new DoubleBlockPropertyDescriptor(OPS.K(75712), OPS.K(89046), 1.0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(75785), null, Array.Empty<IBlockDataType>()), InterchangeableInputType.Property);
			// Every descriptor listed here is assigned above, so none of the array entries is
			// null.
			IPortDescriptor[] ports = new IPortDescriptor[]
			{
				acg,
				StartPort,
				StartedPort,
				FinishedPort
			};
			// Limits the duration property to 0.1 through 86399.999, and the 1.0 default set above
			// falls inside that range.
			DurationPropertyInterchangeableInputDescriptor.PropertyDescriptor.AddAttributes(new BlockPropertyAttribute[]
			{
				new BlockPropertyValueRangeAttribute(0.1, 86399.999)
			});
			InterchangeableInputDescriptor[] inputs = new InterchangeableInputDescriptor[]
			{
				DurationPropertyInterchangeableInputDescriptor
			};
			Type = new BlockType(OPS.K(89067), OPS.K(89090), true, (IList<IPortDescriptor>)ports, (IList<BlockPropertyDescriptor>)null, (IList<InterchangeableInputDescriptor>)inputs);
		}
	}
}
