namespace SympholightWebApi.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Threading.Tasks;

    using Torverex.License.Contracts.Internal;

    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;

    using Newtonsoft.Json;

    using SympholightWebApi.Entities;

    using Local = SympholightWebApi.Properties.Resources;

    /// <summary>
    /// Class to validate if the API endpoints are accessible because of the license
    /// </summary>
    public class LicenseValidator
    {
        /// <summary>
        /// The next delegate to call
        /// </summary>
        private readonly RequestDelegate next;

        /// <summary>
        /// The license manager to use for securing the endpoints
        /// </summary>
        private readonly ILicenseManager licenseManager;

        /// <summary>
        /// All controllers with a matching license option given by the attribute <see cref="Ensure"/>
        /// </summary>
        private readonly Dictionary<string, LicenseOptions> licenseOptionsMapping = new Dictionary<string, LicenseOptions>();

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseValidator"/> class.
        /// </summary>
        /// <param name="next">
        /// The next delegate to call
        /// </param>
        /// <param name="licenseManager">
        /// The license manager to use for securing the endpoints
        /// </param>
        public LicenseValidator(RequestDelegate next, ILicenseManager licenseManager)
        {
            this.next = next;
            this.licenseManager = licenseManager;
            // The mapping is built once here, so controllers or attributes added later are not
            // picked up until the middleware is constructed again.
            this.LoadLicenseOptionsMapping();
        }

        /// <summary>
        /// Invoke the next delegate
        /// </summary>
        /// <param name="context">
        /// The <see cref="HttpContext"/> 
        /// </param>
        /// <returns>
        /// a awaitable <see cref="Task"/> 
        /// </returns>
        public async Task InvokeAsync(HttpContext context)
        {
            ////Request likes this: /api/sequences/15d305ba-568f-4b2a-8049-9ad8fc56f7fb
            var path = context.Request.Path.Value.Split('/');
            // A path such as "/api/sequences/15d..." splits into "", "api",
            // "sequences", ...; shorter paths cannot name a controller and pass straight through.
            if (path.Length > 2)
            {
                if (string.Equals(path[1], "api", StringComparison.OrdinalIgnoreCase))
                {
                    // The key is "api/<controller>" in lower case, the same shape
                    // LoadLicenseOptionsMapping stores, so the lookup ignores the casing of the
                    // request.
                    var route = (path[1] + "/" + path[2]).ToLower(CultureInfo.InvariantCulture);
                    // Routes without an Ensure attribute are not in the mapping and are never
                    // blocked here.
                    if (this.licenseOptionsMapping.TryGetValue(route, out var licenseOptions))
                    {
                        if (!this.licenseManager.HasLicense(LicenseApi.WebApi, licenseOptions))
                        {
                            // The message names the missing license option; the body is an
                            // ApiResponse serialized as JSON so clients get the same shape as
                            // other API errors.
                            var errorResponse = new ApiResponse(string.Format(Local.ForbiddenClientRequest, licenseOptions));
                            context.Response.ContentType = "application/json";
                            context.Response.StatusCode = 403;
                            await context.Response.WriteAsync(JsonConvert.SerializeObject(errorResponse));
                            // Returning without calling next ends the pipeline, so the controller
                            // never runs for an unlicensed route.
                            return;
                        }
                    }
                }
                
            }

            await this.next(context);
        }

        /// <summary>
        /// Load the license options mapping
        /// </summary>
        private void LoadLicenseOptionsMapping()
        {
            // Clearing keeps the mapping free of stale entries if it is loaded again on the same
            // instance.
            this.licenseOptionsMapping.Clear();
            var controllerNamespace = "SympholightWebApi.Controllers";
            var storedAssembly = Assembly.GetExecutingAssembly();
            var controllerNameSuffix = "Controller";
            var routeAttributeValue = "api/[controller]";
            foreach (var type in storedAssembly.GetTypes())
            {
                var controllerName = string.Empty;
                var licenseOptions = LicenseOptions.None;
                bool controllerNamespaceFound = false, licenseAttributeFound = false;
                if (type.Namespace == controllerNamespace)
                {
                    foreach (var attribute in type.CustomAttributes)
                    {
                        if (attribute.AttributeType == typeof(RouteAttribute))
                        {
                            foreach (var attributeArgument in attribute.ConstructorArguments)
                            {
                                if (attributeArgument.ArgumentType == typeof(string))
                                {
                                    // Only controllers routed exactly as "api/[controller]"
                                    // are mapped; any other route template leaves the controller
                                    // unguarded by this middleware.
                                    if (attributeArgument.Value.ToString() == routeAttributeValue)
                                    {
                                        if (type.Name.Contains(controllerNameSuffix))
                                        {
                                            // Strips the trailing suffix by length, e.g.
                                            // "SequencesController" becomes "Sequences", which
                                            // matches the name ASP.NET Core substitutes for
                                            // [controller].
                                            controllerName = type.Name.Remove(type.Name.Length - controllerNameSuffix.Length, controllerNameSuffix.Length);
                                            controllerNamespaceFound = true;
                                        }
                                    }

                                    // Only the first string argument of the Route attribute is
                                    // examined.
                                    break;
                                }
                            }
                        }

                        if (attribute.AttributeType == typeof(Ensure))
                        {
                            foreach (var attributeArgument in attribute.ConstructorArguments)
                            {
                                // Compared by type name rather than type identity.
                                if (attributeArgument.ArgumentType.Name == typeof(LicenseOptions).Name)
                                {
                                    licenseOptions = (LicenseOptions)attributeArgument.Value;
                                    licenseAttributeFound = true;
                                    break;
                                }
                            }
                        }

                        // Checked after every attribute, so a match is recorded as soon as both
                        // the route and Ensure attributes have been seen, in whichever order they
                        // are declared.
                        if (licenseAttributeFound && controllerNamespaceFound && !string.IsNullOrEmpty(controllerName))
                        {
                            var route = routeAttributeValue.Replace("[controller]", controllerName).ToLower(CultureInfo.InvariantCulture);
                            // A repeated route overwrites the earlier option, so the last
                            // controller type enumerated wins.
                            if (this.licenseOptionsMapping.ContainsKey(route))
                            {
                                this.licenseOptionsMapping[route] = licenseOptions;
                            }
                            else
                            {
                                this.licenseOptionsMapping.Add(route, licenseOptions);
                            }
                        }
                    }
                }
            }
        }
    }
}
