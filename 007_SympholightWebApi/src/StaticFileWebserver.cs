using Autofac;
using Autofac.Extensions.DependencyInjection;
using Torverex.Base;
using Torverex.Contracts.Internal;
using log4net;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using static SympholightWebApi.Properties.Resources;
using Log = SympholightWebApi.Properties.Resources;
using Support = SympholightWebApi.Properties.Resources;
using SympholightCertificates = SympholightWebApi.Properties.Resources;

namespace SympholightWebApi
{
    /// <summary>
    /// A small webserver to serve files that need to be downloaded for the application to work. Will be stopped after every application start and later restarted.
    /// This is the case because we wait for a response from the first client that uses our application.
    /// When this happens the webserver will be stopped, else it will keep listening for new requests and generates a lot of useless dummy requests.
    /// </summary>
    public class StaticFileWebserver : IWebHostBuilderIntegration
    {
        private readonly ILog _logger;
        private readonly ISympholightConfigurationInternal _sympholightConfigurationInternal;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "AvoidCancellingCancellationsOrFinishedTasks:Mit \"Cancel\" bzw. \"CancelAfter\" wurde der Verarbeitungsvorgang für ein \"CancellationToken\" oder seine übergeordneten Token beendet", Justification = "Wird von der Anwendung auch verwendet, auch wenn es als kritisch klassifiziert wird.")]
        private CancellationTokenSource _serverCancellationTokenSource;

        private CancellationToken _serverCancellationToken;
        private IWebHost _webHost;

        /// <summary>
        /// Initializes a new instance of the <see cref="StaticFileWebserver"/> class with the log instance from the main application.
        /// </summary>
        /// <param name="logger">The logger from the application.</param>
        /// <param name="sympholightConfigurationInternal">The internal sympholight configuration.</param>
        public StaticFileWebserver(ILog logger, ISympholightConfigurationInternal sympholightConfigurationInternal)
        {
            if (logger is null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (sympholightConfigurationInternal is null)
            {
                throw new ArgumentNullException(nameof(sympholightConfigurationInternal));
            }

            _logger = logger;
            _sympholightConfigurationInternal = sympholightConfigurationInternal;
        }

        /// <summary>
        /// Starts the webserver.
        /// </summary>
        /// <param name="args">The command-line arguments.</param>
        public void Start(string[] args)
        {
            // A fresh token source is created on every start, because Stop disposes the previous
            // one and a restart would otherwise use a disposed source.
            _serverCancellationTokenSource = new CancellationTokenSource();
            _serverCancellationToken = _serverCancellationTokenSource.Token;
            _webHost = CreateWebHostBuilder(args).Build();
            // The host runs in the background and Start returns at once; IsRunning only shows that
            // the run was attempted, not that Kestrel is already listening.
            _ = Task.Run(async () =>
              {
                  try
                  {
                      IsRunning = true;
                      // Runs until the token is cancelled or the host is stopped.
                      await _webHost.RunAsync(_serverCancellationToken).ConfigureAwait(false);
                  }
                  catch (IOException ioException)
                  {
                      IsRunning = false;
                      _logger.Error($"{Log.StaticFileHostErrorMessageTemplate}{ioException.Message}{Log.IsAnotherInstanceRunning}", ioException);
                  }
                  catch (SocketException socketException)
                  {
                      IsRunning = false;
                      _logger.Error(string.Format(Log.StaticFileWebserverErrorWithPort, _sympholightConfigurationInternal.StaticFileWebserverPort, socketException.Message), socketException);
                  }
              }, _serverCancellationToken);
        }

        /// <summary>
        /// Stops the webserver.
        /// </summary>
        public void Stop()
        {
            // The stop task is not awaited, so the token is cancelled and disposed while the host
            // may still be shutting down.
            _webHost.StopAsync(_serverCancellationToken);
            _serverCancellationTokenSource.Cancel();
            // After Dispose this instance cannot be stopped again until Start creates a new token
            // source; a second Stop call would fail.
            _serverCancellationTokenSource.Dispose();
            IsRunning = false;
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Creates the web host builder for the webserver.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        /// <returns>A configured web host builder.</returns>
        private IWebHostBuilder CreateWebHostBuilder(string[] args)
        {
            return WebHost.CreateDefaultBuilder(args)
                .UseKestrel(file =>
                {
                    // With file hosting disabled no endpoint is added here, so the host starts
                    // without an HTTPS listener on the configured port.
                    if (_sympholightConfigurationInternal.IsStaticFileHostingEnabled)
                    {
                        file.Listen(IPAddress.Any, _sympholightConfigurationInternal.StaticFileWebserverPort, listenOptions =>
                        {
                            // The certificate is loaded when the listener is configured, so a
                            // failing fallback certificate stops the host from starting.
                            X509Certificate2 myhttpsConnectionAdapterOptions = LoadCertificate(_logger, _sympholightConfigurationInternal);
                            listenOptions.UseHttps(myhttpsConnectionAdapterOptions);
                        });
                    }
                })
                .ConfigureServices(services =>
                {
                    // The application's logger and configuration are registered as singletons, so
                    // the startup class and its middleware share the main application's instances.
                    services.AddAutofac();
                    services.AddSingleton(_logger);
                    services.AddSingleton(_sympholightConfigurationInternal);
                })
                .UseStartup<StaticFileWebserverStartup>();
        }

        /// <summary>
        /// Also used by <see cref="RestWebserver"/> for its HTTPS listener.
        /// </summary>
        internal static X509Certificate2 LoadCertificate(ILog _logger, ISympholightConfigurationInternal _sympholightConfigurationInternal)
        {
            var useOwnSsl = _sympholightConfigurationInternal.UseOwnSslCertificate;
            // The custom certificate is only tried when it is enabled, the file name is not empty
            // and the file exists; otherwise the built-in certificate is used straight away.
            useOwnSsl = useOwnSsl && !String.IsNullOrEmpty(_sympholightConfigurationInternal.SslCertificateFilename) && File.Exists(_sympholightConfigurationInternal.SslCertificateFilename);
            if (useOwnSsl)
            {
                // Load custom certificate from file system
                try
                {
                    var certificateCustom = new X509Certificate2(_sympholightConfigurationInternal.SslCertificateFilename, _sympholightConfigurationInternal.GetSslCertificatePassword());
                    _logger.Info(Log.UsingCustomSslCertificateStart + _sympholightConfigurationInternal.SslCertificateFilename + Log.UsingCustomSslCertificateMiddle);
                    return certificateCustom;
                }
                catch (System.Security.Cryptography.CryptographicException exception)
                {
                    // A wrong password or an unreadable file is only logged, and the built-in
                    // certificate is used as a fallback.
                    _logger.Error(Log.LoadingCustomSslCertificateError, exception);
                    // If the file is found but the password is incorrect an exception will be thrown.
                }
            }

            // Fallback: load sympholight certificate
            _logger.Info(Log.UsingLocalSslCertificate);
            // The built-in certificate is read from the embedded resources; if it cannot be
            // loaded, the exception is not caught here.
            var certificate = new X509Certificate2(SympholightCertificates.HttpsCertificate, Support.SslPassword);
            return certificate;
        }
    }
}
