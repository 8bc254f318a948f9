using System;

namespace Torverex.Fundamentals.DependencyInjection
{
	/// <summary>
	/// Marks a class that the container creates once and hands out as each of the given service
	/// types. A fallback registration only applies while no other class provides the service.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class SingletonServiceAttribute : Attribute
	{
		public SingletonServiceAttribute(params Type[] serviceTypes)
			: this(false, serviceTypes)
		{}

		public SingletonServiceAttribute(bool isFallback, params Type[] serviceTypes)
		{
			IsFallback   = isFallback;
			ServiceTypes = serviceTypes;
		}

		public bool IsFallback { get; }

		public Type[] ServiceTypes { get; }
	}
}
