using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;

using Torverex.Contracts.Internal;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;

using log4net;

using SympholightCore.Http.Core;
using A;

namespace SympholightCore.Http.Service
{
    /// <summary>
    /// Status page for TCP/IP configuration
    /// </summary>
    internal sealed class NetworkConfigurationPage : IMenuModule
    {
        //------------------------------------------------------------------------
        // constants and fields
        private readonly IPlatformFeatures platformFeatures;
        private readonly ILog log = LogManager.GetLogger(EHC.H(1108), EHC.H(270638));
        private readonly string title;
        private readonly string uri;

        //------------------------------------------------------------------------
        /// <summary>Initializes a new instance of the <see cref="NetworkConfigurationPage"/> class.</summary>
        public NetworkConfigurationPage(IPlatformFeatures platformFeatures)
        {
            this.platformFeatures = platformFeatures;
            this.title = EHC.H(284706); // Network configuration
            this.uri = EHC.H(284739); // /netConfig
        }

        //------------------------------------------------------------------------
        // properties
        /// <summary>Gets the title of the page.</summary>
        public string Title
        {
            get { return this.title; }
        }

        /// <summary>Gets the URI at which the page is served.</summary>
        public string Uri
        {
            get { return this.uri; }
        }

        /// <summary>Gets a value indicating whether the menu parses a POST body as form fields for this service.</summary>
        public bool ReadsFormData
        {
            get { return true; }
        }

        //------------------------------------------------------------------------
        // methods
        /// <summary>Serves the specified context.</summary>
        /// <param name="httpContext">The context.</param>
        /// <param name="sessionManager">The session manager.</param>
        /// <param name="lastSegment">The last segment.</param>
        /// <param name="isAuthenticated">if set to <c>true</c> [the client has a valid authentication token].</param>
        /// <param name="queryKeyValues">The query key values.</param>
        /// <returns>The page to serve.</returns>
        public MenuResult[] GetPages(HttpContext httpContext, Menu sessionManager, string lastSegment, bool isAuthenticated, NameValueCollection queryKeyValues)
        {
            if (!string.IsNullOrEmpty(lastSegment) && lastSegment != EHC.H(140743)) // "/"
            {
                return null;
            }

            string port1Error = null;
            string port1Status = null;
            string port2Error = null;
            string port2Status = null;

            // post action?
            if (httpContext.Request.HttpMethod == HttpMethod.Post)
            {
                // error message
                string error = null;

                // get config
                NetworkPortConfiguration portConfig = NetworkPortConfiguration.Static;
                string configString = queryKeyValues[EHC.H(284025)]; // "config"
                if (configString == EHC.H(284044)) // "dhcpAndAutoIp"
                {
                    portConfig = NetworkPortConfiguration.AutomaticIp;
                }
                else if (configString == EHC.H(284067)) // "dhcp"
                {
                    portConfig = NetworkPortConfiguration.DHCP;
                }
                else if (configString == EHC.H(284080)) // "static"
                {
                    portConfig = NetworkPortConfiguration.Static;
                }
                else
                {
                    error = EHC.H(284143); // "Error: Cannot Parse the address assignment method."
                }

                // address values
                IPAddress ipAddress, subnetMask, gateway;
                if (!IPAddress.TryParse(queryKeyValues[EHC.H(284204)], out ipAddress))
                {
                    error = EHC.H(284223); // "Error: Cannot Parse the IP address."
                }

                if (!IPAddress.TryParse(queryKeyValues[EHC.H(284286)], out subnetMask))
                {
                    error = EHC.H(284307); // "Error: Cannot Parse the subnet mask."
                }

                if (!IPAddress.TryParse(queryKeyValues[EHC.H(284372)], out gateway))
                {
                    gateway = IPAddress.Any;
                }

                // handle the port
                string portString = queryKeyValues[EHC.H(284387)]; // "port"
                if (portString == EHC.H(284406)) // "port1"
                {
                    if (error == null)
                    {
                        // build up settings
                        NetworkPortSettings newSettings = new NetworkPortSettings(portConfig, new IpAddress(ipAddress), new IpAddress(subnetMask), new IpAddress(gateway));

                        // update interface
                        this.platformFeatures.ApplyNetworkSettings(newSettings, NetworkPortSettings.Empty);
                        port1Status = EHC.H(284424); // "Settings applied."

                        // log
                        this.log.Info(string.Format(EHC.H(284529), httpContext.Request.RemoteEndPoint.Address)); // "Network settings changed by: {0}"
                    }
                    else
                    {
                        port1Error = error;
                    }
                }
                else if (portString == EHC.H(284415)) // "port2"
                {
                    if (error == null)
                    {
                        // build up settings
                        NetworkPortSettings newSettings = new NetworkPortSettings(portConfig, new IpAddress(ipAddress), new IpAddress(subnetMask), new IpAddress(gateway));

                        // update interface
                        this.platformFeatures.ApplyNetworkSettings(NetworkPortSettings.Empty, newSettings);
                        port2Status = EHC.H(284424); // "Settings applied."

                        // log
                        this.log.Info(string.Format(EHC.H(284529), httpContext.Request.RemoteEndPoint.Address)); // "Network settings changed by: {0}"
                    }
                    else
                    {
                        port2Error = error;
                    }
                }
            }

            // generate response
            var pages = new List<MenuResult>();

            // add port 1, always present
            if (this.platformFeatures.NetworkPort1Settings != null)
            {
                var port1PageContents = new NetworkAdapterSettingsSectionTemplate(EHC.H(284406), this.platformFeatures.NetworkPort1Settings.Configuration, this.platformFeatures.NetworkPort1Settings.IpAddress.ManagedAddress.ToString(), this.platformFeatures.NetworkPort1Settings.SubnetMask.ManagedAddress.ToString(), this.platformFeatures.NetworkPort1Settings.Gateway.ManagedAddress.ToString(), port1Error, port1Status); // Port 1
                port1PageContents.PushIndent(EHC.H(270633)); // "\r\n"

                pages.Add(new PageResult(EHC.H(284648), port1PageContents.TransformText(), HttpStatusCode.OK, null)); // Port 1
            }

            // add port 2, only if enabled
            if (this.platformFeatures.NetworkPort2Settings != null)
            {
                var port2PageContents = new NetworkAdapterSettingsSectionTemplate(EHC.H(284415), this.platformFeatures.NetworkPort2Settings.Configuration, this.platformFeatures.NetworkPort2Settings.IpAddress.ManagedAddress.ToString(), this.platformFeatures.NetworkPort2Settings.SubnetMask.ManagedAddress.ToString(), this.platformFeatures.NetworkPort2Settings.Gateway.ManagedAddress.ToString(), port2Error, port2Status); // Port 2
                port2PageContents.PushIndent(EHC.H(270633)); // "\r\n"
                
                pages.Add(new PageResult(EHC.H(284677), port2PageContents.TransformText(), HttpStatusCode.OK, null)); // Port 2
            }

            return pages.ToArray();
        }
    }
}
