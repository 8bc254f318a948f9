using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.Interfaces;

namespace Torverex.Devices.Interfaces
{
	/// <summary>
	/// Keeps the functional interfaces of one kind.
	/// </summary>
	public class FunctionalInterfaceRepository<T> : IFunctionalInterfaceRepository<T>
		where T : class, IFunctionalInterface
	{
		private readonly List<T> _interfaces = new List<T>();

		public event EventHandler<ValueEventArgs<T>> InterfaceAdded;

		public event EventHandler<ValueEventArgs<T>> InterfaceRemoved;

		public T[] Interfaces
		{
			get
			{
				lock (_interfaces)
				{
					return _interfaces.ToArray();
				}
			}
		}

		protected void Add(T functionalInterface)
		{
			lock (_interfaces)
			{
				_interfaces.Add(functionalInterface);
			}

			InterfaceAdded?.Invoke(this, new ValueEventArgs<T>(functionalInterface));
		}

		protected void Remove(T functionalInterface)
		{
			lock (_interfaces)
			{
				if (!_interfaces.Remove(functionalInterface))
					return;
			}

			InterfaceRemoved?.Invoke(this, new ValueEventArgs<T>(functionalInterface));
		}
	}
}
