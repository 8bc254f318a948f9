using System;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces
{
	/// <summary>
	/// The functional interfaces of one kind that are there now, with events when one comes or
	/// goes.
	/// </summary>
	public interface IFunctionalInterfaceRepository<T>
		where T : IFunctionalInterface
	{
		event EventHandler<ValueEventArgs<T>> InterfaceAdded;

		event EventHandler<ValueEventArgs<T>> InterfaceRemoved;

		T[] Interfaces { get; }
	}
}
