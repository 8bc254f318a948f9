using System;
using Autofac;
using Torverex.Base;
using Torverex.Fundamentals.DependencyInjection;

namespace SympholightCore.Scripting.Management
{
    /// <summary>
    /// Looks the services up in the program's container; null when it holds none of that type,
    /// or before the container is built and after it is disposed.
    /// </summary>
    [SingletonService(typeof(IScriptServiceLocator))]
    public sealed class ScriptServiceLocator : IScriptServiceLocator
    {
        public object GetService(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException(nameof(serviceType));
            }

            return IoC.MainLifetimeScope?.ResolveOptional(serviceType);
        }
    }
}
