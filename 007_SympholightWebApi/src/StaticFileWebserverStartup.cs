/*
 * Sets up the static file webserver's pipeline, where files under the web root require HTTP Basic
 * authentication. Credentials are checked against the configured user name and password hash. An
 * unauthenticated request for an existing file or directory gets a Basic challenge. Every other
 * request continues on to default files, static files and MVC.
 */
using Autofac;
using Torverex.Base;
using Torverex.Contracts.Internal;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SympholightWebApi.Extensions;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using ZNetCS.AspNetCore.Authentication.Basic;
using ZNetCS.AspNetCore.Authentication.Basic.Events;
using static SympholightWebApi.Properties.Resources;

namespace SympholightWebApi
{
    /// <summary>
    /// Special startup configuration for the static file webserver. Basically just sets a basic authentication.
    /// </summary>
    public class StaticFileWebserverStartup
    {
        private readonly ISympholightConfigurationInternal _sympholightConfiguration;

        public StaticFileWebserverStartup(IConfiguration configuration)
        {
            Configuration = configuration;
            // The configuration is resolved once here. The validation callback then reads it on
            // every request.
            _sympholightConfiguration = IoC.Get<ISympholightConfigurationInternal>();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:Den Status als static markieren", Justification = "Wird von der API verwendet.")]
        public IContainer ApplicationContainer { get; private set; }

        public IConfiguration Configuration { get; }

        /// <summary>
        /// Configures the services used by the webserver for StaticFiles.
        /// </summary>
        /// <param name="services">The services collection.</param>
        public void ConfigureServices(IServiceCollection services)
        {
            services.ConfigureLogging();
            services.AddMvc().SetCompatibilityVersion(Microsoft.AspNetCore.Mvc.CompatibilityVersion.Version_2_2);
            services
            .AddAuthentication("Basic")
            .AddBasicAuthentication(options =>
            {
                options.Realm = "My Application";
                options.Events = new BasicAuthenticationEvents
                {
                    OnValidatePrincipal = context =>
                    {
                        // The submitted password is hashed and Base64-encoded. The configured
                        // password must therefore be stored in that same Base64 hash form, not as
                        // plain text.
                        string passwordHash = Convert.ToBase64String(IoC.Get<IUserAuthorization>().GetPasswordHash(context.Password));
                        // Both comparisons use string.Equals, which is ordinal and case-sensitive.
                        // "Admin" therefore does not match a configured "admin".
                        if (context.UserName.Equals(_sympholightConfiguration.StaticFileWebserverUsername) && passwordHash.Equals(_sympholightConfiguration.StaticFileWebserverPassword))
                        {
                            var claims = new List<Claim>
                            {
                                new Claim(ClaimTypes.Name, context.UserName, context.Options.ClaimsIssuer)
                            };
                            // The ticket's principal is also assigned to context.Principal below.
                            // Downstream middleware then sees an authenticated User.
                            var ticket = new AuthenticationTicket(
                                new ClaimsPrincipal(new ClaimsIdentity(claims, "Basic")),
                                new AuthenticationProperties(),
                                "Basic");
                            context.Principal = ticket.Principal;
                            return Task.FromResult(AuthenticateResult.Success(ticket));
                        }

                        // On a failed check the user stays unauthenticated. If the path is a
                        // static file, the UseWhen branch below then issues a new challenge.
                        return Task.FromResult(AuthenticateResult.Fail("Authentication Failed"));
                    }
                };
            });
        }

        /// <summary>
        /// Configures all services needed by the webserver.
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
            // Plain HTTP requests are redirected to HTTPS before credentials are read, so Basic
            // credentials are not accepted over unencrypted connections after the redirect.
            app.UseHttpsRedirection();
            app.UseAuthentication();
            // This branch must sit after UseAuthentication, because it reads the User that
            // authentication populated. It must sit before UseStaticFiles, or files would be
            // served without credentials. branch.Run ends the request with a 401 challenge. Paths
            // that match no file fall through without a challenge.
            app.UseWhen(
                context => !context.User.Identity.IsAuthenticated && IsStaticFileRequest(context, env),
                branch => branch.Run(context => context.ChallengeAsync("Basic")));
            app.UseDefaultFiles();
            app.UseStaticFiles();
            app.UseMvc();
        }

        private static bool IsStaticFileRequest(HttpContext context, IHostingEnvironment env)
        {
            var provider = env.WebRootFileProvider;
            if (provider is null)
            {
                // Without a web root there is nothing to protect, so no request is treated as a
                // static file.
                return false;
            }

            var path = context.Request.Path.Value;
            // Directories count as well. For example, "/" matches the web root directory, so its
            // default document is challenged too.
            return provider.GetFileInfo(path).Exists || provider.GetDirectoryContents(path).Exists;
        }
    }
}
