namespace SympholightCore.Workflow.Model.Descriptors
{
	/// <summary>
	/// Ports that several block types share.
	/// </summary>
	public static class CommonPorts
	{
		public static readonly Int64PortDescriptor MaximumCount = new Int64PortDescriptor("MaximumCount", "Maximum count", PortDirection.In, AllowedPortModes.Passive);

		public static readonly Int64PortDescriptor MinimumCount = new Int64PortDescriptor("MinimumCount", "Minimum count", PortDirection.In, AllowedPortModes.Passive);
	}
}
