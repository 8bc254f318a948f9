using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput
{
	/// <summary>
	/// A digital input (0-based index) changed its value.
	/// </summary>
	public class DigitalInputChangedEventArgs : EventArgs
	{
		public DigitalInputChangedEventArgs(int index, int value)
		{
			Index = index;
			Value = value;
		}

		public int Index { get; }

		public int Value { get; }
	}
}
