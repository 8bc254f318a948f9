using System;
using System.Collections.Concurrent;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Configuration.Attributes
{
	/// <summary>
	/// The types of the system model's elements that classes declare: a class such as a device type
	/// class (a <see cref="SystemDeviceType"/> with a constructor without arguments) gives the
	/// element type, made once per class.
	/// </summary>
	public abstract class AttributedElementType
	{
		private static readonly ConcurrentDictionary<Type, IAttributedElementType> TypesByClass = new ConcurrentDictionary<Type, IAttributedElementType>();

		/// <summary>
		/// The element type the class declares; ArgumentException for a class that declares none.
		/// </summary>
		public static IAttributedElementType GetFromType(Type type)
		{
			if (type == null)
				throw new ArgumentNullException(nameof(type));

			return TypesByClass.GetOrAdd(type, t =>
			{
				if (!typeof(IAttributedElementType).IsAssignableFrom(t) || t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null)
					throw new ArgumentException(t.FullName + " declares no element type.", nameof(type));
				return (IAttributedElementType) Activator.CreateInstance(t);
			});
		}
	}
}
