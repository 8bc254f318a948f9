using System;
using Torverex.Contracts.Internal.EventArgs;

namespace Torverex.Devices.Interfaces
{
	/// <summary>
	/// A live device that is reached over a connection, which can come and go.
	/// </summary>
	public interface IConnectionBasedLiveInterface
	{
		bool IsConnected { get; }

		event EventHandler<ValueChangedEventArgs<bool>> IsConnectedChanged;
	}
}
