/*
 * Four menu pages for a web interface: one that reports graphics capability and protection-dongle
 * details, one that builds an order string for extra capacity and features, one that applies an
 * uploaded license upgrade file, and one that edits and saves system settings. Each class
 * implements IMenuModule, and each GetPages returns a one-element array holding a PageResult with
 * HttpStatusCode.OK. The three protection pages ask the IoC container for the HASP and PIC access
 * services in their constructors and store null when that lookup throws. When both services are
 * present, HASP is preferred. The settings page checks posted values, writes them into the shared
 * configuration object, persists that object through SaveConfiguration, and then renders the page
 * from the configuration's current values.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using OPS=A.OPS;

namespace A
{
    /// <summary>
    /// Read-only page that combines the DirectX capability level with details from whichever
    /// protection service is present into one TBS section. Form data is not used.
    /// </summary>
    internal sealed class YTS : IMenuModule
    {
        private readonly Torverex.Devices.IDirectXCapsUi directXCaps;
        private readonly Torverex.Base.Protection.IHaspExtendedAccess haspAccess;
        private readonly Torverex.Base.Protection.Pic.IPicExtendedAccess picAccess;
        private readonly string title;
        private readonly string uri;

        /// <summary>
        /// The caps object is stored as given and read only when GetPages runs. If resolving either
        /// protection service throws, that field stays null, and GetPages reads a null field as
        /// "this kind of dongle is not present".
        /// </summary>
        public YTS(Torverex.Devices.IDirectXCapsUi caps)
        {
            directXCaps = caps;
            try
            {
                haspAccess = Torverex.Base.IoC.Get<Torverex.Base.Protection.IHaspExtendedAccess>();
            }
            catch (Exception)
            {
                haspAccess = null;
            }

            try
            {
                picAccess = Torverex.Base.IoC.Get<Torverex.Base.Protection.Pic.IPicExtendedAccess>();
            }
            catch (Exception)
            {
                picAccess = null;
            }

            // ReSharper disable IdentifierTypo
            title = OPS.K(309915);
            uri = OPS.K(309948);
            // ReSharper restore IdentifierTypo
        }


        public string Title
        {
            get { return title; }
        }

        public string Uri
        {
            get { return uri; }
        }

        public bool ReadsFormData
        {
            get { return false; }
        }

        // ReSharper disable once FunctionComplexityOverflow
        public MenuResult[] GetPages(SympholightCore.Http.Core.HttpContext context, Menu captures, string requestUri, bool isFromEws,
            System.Collections.Specialized.NameValueCollection paramsFields)
        {
            // ReSharper disable IdentifierTypo
            var currentDirectXVersionDescription = OPS.K(1566);
            var currentSecurityDongleType = OPS.K(1566);
            var currentSecurityDongleNumberString = OPS.K(1566);
            // Stays 0 when neither protection service is available. In that case the dongle type,
            // number and feature text also keep their initial values.
            var currentDegreeOfProtection = 0;
            var currentFeaturesText = OPS.K(1566);
            // ReSharper restore IdentifierTypo
            switch (directXCaps.AvailableCaps)
            {
                // ReSharper disable ArrangeRedundantParentheses
                case Torverex.License.Contracts.Internal.DirectXCapabilities.None:
                    // ReSharper restore ArrangeRedundantParentheses
                    currentDirectXVersionDescription = OPS.K(309146);
                    break;
                case Torverex.License.Contracts.Internal.DirectXCapabilities.V9Compat:
                    currentDirectXVersionDescription = OPS.K(309209);
                    break;
                case Torverex.License.Contracts.Internal.DirectXCapabilities.V10:
                    currentDirectXVersionDescription = OPS.K(309288);
                    break;
                case Torverex.License.Contracts.Internal.DirectXCapabilities.V11:
                    currentDirectXVersionDescription = OPS.K(309369);
                    break;
                case Torverex.License.Contracts.Internal.DirectXCapabilities.V11WithSm50:
                    currentDirectXVersionDescription = OPS.K(309444);
                    break;
                // This case and any capability value not listed leave the description at its
                // initial value.
                case Torverex.License.Contracts.Internal.DirectXCapabilities.V10WithSm50:
                    break;
            }

            // HASP is checked before PIC, so when both services were resolved, only HASP data is
            // shown.
            if (haspAccess != null)
            {
                // GetDongleId returns a nullable value. A null id is treated as 0, and 0 later
                // selects the fallback type text.
                var secDongleIdAsUint = haspAccess.GetDongleId() ?? 0;
                bool clientSessionActivated;
                bool bctsProtocolEngineCheckPerformed;
                int maxAllowedEbusNodes;
                int maxLedPoints;
                int maxMrgbcwDevices;
                ulong currentFeatures;
                if (haspAccess.GetCurrentInformation(out clientSessionActivated, out bctsProtocolEngineCheckPerformed,
                        out maxAllowedEbusNodes,
                        out maxLedPoints, out maxMrgbcwDevices, out currentDegreeOfProtection, out currentFeatures))
                {
                    // The first matching flag sets the type text. The order is: protocol-engine
                    // check performed, then client session active, then a non-zero dongle id, then
                    // a final fallback.
                    if (bctsProtocolEngineCheckPerformed)
                    {
                        currentSecurityDongleType = OPS.K(309521);
                    }
                    else if (clientSessionActivated)
                    {
                        currentSecurityDongleType = OPS.K(309554);
                    }
                    else if (secDongleIdAsUint != 0)
                    {
                        currentSecurityDongleType = OPS.K(309601);
                    }
                    else
                    {
                        currentSecurityDongleType = OPS.K(309716);
                    }

                    // Adds 2 to the degree that GetCurrentInformation reported. For example, a
                    // reported 1 is shown as 3. The failure branch below resets the degree to 0
                    // instead.
                    currentDegreeOfProtection += 2;
                }
                else
                {
                    currentSecurityDongleType = OPS.K(309753);
                    currentDegreeOfProtection = 0;
                }

                // Runs whether or not GetCurrentInformation succeeded, so a failed read still
                // shows a number, which is 0 when no id was returned.
                currentSecurityDongleNumberString = string.Format(OPS.K(309788), secDongleIdAsUint);

                // currentFeatures is an out argument, so it is always assigned here, even when the
                // information call returned false.
                var features = new Torverex.Base.Protection.DongleFeatures(currentFeatures);
                currentFeaturesText = features.GetCurrentFeaturesText(OPS.K(309801), OPS.K(53059));
            }
            else if (picAccess != null)
            {
                // The PIC branch has no success check. Whatever GetCurrentInformation writes to
                // its out values is shown, with the hardware id used as the number string.
                currentSecurityDongleType = OPS.K(309842);
                currentSecurityDongleNumberString = picAccess.GetHardwareId();

                int maxAllowedEbusNodes;
                ulong currentFeatures;
                picAccess.GetCurrentInformation(out maxAllowedEbusNodes, out currentDegreeOfProtection, out currentFeatures);
                var features = new Torverex.Base.Protection.DongleFeatures(currentFeatures);
                currentFeaturesText = features.GetCurrentFeaturesText(OPS.K(309801), OPS.K(53059));
            }

            // The last argument is passed as null, and the same pattern appears in the other
            // modules' view-model constructors.
            var sectionViewModel = new TBS(currentDirectXVersionDescription, currentSecurityDongleType,
                currentSecurityDongleNumberString,
                currentDegreeOfProtection, currentFeaturesText, null);
            sectionViewModel.N(OPS.K(307920));

            // ReSharper disable once AssignNullToNotNullAttribute
            MenuResult pageViewModel =
                new PageResult(Title, sectionViewModel.K(), HttpStatusCode.OK, null);

            // The single page is titled with this module's Title, and its content is the string
            // returned by sectionViewModel.K().
            return new[] { pageViewModel };
        }
    }

    /// <summary>
    /// Order-string page. A posted form asks for additional bus nodes and feature bits. The current
    /// dongle values are read, an order string is generated from them, and the result is wrapped in
    /// markup that echoes back the form fields.
    /// </summary>
    internal sealed class DTS : IMenuModule
    {
        private readonly Torverex.Base.Protection.IHaspExtendedAccess haspAccess;
        private readonly Torverex.Base.Protection.Pic.IPicExtendedAccess picAccess;
        private readonly string title;
        private readonly string uri;

        /// <summary>
        /// Resolves the same two protection services as YTS, using the same null-on-exception rule.
        /// </summary>
        public DTS()
        {
            try
            {
                haspAccess = Torverex.Base.IoC.Get<Torverex.Base.Protection.IHaspExtendedAccess>();
            }
            catch (Exception)
            {
                haspAccess = null;
            }

            try
            {
                picAccess = Torverex.Base.IoC.Get<Torverex.Base.Protection.Pic.IPicExtendedAccess>();
            }
            catch (Exception)
            {
                picAccess = null;
            }

            // ReSharper disable IdentifierTypo
            title = OPS.K(310996);
            uri = OPS.K(310011);
            // ReSharper restore IdentifierTypo
        }

        public string Title
        {
            get { return title; }
        }

        public string Uri
        {
            get { return uri; }
        }

        public bool ReadsFormData
        {
            get { return true; }
        }

        // ReSharper disable once FunctionComplexityOverflow
        public MenuResult[] GetPages(SympholightCore.Http.Core.HttpContext context, Menu captures, string requestUri, bool isFromEws,
            // ReSharper disable once InconsistentNaming
            System.Collections.Specialized.NameValueCollection paramsFields)
        {
            // errorMessage, newSecurityDongleId and currentFeatures are the only inputs to the QBS
            // view model. Each branch below sets at most the ones it reaches.
            string errorMessage = null;

            // Stays null unless an order string was generated. When null, the view model receives
            // no order text.
            string newSecurityDongleId = null;
            // ReSharper disable NotAccessedVariable
            Torverex.Base.Protection.DongleFeatures currentFeatures = null;
            // ReSharper restore NotAccessedVariable

            var devicesPath = requestUri.EndsWith(OPS.K(309971), true, System.Globalization.CultureInfo.InvariantCulture);
            // The order form is handled only for a POST whose URI does not end in the devices
            // suffix and whose action field matches this module's own URI value. Any other request
            // falls through and only shows the current features.
            if (context.Request.HttpMethod == SympholightCore.Http.Core.HttpMethod.Post && !devicesPath &&
                paramsFields[OPS.K(309994)] == OPS.K(310011))
            {
                // ReSharper disable IdentifierTypo
                var val = paramsFields[OPS.K(310050)];
                var key = paramsFields[OPS.K(310069)];
                var oemId = paramsFields[OPS.K(310094)];
                var dongleNumber = paramsFields[OPS.K(310113)];
                var additionalEbusNodes = paramsFields[OPS.K(310134)];
                ulong additionalFeaturesMask = 0;
                // ReSharper restore IdentifierTypo

                int additionalEbusNodesAsInt;
                // TryParse fails on null or non-numeric input. The accepted range is 0 to 9999
                // inclusive, which keeps the later ushort cast in range. For example, "10000" or
                // "-1" yields the range error and no order.
                if (!int.TryParse(additionalEbusNodes, out additionalEbusNodesAsInt) || additionalEbusNodesAsInt < 0 ||
                    additionalEbusNodesAsInt > 9999)
                {
                    errorMessage = OPS.K(310159);
                }
                else
                {
                    // Each present form field whose name is built from index i sets bit i. Only
                    // bits 0 to 62 can be set. For example, fields for i = 0 and i = 5 give the
                    // mask 1 | 32 = 33.
                    for (int i = 0; i < 63; ++i)
                    {
                        if (paramsFields[String.Format(OPS.K(310311), i)] != null)
                        {
                            // The literal is cast to ulong before shifting, so shifts of 32 and
                            // above stay within 64 bits instead of wrapping as they would on a
                            // 32-bit int.
                            additionalFeaturesMask |= (ulong)0x1 << i;
                        }
                    }

                    // A request that adds neither bus nodes nor features is rejected before any
                    // dongle is queried.
                    if (additionalEbusNodesAsInt == 0 && additionalFeaturesMask == 0ul)
                    {
                        errorMessage = OPS.K(310328);
                    }
                    else if (haspAccess != null)
                    {
                        // HASP orders need a non-zero dongle id. With id 0, no order is generated,
                        // and the generic error is set further down.
                        var secDongleIdAsUint = haspAccess.GetDongleId() ?? 0;
                        if (secDongleIdAsUint != 0)
                        {
                            bool dummy1, dummy2;
                            int dummy3, dummy4;
                            ulong existingFeatures;
                            if (haspAccess.GetCurrentInformation(out dummy1, out dummy2, out dummy3, out dummy4,
                                out int currentMaxAllowedEbusNodes, out int currentMaxLedPoints, out existingFeatures))
                            {
                                currentFeatures = new Torverex.Base.Protection.DongleFeatures(existingFeatures);
                                // The existing values are passed together with the additions. The
                                // literal 0 is passed in the same position in both HASP and PIC
                                // calls, and the requested node count and feature mask go in the
                                // last two positions.
                                newSecurityDongleId = haspAccess.GenerateCreditsFeaturesOrderString(secDongleIdAsUint,
                                    (ushort)currentMaxAllowedEbusNodes,
                                    (ushort)currentMaxLedPoints, existingFeatures,
                                    (ushort)0, (ushort)additionalEbusNodesAsInt, additionalFeaturesMask);
                            }
                        }
                    }
                    else if (picAccess != null)
                    {
                        int maxAllowedEbusNodes, maxLedPoints;
                        ulong existingFeatures;
                        if (picAccess.GetCurrentInformation(out maxAllowedEbusNodes, out maxLedPoints, out existingFeatures))
                        {
                            currentFeatures = new Torverex.Base.Protection.DongleFeatures(existingFeatures);
                            // Same order request for a PIC device, without a dongle id argument.
                            // Success also sets currentFeatures, so the fallback read below is
                            // skipped.
                            newSecurityDongleId = picAccess.GenerateOrderString((ushort)maxAllowedEbusNodes,
                                (ushort)maxLedPoints, existingFeatures,
                                (ushort)0, (ushort)additionalEbusNodesAsInt, additionalFeaturesMask);
                        }
                    }

                    // Each user-supplied field is HTML-encoded before being joined with the fixed
                    // markup fragments. The bus-node fragment is added only when the requested
                    // count is above 0. For example, a count of 0 with a non-zero feature mask
                    // omits that fragment entirely.
                    if (newSecurityDongleId != null)
                    {
                        newSecurityDongleId = OPS.K(310367) + WebUtility.HtmlEncode(val) + OPS.K(310458) +
                                              WebUtility.HtmlEncode(key) + OPS.K(310485) +
                                              WebUtility.HtmlEncode(oemId) + OPS.K(310508) +
                                              WebUtility.HtmlEncode(dongleNumber) +
                                              OPS.K(310531) +
                                              (additionalEbusNodesAsInt > 0
                                                  ? string.Format(OPS.K(310646), additionalEbusNodesAsInt)
                                                  : string.Empty) +
                                              OPS.K(310731) + newSecurityDongleId +
                                              OPS.K(310784);
                    }
                    else if (errorMessage == null)
                    {
                        // Set only when no earlier message exists, so the "nothing requested"
                        // error from above is kept rather than replaced.
                        errorMessage = OPS.K(310871);
                    }
                }
            }

            // If there is no create rights dongle, read data from any available dongle.
            if (currentFeatures == null)
            {
                // Same precedence as the order path: HASP first, and a HASP dongle id of 0 gives
                // no features.
                if (haspAccess != null)
                {
                    var secDongleIdAsUint = haspAccess.GetDongleId() ?? 0;
                    if (secDongleIdAsUint != 0)
                    {
                        bool dummy1, dummy2;
                        int dummy3, dummy4, currentMaxAllowedEbusNodes, currentMaxLedPoints;
                        ulong existingFeatures;
                        if (haspAccess.GetCurrentInformation(out dummy2, out dummy1, out dummy4, out dummy3,
                            out currentMaxAllowedEbusNodes,
                            out currentMaxLedPoints, out existingFeatures))
                        {
                            currentFeatures = new Torverex.Base.Protection.DongleFeatures(existingFeatures);
                        }
                    }
                }
                else if (picAccess != null)
                {
                    int maxAllowedEbusNodes, maxLedPoints;
                    ulong existingFeatures;
                    if (picAccess.GetCurrentInformation(out maxLedPoints, out maxAllowedEbusNodes, out existingFeatures))
                    {
                        currentFeatures = new Torverex.Base.Protection.DongleFeatures(existingFeatures);
                    }
                }
            }

            // Makes sure QBS never receives null features. When no dongle could be read, an empty
            // feature set built from 0 is shown.
            if (currentFeatures == null)
            {
                currentFeatures = new Torverex.Base.Protection.DongleFeatures(0);
            }

            // The page is always returned with status OK, and any error is carried inside the view
            // model.
            var sectionViewModel = new QBS(newSecurityDongleId, currentFeatures, errorMessage, null);
            // ReSharper disable once AssignNullToNotNullAttribute
            MenuResult pageViewModel =
                new PageResult(Title, sectionViewModel.K(), HttpStatusCode.OK, null);

            return new[] { pageViewModel };
        }
    }

    /// <summary>
    /// Upload page that applies a license upgrade file to the HASP or PIC device. The file's
    /// extension selects the device, and the result is reported as an error text or an info text.
    /// </summary>
    internal sealed class MTS : IMenuModule
    {
        private readonly Torverex.Base.Protection.IHaspExtendedAccess haspAccess;
        private readonly Torverex.Base.Protection.Pic.IPicExtendedAccess picAccess;
        private readonly string title;
        private readonly string uri;

        public MTS()
        {
            try
            {
                haspAccess = Torverex.Base.IoC.Get<Torverex.Base.Protection.IHaspExtendedAccess>();
            }
            catch (Exception)
            {
                haspAccess = null;
            }

            try
            {
                picAccess = Torverex.Base.IoC.Get<Torverex.Base.Protection.Pic.IPicExtendedAccess>();
            }
            catch (Exception)
            {
                picAccess = null;
            }

            // ReSharper disable IdentifierTypo
            title = OPS.K(311651);
            uri = OPS.K(311696);
            // ReSharper restore IdentifierTypo
        }

        public string Title
        {
            get { return title; }
        }

        public string Uri
        {
            get { return uri; }
        }

        public bool ReadsFormData
        {
            get { return true; }
        }

        // ReSharper disable once FunctionComplexityOverflow
        public MenuResult[] GetPages(SympholightCore.Http.Core.HttpContext context, Menu captures, string requestUri, bool isFromEws,
            // ReSharper disable once InconsistentNaming
            System.Collections.Specialized.NameValueCollection paramsFields)
        {
            string errorMessage = null;
            string info = null;

            var devicesPath = requestUri.EndsWith(OPS.K(309971), true, System.Globalization.CultureInfo.InvariantCulture);
            var dataPath = requestUri.EndsWith(OPS.K(187598), true, System.Globalization.CultureInfo.InvariantCulture);
            // Uploads are accepted only as a POST to a URI ending in the devices suffix and not
            // ending in the data suffix. Any other request just renders the empty form.
            if (context.Request.HttpMethod == SympholightCore.Http.Core.HttpMethod.Post && devicesPath && !dataPath)
            {
                try
                {
                    using (var dataStream = new MemoryStream())
                    {
                        string fileName;
                        // The request body is copied into an in-memory stream, with 128 * 1024 =
                        // 131072 passed as the size argument. A false result gives a fixed error,
                        // and no device is called.
                        var success = context.GetRequestContent(dataStream, 128 * 1024, out fileName);
                        if (!success)
                        {
                            errorMessage = OPS.K(311045);
                        }
                        else
                        {
                            // Writing leaves the stream positioned at its end. Rewinding is
                            // required so that the device call reads the file from its first byte.
                            dataStream.Position = 0;
                            // Extensions are compared case-insensitively. A matching extension
                            // whose protection service is null falls through to the
                            // unsupported-file error.
                            if (fileName.EndsWith(OPS.K(311100), StringComparison.OrdinalIgnoreCase) && haspAccess != null)
                            {
                                // The device call fills errorMessage through its out parameter, so
                                // on failure its own message is shown. The info text is set only
                                // when the call returns true.
                                if (haspAccess.SetCreditsFromUpgradeFile(dataStream, out errorMessage))
                                {
                                    info = OPS.K(311113);
                                }
                            }
                            else if (fileName.EndsWith(OPS.K(311355), StringComparison.OrdinalIgnoreCase) && picAccess != null)
                            {
                                if (picAccess.SetCreditsFromUpgradeFile(dataStream, out errorMessage))
                                {
                                    info = OPS.K(311113);
                                }
                            }
                            else
                            {
                                // Reached for an unknown extension, or when the device service for
                                // the given extension is unavailable.
                                errorMessage = OPS.K(311366);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during reading or applying replaces earlier messages with a
                    // fixed prefix followed by the exception's message.
                    errorMessage = OPS.K(311566) + ex.Message;
                }
            }

            // The template receives both texts, and either one may be null.
            var sectionViewModel = new SympholightCore.Templates.LicenseUpdateTemplate(errorMessage, info);
            // ReSharper disable once AssignNullToNotNullAttribute
            MenuResult pageViewModel =
                new PageResult(Title, sectionViewModel.TransformText(), HttpStatusCode.OK, null);

            return new[] { pageViewModel };
        }
    }

    /// <summary>
    /// Settings page. It uploads or resets the data-collection configuration, can push that
    /// configuration to devices, and saves the general system settings. Every change is persisted
    /// through SaveConfiguration.
    /// </summary>
    internal sealed class SystemSettingsPage : IMenuModule
    {
		// ReSharper disable once InconsistentNaming
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(OPS.K(5983), OPS.K(308035));

        private readonly Torverex.Contracts.Internal.ISympholightConfigurationInternal configuration;
		// ReSharper disable once InconsistentNaming
        private readonly Torverex.Contracts.Internal.IPathHelper pathHelper;
		// ReSharper disable once InconsistentNaming
        private readonly Torverex.Contracts.Internal.Engine.IEngineCoreInternal engineCore;
		// ReSharper disable once InconsistentNaming
        private readonly Torverex.Devices.DataCollection.IDataCollector dataCollector;
		// ReSharper disable once InconsistentNaming
        private readonly Torverex.Devices.Arrangement.LayoutModel layoutModel;
		// ReSharper disable once InconsistentNaming
        private readonly string title;
		// ReSharper disable once InconsistentNaming
        private readonly string uri;

        /// <summary>
        /// All collaborators are stored as given. The configuration object is shared state that
        /// this page changes before saving and reads back when rendering.
        /// </summary>
        public SystemSettingsPage(Torverex.Contracts.Internal.ISympholightConfigurationInternal sympholightConfigurationStore,
			// ReSharper disable once InconsistentNaming
            Torverex.Contracts.Internal.IPathHelper pathHelper, Torverex.Contracts.Internal.Engine.IEngineCoreInternal engineCore,
            Torverex.Devices.DataCollection.IDataCollector dataCollector, Torverex.Devices.Arrangement.LayoutModel layoutModel)
        {
            configuration = sympholightConfigurationStore;
            this.pathHelper = pathHelper;
            this.engineCore = engineCore;
            this.dataCollector = dataCollector;
            this.layoutModel = layoutModel;

            // ReSharper disable IdentifierTypo
            title = OPS.K(313409);
            uri = OPS.K(312015);
            // ReSharper restore IdentifierTypo
        }

        public string Title
        {
            get { return title; }
        }

        public string Uri
        {
            get { return uri; }
        }

        public bool ReadsFormData
        {
            get { return true; }
        }

        public MenuResult[] GetPages(SympholightCore.Http.Core.HttpContext context, Menu menu, string url, bool hasUsers,
            // ReSharper disable once InconsistentNaming
            System.Collections.Specialized.NameValueCollection formData)
        {
            string errorMessage = null;
            string info = null;

            var devicesPath = url.EndsWith(OPS.K(309971), true, System.Globalization.CultureInfo.InvariantCulture);
            var dataPath = url.EndsWith(OPS.K(187598), true, System.Globalization.CultureInfo.InvariantCulture);
            // A POST to the devices path carries a raw data-collection configuration file. Other
            // POSTs not on the data path are treated as form submissions in the else branch.
            if (context.Request.HttpMethod == SympholightCore.Http.Core.HttpMethod.Post && devicesPath && !dataPath)
            {
                byte[] dataStreamBytes = null;
                try
                {
                    using (var dataStream = new MemoryStream())
                    {
                        string fileName;
                        var success = context.GetRequestContent(dataStream, 128 * 1024, out fileName);
                        if (!success)
                        {
                            errorMessage = OPS.K(311045);
                        }
                        else
                        {
                            // The bytes are copied out while the stream is still open.
                            // dataStreamBytes is therefore non-null whenever errorMessage is still
                            // null below.
                            dataStreamBytes = dataStream.ToArray();
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = OPS.K(311737) + ex.Message;
                }

                // Either a failed read or an exception skips applying the upload.
                if (errorMessage == null)
                {
                    // The uploaded bytes are decoded as UTF-8 and stored as text without further
                    // checks. A failed save leaves the new text in the in-memory configuration.
                    configuration.DataCollectionConfiguration = Encoding.UTF8.GetString(dataStreamBytes);
                    if (SaveConfiguration())
                    {
                        info = OPS.K(311794);
                    }
                    else
                    {
                        errorMessage = OPS.K(311853);
                    }
                }
            }
            else if (context.Request.HttpMethod == SympholightCore.Http.Core.HttpMethod.Post && !dataPath)
            {
                // The action field decides which form was posted. The three checks that follow are
                // independent if blocks that read the same action field.
                if (formData[OPS.K(307668)] == OPS.K(312015))
                {
                    // A missing system name becomes an empty string. The other values stay null
                    // when absent, and null counts as invalid for the numeric fields or false for
                    // the checkboxes.
                    var serializedSystemName = formData[OPS.K(312040)] ?? string.Empty;
                    var serializedEngineFps = formData[OPS.K(312061)];
                    var serializedAutoLoadProjectEnabled = formData[OPS.K(312080)];
                    var serializedAutoSaveInterval = formData[OPS.K(312111)];
                    var serializedAutomaticNodeReplacementEnabled = formData[OPS.K(312144)];
                    var serializedMaximumLogFileAge = formData[OPS.K(312201)];
                    var serializedLogDebugToFileEnabled = formData[OPS.K(312236)];
                    var serializedEbusDebuggingEnabled = formData[OPS.K(312265)];

                    int engineFps;
                    // Frames per second must parse and lie between 1 and 60. The later checks run
                    // only while no error has been set, so only the first failing field is
                    // reported.
                    if (!int.TryParse(serializedEngineFps, out engineFps) || engineFps < 1 || engineFps > 60)
                    {
                        errorMessage = OPS.K(312306);
                    }

                    // The value 90 is overwritten by TryParse, which writes 0 on failure. A
                    // log-file age below 1 is rejected.
                    int maximumLogFileAge = 90;
                    if (errorMessage == null)
                    {
                        if (!int.TryParse(serializedMaximumLogFileAge, out maximumLogFileAge) || maximumLogFileAge < 1)
                        {
                            errorMessage = OPS.K(312429);
                        }
                    }

                    int autoSaveInterval = 0;
                    if (errorMessage == null)
                    {
                        // An autosave interval of 0 is accepted. Only negative or unparseable
                        // values are rejected.
                        if (!int.TryParse(serializedAutoSaveInterval, out autoSaveInterval) || autoSaveInterval < 0)
                        {
                            errorMessage = OPS.K(312556);
                        }
                    }

                    if (errorMessage == null)
                    {
                        configuration.Name = serializedSystemName;
                        // Checkbox fields count as enabled only when present in the form, because
                        // browsers omit unchecked boxes. Their values are never compared.
                        configuration.IsAutoRestoreProjectEnabled = serializedAutoLoadProjectEnabled != null;
                        configuration.AutoSaveInterval = autoSaveInterval;
                        configuration.IsAutomaticNodeReplacementEnabled = serializedAutomaticNodeReplacementEnabled != null;
                        configuration.MaximumLogFileAge = maximumLogFileAge;
                        configuration.LogDebugToFile = serializedLogDebugToFileEnabled != null;
                        configuration.IsEbusDebuggingEnabled = serializedEbusDebuggingEnabled != null;
                        // engineFps has already been checked to be in the range 1 to 60, so it
                        // fits in the byte cast below.
                        if (engineFps <= 0)
                        {
                            engineFps = 30;
                        }
                        else if (engineFps > 60)
                        {
                            engineFps = 60;
                        }

                        configuration.EngineFps = (byte)engineFps;
                        // Integer division of one million by the frame rate. For example, 30 fps
                        // gives 1000000 / 30 = 33333, and 60 fps gives 16666. The engine receives
                        // this before saving, so it applies even if the save fails.
                        engineCore.UpdateInterval = 1000 * 1000 / engineFps;

                        if (SaveConfiguration())
                        {
                            info = OPS.K(308297);
                        }
                        else
                        {
                            errorMessage = OPS.K(308360);
                        }

                        // Logged after the save attempt, whether or not it succeeded, and includes
                        // the client's remote address.
                        log.Info(String.Format(OPS.K(312696),
                            context.Request.RemoteEndPoint.Address));
                    }
                }

                // Clearing the data-collection configuration sets it to null in memory and then
                // persists it.
                if (formData[OPS.K(307668)] == OPS.K(312793) && formData[OPS.K(312834)] == OPS.K(312847))
                {
                    configuration.DataCollectionConfiguration = null;
                    if (SaveConfiguration())
                    {
                        info = OPS.K(312890);
                    }
                    else
                    {
                        errorMessage = OPS.K(312959);
                    }
                }

                // Sends the current layouts to the data collector. Nothing is saved, and only an
                // info text is set.
                if (formData[OPS.K(307668)] == OPS.K(312793) && formData[OPS.K(312834)] == OPS.K(313143))
                {
                    dataCollector.PushConfiguration(layoutModel.Layouts);
                    info = OPS.K(313172);
                }
            }

            // The page is rendered from the configuration after any changes. After a validation
            // error, the previously stored values are shown with the error.
            var sectionViewModel = new GeneralSettingsTemplate(configuration.Name, configuration.EngineFps.ToString(), configuration.IsAutoRestoreProjectEnabled,
                configuration.AutoSaveInterval, configuration.IsAutomaticNodeReplacementEnabled,
                configuration.MaximumLogFileAge.ToString(), configuration.LogDebugToFile, configuration.IsEbusDebuggingEnabled, errorMessage, info);
            sectionViewModel.PushIndent(OPS.K(307920));
            // ReSharper disable once AssignNullToNotNullAttribute
            MenuResult pageViewModel =
                new PageResult(Title, sectionViewModel.TransformText(), HttpStatusCode.OK, null);

            return new[] { pageViewModel };
        }

        /// <summary>
        /// Writes the whole configuration as XML to the versioned configuration-file path. It
        /// returns true once SaveToXml finishes, and false on any exception.
        /// </summary>
        private bool SaveConfiguration()
        {
            try
            {
                // FileMode.Create overwrites an existing file, truncating it, or creates a new
                // one. FileShare.Read lets other readers open the file during the write.
                using (
                    var fileStream =
                        new FileInfo(pathHelper.GetPath(Torverex.Contracts.Internal.RootPathKind.ConfigurationFile,
                                Torverex.Contracts.Internal.VersionedPath.Version012_003,
                                OPS.K(307925))).Open(
                                FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    configuration.SaveToXml(fileStream);
                    return true;
                }
            }
            catch (Exception)
            {
                // Only a warning is logged here. The caller turns the false result into an error
                // text for the page.
                log.Warn(OPS.K(313243));
                return false;
            }
        }
    }
}
