using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces
{
	/// <summary>
	/// Tells which functional interfaces a live device provides now.
	/// </summary>
	[SingletonService(typeof(FunctionalInterfaceProvider))]
	public class FunctionalInterfaceProvider
	{
		private readonly List<IFunctionalInterface> _interfaces = new List<IFunctionalInterface>();

		public IFunctionalInterface[] GetFunctionalInterfaces(ILiveDevice liveDevice)
		{
			lock (_interfaces)
			{
				return _interfaces.Where(i => ReferenceEquals(i.LiveInterface, liveDevice)).ToArray();
			}
		}

		internal void Register(IFunctionalInterface functionalInterface)
		{
			lock (_interfaces)
			{
				_interfaces.Add(functionalInterface);
			}
		}

		internal void Unregister(IFunctionalInterface functionalInterface)
		{
			lock (_interfaces)
			{
				_interfaces.Remove(functionalInterface);
			}
		}
	}
}
