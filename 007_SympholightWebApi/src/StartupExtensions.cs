namespace SympholightWebApi
{
    using log4net;

    using Microsoft.AspNetCore.Authentication.JwtBearer;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.DependencyInjection.Extensions;

    /// <summary>
    /// The steps of <see cref="Startup"/> and <see cref="StaticFileWebserverStartup"/>.
    /// </summary>
    internal static class StartupExtensions
    {
        /// <summary>
        /// The web API logs to the program's log; a host that brings its own logger keeps it.
        /// </summary>
        public static void ConfigureLogging(this IServiceCollection services)
        {
            services.TryAddSingleton(LogManager.GetLogger(typeof(Startup)));
        }

        /// <summary>
        /// The web API's own services: the bearer authentication for the tokens of the login. The
        /// program's services come from the host's container. (AuthenticationSetup.AddJwtAuthentication,
        /// CorsSetup.AddCorsPolicy and RegisterOpenApi are not used: they read their key, policy name
        /// and document texts from the string table, which is not in the tree, and would stop the
        /// whole host.)
        /// </summary>
        public static void ConfigureApplicationContainer(this IServiceCollection services)
        {
            services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
                    .AddJwtBearer(options => options.TokenValidationParameters = Keys.TokenValidationParameters);
        }

        /// <summary>
        /// Nothing tells which versions to check; requests pass unchanged.
        /// </summary>
        public static void ConfigureVersionChecking(this IServiceCollection services)
        {
        }

        /// <summary>
        /// Nothing tells which versions to check; requests pass unchanged.
        /// </summary>
        public static IApplicationBuilder ConfigureVersionChecking(this IApplicationBuilder app)
        {
            return app;
        }

        public static void InitializeLogger(this IApplicationBuilder app)
        {
            app.ApplicationServices.GetRequiredService<ILog>().Info("Web API pipeline configured.");
        }

        /// <summary>
        /// Authentication first, so that the tus endpoint sees the caller. (UseJwtAuthentication is
        /// not used: its class's initializer reads the key from the string table; nor UseOpenApi:
        /// the Swagger UI reads the document's texts from it while the pipeline is built.)
        /// </summary>
        public static IApplicationBuilder ConfigureApplicationMiddleware(this IApplicationBuilder app)
        {
            app.UseAuthentication();
            app.UseCorsPolicy();
            return app.RegisterTusendpoint();
        }

        /// <summary>
        /// Nothing tells which engine; the program's engine is started by the core.
        /// </summary>
        public static void InitializeOhadsEngine(this IApplicationBuilder app)
        {
        }
    }
}
