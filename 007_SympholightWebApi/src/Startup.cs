/*
 * Configures the main web API host. ConfigureServices registers logging, MVC with Newtonsoft JSON
 * settings, lowercase routing, the application container and version checking. Configure then
 * builds the request pipeline from these registrations. ASP.NET Core calls ConfigureServices
 * before Configure, so the services that the pipeline extensions need are already registered when
 * Configure runs.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Torverex.Contracts.Internal;
using log4net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SympholightWebApi.Extensions;
using SympholightWebApi.Infrastructure;

namespace SympholightWebApi
{
    /// <summary>
    /// Configuration class for the Web API.
    /// </summary>
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:Den Status als static markieren", Justification = "Wird von der API verwendet.")]
        public IContainer ApplicationContainer { get; private set; }

        public IConfiguration Configuration { get; }

        /// <summary>
        /// Registers all custom services into the application container.
        /// </summary>
        /// <param name="services"></param>
        public void ConfigureServices(IServiceCollection services)
        {
            services.ConfigureLogging();
            services.AddMvc(options =>
            {
                // Entfernt das Encoding der UTF8-Zeichen, da dafür ein PlugIn im Chrome nötig war.
                foreach (var formatter in options.OutputFormatters)
                {
                    // The entry at index 1 of each JSON output formatter's SupportedEncodings is
                    // dropped. This throws if a formatter lists fewer than two encodings.
                    if (formatter is JsonOutputFormatter)
                    {
                        ((JsonOutputFormatter)formatter).SupportedEncodings.RemoveAt(1);
                    }
                }
            }).SetCompatibilityVersion(Microsoft.AspNetCore.Mvc.CompatibilityVersion.Version_2_2).AddJsonOptions(json =>
            {
                json.SerializerSettings.Converters.Add(new IPAddressConverter());
                json.SerializerSettings.Converters.Add(new PhysicalAddressConverter());
                // Enums are written as their names instead of numbers.
                json.SerializerSettings.Converters.Add(new StringEnumConverter());
                json.SerializerSettings.Converters.Add(new GuidConverter());
                // Null-valued properties are left out of responses entirely rather than written as
                // null.
                json.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            });

            // This affects generated URLs only; incoming route matching is already
            // case-insensitive.
            services.AddRouting(options => options.LowercaseUrls = true);

            services.ConfigureApplicationContainer();
            services.ConfigureVersionChecking();
        }

        /// <summary>
        /// Configures the applications request pipeline.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="env"></param>
        public void Configure(IApplicationBuilder app, IHostingEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseHsts();
            }

            app.InitializeLogger();
            // The order matters here. UseDefaultFiles must precede UseStaticFiles so that a
            // request for "/" is rewritten to the default document. UseStaticFiles ends the
            // request when a file matches, so static files are served before LicenseValidator
            // runs. Only requests that pass the license, application and version middleware reach
            // MVC.
            app.UseDefaultFiles()
               .UseStaticFiles()
               .UseMiddleware<LicenseValidator>()
               .ConfigureApplicationMiddleware()
               .ConfigureVersionChecking()
               .UseMvc();

            app.InitializeOhadsEngine();
        }
    }
}
