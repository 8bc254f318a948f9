using System.Linq;
using System.Reflection;
using Autofac;

namespace Torverex.Fundamentals.DependencyInjection
{
	/// <summary>
	/// Registers every class of an assembly that carries <see cref="SingletonServiceAttribute"/>.
	/// </summary>
	public static class SingletonServiceRegistration
	{
		public static void RegisterSingletonServices(this ContainerBuilder builder, Assembly assembly)
		{
			foreach (var type in assembly.GetTypes())
			{
				var attribute = type.GetCustomAttribute<SingletonServiceAttribute>();
				if (attribute == null || type.IsAbstract)
					continue;

				var registration = builder.RegisterType(type).AsSelf().As(attribute.ServiceTypes.ToArray()).SingleInstance();
				// A fallback only serves while no other registration provides the service.
				if (attribute.IsFallback)
					registration.PreserveExistingDefaults();
			}
		}
	}
}
