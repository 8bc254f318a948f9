using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.NetworkInformation;

using Torverex.Devices.ENet.Management;

using SympholightCore.Http.Core;
using A;

namespace SympholightCore.Http.Service
{
    /// <summary>
    /// Status page for TCP/IP configuration
    /// </summary>
    internal sealed class NetworkDeviceSummaryPage : IMenuModule
    {
        //------------------------------------------------------------------------
        // constants and fields
        private readonly string title;
        private readonly string uri;

        //------------------------------------------------------------------------
        // construction
        /// <summary>Initializes a new instance of the <see cref="NetworkDeviceSummaryPage"/> class.</summary>
        public NetworkDeviceSummaryPage()
        {
            this.title = EHC.H(283963); // Network device summary
            this.uri = EHC.H(284002); // /netInfo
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
            get { return false; }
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

            // add the interfaces
            var interfaceList = new NetworkAdaptersSectionTemplate();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // ignore nics which we don't need to bother with
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Ethernet && nic.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                {
                    continue;
                }

                var configs = ENetPort.GetIPv4Info(nic);
                
                // build up the MAC address
                string mac = string.Empty;
                var bytes = nic.GetPhysicalAddress().GetAddressBytes();

                for (int i = 0; i < bytes.Length; i++)
                {
                    mac += string.Format(EHC.H(283950), bytes[i]); // "{0:X2}"
                    if (i != bytes.Length - 1)
                    {
                        mac += EHC.H(21162); // ":"
                    }
                }

                // build up the networks
                string ipString = string.Empty;
                string maskString = string.Empty;

                for (int i = 0, max = configs.Count; i < max; i++)
                {
                    var ipAndMask = configs[i];
                    ipString += ipAndMask.Item1.ToString();
                    maskString += ipAndMask.Item2.ToString();
                    if (i != max - 1)
                    {
                        ipString += EHC.H(62445); // ", "
                        maskString += EHC.H(62445); // ", "
                    }
                }

                if (string.IsNullOrEmpty(ipString))
                {
                    ipString = EHC.H(2819); // empty
                }

                if (string.IsNullOrEmpty(maskString))
                {
                    maskString = EHC.H(2819); // empty
                }

                // add the interface
                interfaceList.Rows.Add(new NetworkAdaptersSectionTemplate.NetworkAdapterRow(nic.Name, nic.Description, mac, nic.OperationalStatus.ToString(), ipString, maskString));
            }

            interfaceList.PushIndent(EHC.H(270633)); // "\r\n"

            // generate text and return the result
            var text = interfaceList.TransformText();
            return new MenuResult[] { new PageResult(EHC.H(283963), text, HttpStatusCode.OK, null) }; // Network device summary
        }
    }
}
