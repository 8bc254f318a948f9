using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;

namespace Torverex.Base
{
    /// <summary>
    /// The program's container. BootstrapApplication builds it from every Autofac module
    /// (public or internal, with a parameterless constructor) in the program's assemblies: those
    /// loaded, and those in the program's directory (framework assemblies aside).
    /// </summary>
    public static class IoC
    {
        private static IContainer container;

        /// <summary>
        /// The scope the program resolves its services from; null before BootstrapApplication and
        /// after Dispose.
        /// </summary>
        public static ILifetimeScope MainLifetimeScope => container;

        public static ILifetimeScope BootstrapApplication()
        {
            var builder = new ContainerBuilder();
            foreach (var module in FindModules())
            {
                builder.RegisterModule(module);
            }

            container = builder.Build();
            return container;
        }

        public static T Get<T>()
        {
            return container.Resolve<T>();
        }

        public static T Get<TKey, T>(TKey key)
        {
            return container.ResolveKeyed<T>(key);
        }

        public static void Dispose()
        {
            container?.Dispose();
            container = null;
        }

        private static IEnumerable<IModule> FindModules()
        {
            var assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in Directory.GetFiles(directory, "*.dll").Concat(Directory.GetFiles(directory, "*.exe")))
            {
                string fileName = Path.GetFileName(file);
                if (fileName.StartsWith("System.", StringComparison.OrdinalIgnoreCase) || fileName.StartsWith("Microsoft.", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                try
                {
                    assemblies.Add(Assembly.Load(AssemblyName.GetAssemblyName(file)));
                }
                catch (Exception)
                {
                    // not an assembly of this runtime: no modules from there
                }
            }

            var autofac = typeof(IModule).Assembly.GetName().Name;
            foreach (var assembly in assemblies.Distinct().Where(a => a.GetReferencedAssemblies().Any(n => n.Name == autofac)))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in types.Where(t => typeof(IModule).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition)
                                          .Where(t => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                                          .OrderBy(t => t.FullName, StringComparer.Ordinal))
                {
                    yield return (IModule)Activator.CreateInstance(type, true);
                }
            }
        }
    }
}
