/*
 * An Autofac module that registers the WPF front end's services, almost all as container-wide
 * singletons. Some are built by lambdas that pull their dependencies from the container, so those
 * registrations pass on the same shared instances. Two of them take named parameters that only
 * count on the first resolve.
 */
using Autofac;
using Sympholight.Commands;
using SympholightCore.AppConfiguration;
using System.Windows;
using Torverex.Base.SingleInstance;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Logging;
using Sympholight.Platform;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;

namespace Sympholight
{
	public class SympholightUiModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			base.Load(builder);

			// Because this is a single instance, the CommandManager and any other component asking
			// for ISynchronizationTarget share this WPF target.
			builder.RegisterType<WpfSyncTarget>().As<ISynchronizationTarget>().SingleInstance();
			builder.RegisterType<SympholightWpfFrontend>().As<ISympholightFrontend>().SingleInstance();
			builder.RegisterType<Torverex.VideoInput.VideoSourcesInShowProvider>().As<Torverex.VideoInput.Contracts.Providers.IVideoSourcesInShowProvider>().SingleInstance();

			// The constructor is called by hand, and each dependency is resolved from the same
			// context when the singleton is first built.
			builder.Register(c => new CommandManager(c.Resolve<ISynchronizationTarget>(), c.Resolve<IPathHelper>()))
				.As<ICommandManager>()
				.SingleInstance();

			// The "userDocumentsLogs" string comes from the resolve-time parameter, so only the
			// first resolve's value is kept under SingleInstance.
			builder.Register<PlatformInformationSympholightUi>((c, p) => new PlatformInformationSympholightUi(c.Resolve<IPathHelper>(), p.Named<string>("userDocumentsLogs")))
				.Named<IPlatformInformation>("{55DE4992-DDFC-4302-9F60-037E38A6A80B}")
				.As<IPlatformInformation>()
				.SingleInstance();

			// Each activation resolves IENetManagerObserver, so the container builds that observer
			// when the lifetime manager is built.
			builder.RegisterType<CoreLifetimeManager>().AsSelf().SingleInstance().OnActivated(a => { var enetManager = a.Context.Resolve<IENetManagerObserver>(); });
			// The "args" arguments must be passed on the first resolve; later resolves get
			// the cached instance.
			builder.Register((c, p) => new SympholightInstance(p.Named<string[]>("args"), c.Resolve<ILogConfiguration>(), c.Resolve<ISympholightConfigurationInternal>(), c.Resolve<IPlatformInformation>(), c.Resolve<IPathHelper>(), c.Resolve<ISingleInstanceControl>(), c.Resolve<ModelLifetimeManager>(), c.Resolve<CoreLifetimeManager>(), c.Resolve<ISympholightFrontend>()))
				.AsSelf()
				.SingleInstance()
				.OnActivated(a => { });
		}
	}
}
