using Autofac;
using SympholightCore.AppConfiguration;
using Torverex.Base.SingleInstance;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Logging;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;

namespace SympholightServer
{
    /// <summary>
    /// What the authoring tool's module registers, for a server without a screen.
    /// </summary>
    public class HeadlessServerModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterType<SynchronizedActionTarget>().As<ISynchronizationTarget>().SingleInstance();
            builder.RegisterType<HeadlessServerFrontend>().As<ISympholightFrontend>().SingleInstance();

            // The log directory comes from the first resolve (by the start); later resolves get
            // the cached instance.
            builder.Register<HeadlessPlatformInformation>((c, p) => new HeadlessPlatformInformation(c.Resolve<IPathHelper>(), p.Named<string>("userDocumentsLogs")))
                .Named<IPlatformInformation>(Program.PlatformInformationName)
                .As<IPlatformInformation>()
                .SingleInstance();

            // Resolving IENetManagerObserver on activation starts its observation with the core.
            builder.RegisterType<CoreLifetimeManager>().AsSelf().SingleInstance().OnActivated(a => a.Context.Resolve<IENetManagerObserver>());
            // The "args" must be passed on the first resolve; later resolves get the cached
            // instance.
            builder.Register((c, p) => new SympholightInstance(p.Named<string[]>("args"), c.Resolve<ILogConfiguration>(), c.Resolve<ISympholightConfigurationInternal>(), c.Resolve<IPlatformInformation>(), c.Resolve<IPathHelper>(), c.Resolve<ISingleInstanceControl>(), c.Resolve<ModelLifetimeManager>(), c.Resolve<CoreLifetimeManager>(), c.Resolve<ISympholightFrontend>()))
                .AsSelf()
                .SingleInstance();
        }
    }
}
