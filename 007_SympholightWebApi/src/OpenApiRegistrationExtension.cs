/*
 * Registers an NSwag OpenAPI document for the web API and serves it together with the Swagger UI.
 * RegisterOpenApi must run on the service collection before UseOpenApi runs on the application
 * builder, because the middleware serves the document registered there.
 */
namespace SympholightWebApi
{
    using System.Collections.Generic;

    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.DependencyInjection;

    using NSwag;
    using NSwag.Generation.Processors.Security;

    using Local = SympholightWebApi.Properties.Resources;

    internal static class OpenApiRegistrationExtension
    {
        public static IServiceCollection RegisterOpenApi(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddOpenApiDocument(config =>
            {
                config.DocumentName = "Sympholight Web Api v1";
                config.Title = Local.SympholightWebAPITitle;
                config.Description = Local.SympholightWebApiDescription;

                config.OperationProcessors.Add(new OperationSecurityScopeProcessor("Token"));
                // Declares an API key read from a request header, with its header name and
                // description taken from resources. The scheme name "Token" must match the one
                // given to OperationSecurityScopeProcessor, so operations reference this
                // definition and the UI sends the key.
                config.DocumentProcessors.Add(new SecurityDefinitionAppender("Token", new List<string>(), new OpenApiSecurityScheme
                {
                    Type = OpenApiSecuritySchemeType.ApiKey,
                    Name = Local.SwaggerWebUIAuthorizationName,
                    Description = Local.SwaggerWebUIAuthorizationDescription,
                    In = OpenApiSecurityApiKeyLocation.Header
                }));
            });

            return serviceCollection;
        }

        public static IApplicationBuilder UseOpenApi(this IApplicationBuilder app)
        {
            // Serves the document generated from the registration in RegisterOpenApi, then the UI.
            NSwagApplicationBuilderExtensions.UseOpenApi(app);
            app.UseSwaggerUi3();

            return app;
        }
    }
}
