/*
 * Defines an open CORS policy that allows any origin, header and method without credentials, and
 * exposes the headers listed by the tus helper so browser clients can read them. AddCorsPolicy
 * registers the policy under a StringTable name, while UseCorsPolicy applies an identical inline
 * policy straight to the pipeline and does not refer to that name.
 */
namespace SympholightWebApi {
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Cors.Infrastructure;
    using Microsoft.Extensions.DependencyInjection;
    using tusdotnet;
    
    
    internal static class CorsSetup {
        
        public static void AddCorsPolicy(this IServiceCollection serviceCollection) {
            serviceCollection.AddCors( options =>
                    {
                        options.AddPolicy(StringTable.Get(6082),builder =>
                            builder.AllowAnyOrigin()
                                .AllowAnyHeader()
                                .AllowAnyMethod()
                                .DisallowCredentials()
                                .WithExposedHeaders(tusdotnet.Helpers.CorsHelper.GetExposedHeaders()).Build());
                    });
        }
        
        public static IApplicationBuilder UseCorsPolicy(this IApplicationBuilder application) {
            application.UseCors(builder =>
                builder.AllowAnyOrigin()
                    .AllowAnyHeader()
                    .AllowAnyMethod()
                    .DisallowCredentials()
                    .WithExposedHeaders(tusdotnet.Helpers.CorsHelper.GetExposedHeaders()));
            return application;
        }
    }
}
