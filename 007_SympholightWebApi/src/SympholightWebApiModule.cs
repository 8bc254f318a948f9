using Autofac;
using log4net;
using Torverex.Contracts.Internal;

namespace SympholightWebApi
{
    /// <summary>
    /// Registers the web hosts under the keys the core starts them by.
    /// </summary>
    public class SympholightWebApiModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.Register(c => new RestWebserver(LogManager.GetLogger(typeof(RestWebserver)), c.Resolve<ISympholightConfigurationInternal>(), c.Resolve<ILifetimeScope>()))
                .Keyed<IWebHostBuilderIntegration>(WebHostBuilderIntegrationKeys.Webserver)
                .SingleInstance();
            builder.Register(c => new StaticFileWebserver(LogManager.GetLogger(typeof(StaticFileWebserver)), c.Resolve<ISympholightConfigurationInternal>()))
                .Keyed<IWebHostBuilderIntegration>(WebHostBuilderIntegrationKeys.StaticFileWebserver)
                .SingleInstance();
        }
    }
}
