using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using log4net;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Torverex.Contracts.Internal;

namespace SympholightWebApi
{
    /// <summary>
    /// The REST API of the program (<see cref="Startup"/>): on port 5000 over HTTP and on port 5001
    /// over HTTPS, each as the configuration enables it. Its controllers take the program's services
    /// from a scope of the program's container.
    /// </summary>
    public class RestWebserver : IWebHostBuilderIntegration
    {
        private const int HttpPort = 5000;
        private const int HttpsPort = 5001;

        private readonly ILog _logger;
        private readonly ISympholightConfigurationInternal _sympholightConfigurationInternal;
        private readonly ILifetimeScope _applicationContainer;
        private CancellationTokenSource _serverCancellationTokenSource;
        private IWebHost _webHost;
        private Task _run;

        public RestWebserver(ILog logger, ISympholightConfigurationInternal sympholightConfigurationInternal, ILifetimeScope applicationContainer)
        {
            _applicationContainer = applicationContainer ?? throw new ArgumentNullException(nameof(applicationContainer));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _sympholightConfigurationInternal = sympholightConfigurationInternal ?? throw new ArgumentNullException(nameof(sympholightConfigurationInternal));
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Builds the host and runs it in the background; Start returns at once.
        /// </summary>
        public void Start(string[] args)
        {
            _serverCancellationTokenSource = new CancellationTokenSource();
            var token = _serverCancellationTokenSource.Token;
            _webHost = CreateWebHostBuilder(args).Build();
            IsRunning = true;
            _run = Task.Run(async () =>
            {
                try
                {
                    await _webHost.RunAsync(token).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    IsRunning = false;
                    _logger.Error("The REST API could not be started: " + exception.Message, exception);
                }
            }, token);
        }

        public void Stop()
        {
            // The run stops the host when the token is cancelled. The host's services are a scope
            // of the program's container: the run ends, and that scope with it, before the program
            // disposes its container.
            _serverCancellationTokenSource.Cancel();
            _run.Wait();
            _serverCancellationTokenSource.Dispose();
            IsRunning = false;
        }

        private IWebHostBuilder CreateWebHostBuilder(string[] args)
        {
            return WebHost.CreateDefaultBuilder(args)
                .UseKestrel(options =>
                {
                    if (_sympholightConfigurationInternal.EnableRestHttp)
                    {
                        options.Listen(IPAddress.Any, HttpPort);
                    }

                    if (_sympholightConfigurationInternal.EnableRestHttps)
                    {
                        options.Listen(IPAddress.Any, HttpsPort, listenOptions => listenOptions.UseHttps(StaticFileWebserver.LoadCertificate(_logger, _sympholightConfigurationInternal)));
                    }
                })
                .ConfigureServices(services =>
                {
                    services.AddSingleton(_logger);
                    services.AddSingleton(_sympholightConfigurationInternal);
                    services.AddSingleton<IServiceProviderFactory<IServiceCollection>>(new ApplicationContainerFactory(_applicationContainer));
                })
                .UseStartup<Startup>();
        }

        /// <summary>
        /// Builds the web API's services into a scope of the program's container. The program's
        /// services stay owned by the program: ending the scope does not dispose them.
        /// </summary>
        private sealed class ApplicationContainerFactory : IServiceProviderFactory<IServiceCollection>
        {
            private readonly ILifetimeScope _applicationContainer;

            public ApplicationContainerFactory(ILifetimeScope applicationContainer)
            {
                _applicationContainer = applicationContainer;
            }

            public IServiceCollection CreateBuilder(IServiceCollection services) => services;

            public IServiceProvider CreateServiceProvider(IServiceCollection services)
                => new AutofacServiceProvider(_applicationContainer.BeginLifetimeScope(builder => builder.Populate(services)));
        }
    }
}
