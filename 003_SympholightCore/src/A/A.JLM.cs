/*
 * Defines the JLM block type once, in the static constructor, with a single event output,
 * ShowLoggedPort, and no properties or interchangeable inputs.
 */
using System;
using System.Collections.Generic;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal class JLM
	{
		public static readonly IBlockType Type;

		public static readonly EventOutPortDescriptor ShowLoggedPort;

		static JLM()
		{
			// Assigned first, because building the ports array earlier would store null in it.
			ShowLoggedPort = new EventOutPortDescriptor(OPS.K(88582), OPS.K(88613), null);
			IPortDescriptor[] ports = new IPortDescriptor[]
			{
				ShowLoggedPort
			};
			Type = new BlockType(OPS.K(88636), OPS.K(88677), false, (IList<IPortDescriptor>)ports, (IList<BlockPropertyDescriptor>)null, (IList<InterchangeableInputDescriptor>)null);
		}
	}
}
