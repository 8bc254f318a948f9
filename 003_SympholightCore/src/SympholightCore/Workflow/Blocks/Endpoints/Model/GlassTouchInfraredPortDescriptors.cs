using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model
{
	/// <summary>
	///   The two fixed ports of the IR interface block (<see cref="GlassTouchInfraredBlock.Type"/>): the
	///   block's internal data and the configuration data of the IR commands it has learned. The
	///   per-command event outputs are added beside them. The identifiers are this tree's own (the
	///   product's are not in this tree), named after the members.
	/// </summary>
	public static class GlassTouchInfraredPortDescriptors
	{
		public static readonly ObjectPortDescriptor InternalData = new ObjectPortDescriptor("InternalData", "Internal data", PortDirection.Out, AllowedPortModes.Both, null, 1, 1);

		public static readonly ObjectPortDescriptor IrConfigData = new ObjectPortDescriptor("IrConfigData", "IR configuration data", PortDirection.In, AllowedPortModes.Both, null, 1, 1);

		/// <summary>
		///   Both are the block's own ports, hidden in the designer.
		/// </summary>
		static GlassTouchInfraredPortDescriptors()
		{
			InternalData.AddAttributes(new PortHiddenAttribute(true));
			IrConfigData.AddAttributes(new PortHiddenAttribute(true));
		}
	}
}
