namespace Torverex.Devices.Contracts.Internal.Configuration.Descriptors
{
	/// <summary>
	/// How a device type is drawn on a layout: the size of the device and the grid of its
	/// functions, each function taking a cell of FunctionSizeX by FunctionSizeY.
	/// </summary>
	public interface ILayoutDescriptor
	{
		double DeviceSizeX { get; }

		double DeviceSizeY { get; }

		int FunctionCountX { get; }

		int FunctionCountY { get; }

		int FunctionCountZ { get; }

		double FunctionSizeX { get; }

		double FunctionSizeY { get; }
	}
}
