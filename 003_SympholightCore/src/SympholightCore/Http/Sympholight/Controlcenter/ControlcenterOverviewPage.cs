/*
 * Renders the dashboard page from live state read fresh on each request, with no POST handling. It
 * shows the current show's name and save time, and counts layouts, function devices, functions and
 * DMX channels from the system model. It also counts how many modeled device interfaces have a
 * live device connected, and how many sequence instances are not stopped or are finishing. Each
 * group is turned into a one-line invariant-culture text, and all of them are passed to
 * OverviewModel.
 */
using Torverex.Content.Model;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Scripting.Compatibility;
using SympholightCore.ShowManagement.Persistence;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;

namespace SympholightCore.Http.Sympholight.Controlcenter
{
    internal sealed class ControlcenterOverviewPage : ControlcenterPageBase
    {

        private readonly ShowFileManager showFileManager;

        private readonly SystemModel systemModel;
        private readonly Torverex.Devices.Arrangement.LayoutModel layoutModel;

        private readonly Torverex.Devices.DeviceManagement.DevicesManager devicesManager;

        private readonly RuntimeContent runtimeContent;

        private readonly string title;
        private readonly string uri;

        public ControlcenterOverviewPage(ShowFileManager showFileManager, Torverex.Devices.Configuration.SystemModel systemModel, Torverex.Devices.Arrangement.LayoutModel layoutModel, Torverex.Devices.DeviceManagement.DevicesManager devicesManager, RuntimeContent runtimeContent)
        {
            this.showFileManager = showFileManager;

            this.systemModel = systemModel;
            this.layoutModel = layoutModel;

            this.devicesManager = devicesManager;

            this.runtimeContent = runtimeContent;

            this.title = "Dashboard";
            this.uri = ControlcenterPath + "overview";
        }

        public string Title { get { return this.title; } }
        public override string Uri { get { return this.uri; } }

        public override bool DebugPage { get { return false; } }
        public override ResponsePage[] RenderPage(SympholightCore.Http.Core.HttpContext context, ControlcenterSession session, string topLevelPath, bool isSecure, NameValueCollection arguments)
        {
            // The page answers only when no top-level path is given or it equals
            // ControlcenterPath; otherwise null is returned.
            if (!string.IsNullOrEmpty(topLevelPath) && topLevelPath != ControlcenterPath)
            {
                return null;
            }

            string showName = this.showFileManager.ShowName;
            if (string.IsNullOrEmpty(showName))
            {
                // A null or empty show name is shown as "Default show".
                showName = "Default show";
            }
            // The InvalidSaveDate sentinel is shown as "-". Any other timestamp uses the invariant
            // format yyyy-MM-dd, HH:mm.
            string showSaveTimestamp = (this.showFileManager.ShowSaveTimestamp == ShowFileManager.InvalidSaveDate) ? "-" : this.showFileManager.ShowSaveTimestamp.ToString(@"yyyy-MM-dd, HH:mm", CultureInfo.InvariantCulture);

            var layoutCount = this.layoutModel.Layouts.Count;

            int functionDevices = 0;
            int totalFunctionObjects = 0;
            int dmxChannels = 0;
            for (int i = 0; i < this.systemModel.Devices.Count; ++i)
            {
                var device = this.systemModel.Devices[i];
                var deviceLayout = device.Type.LayoutDescriptor;
                // Only devices whose type has a layout descriptor count as function devices. Their
                // function count is X * Y * Z, e.g. 4 * 2 * 1 = 8.
                if (deviceLayout != null)
                {
                    functionDevices += 1;
                    totalFunctionObjects += deviceLayout.FunctionCountX * deviceLayout.FunctionCountY * deviceLayout.FunctionCountZ;

                    // The DMX footprint is added only when the sole DmxSlaveBusInterface exists
                    // and its footprint attribute is an AttributeAccessor<int>. Otherwise the
                    // device adds 0 channels. The cast to AttributedElement is a direct cast, not
                    // an "as" test.
                    var busInterface = (AttributedElement)device.FindSoleInterface(DmxSlaveBusInterface.Type);
                    var topologyAttribute = busInterface == null ? null : busInterface.FindAttribute(DmxSlaveBusInterface.Footprint) as AttributeAccessor<int>;
                    if (topologyAttribute != null)
                    {
                        dmxChannels += topologyAttribute.Value;
                    }
                }
            }

            // Each count gets its own plural letter, e.g. "1 layout, 0 function devices with 0
            // functions and 512 DMX channels".
            string showStateModel = string.Format(CultureInfo.InvariantCulture, "{0} layout{1}, {2} function device{3} with {4} function{5} and {6} DMX channel{7}",
                layoutCount, GetPluralLetter(layoutCount),
                functionDevices, GetPluralLetter(functionDevices), totalFunctionObjects, GetPluralLetter(totalFunctionObjects),
                dmxChannels, GetPluralLetter(dmxChannels));

            var allInterfaces = this.devicesManager.GetInterfaces();
            int systemInterfaces = 0;
            int functionaInterfaces = 0;
            for (int i = 0; i < allInterfaces.Length; ++i)
            {
                // Interfaces without a system device are skipped even when live. A modeled
                // interface counts as connected only if it also has a live device.
                if (allInterfaces[i].SystemDevice != null)
                {
                    ++systemInterfaces;
                    if (allInterfaces[i].LiveDevice != null)
                    {
                        ++functionaInterfaces;
                    }
                }
            }

            string devicesModel = string.Format(CultureInfo.InvariantCulture, "{0} devices modeled, {1} connected", systemInterfaces, functionaInterfaces);


            var sequences = this.runtimeContent.GetAllInstances(Sequence.Class);
            int sequencesDeclared = 0;
            int sequencesRunning = 0;
            for (int i = 0; i < sequences.Count; ++i)
            {
                var sequenceInstance = sequences[i];

                // Any playback state other than Stopped counts as running.
                if (sequenceInstance.GetPropertyValue(Sequence.PropertyPlaybackState) != PlaybackState.Stopped)
                {
                    sequencesRunning += 1;
                }

                // sequencesDeclared counts instances whose Finishing property is true and is shown
                // as the "finishing" figure.
                if (sequenceInstance.GetPropertyValue(Sequence.PropertyFinishing))
                {
                    sequencesDeclared += 1;
                }

                // Each instance from GetAllInstances is released after its two properties are
                // read.
                sequenceInstance.Release();
            }

            string contentModel = string.Format(CultureInfo.InvariantCulture, "{0} sequences available, {1} running, {2} finishing", sequences.Count, sequencesRunning, sequencesDeclared);


            // The fifth argument is true when fewer modeled interfaces are connected than modeled,
            // e.g. 3 connected of 5.
            var model = new OverviewModel(showName, showSaveTimestamp, showStateModel, devicesModel, functionaInterfaces < systemInterfaces, contentModel);
            model.SetRenderState("default");
            var contentPage = new ContentPage(this.Title, model.Render(), HttpStatusCode.OK, null);

            return new ResponsePage[] { contentPage };
        }
        /// <summary>
        /// Returns "s" for every count except 1, so 0 also takes the plural.
        /// </summary>
        private static string GetPluralLetter(int count)
        {
            return (count == 1) ? string.Empty : "s";
        }
    }
}
