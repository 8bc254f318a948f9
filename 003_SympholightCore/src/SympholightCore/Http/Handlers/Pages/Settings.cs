/*
 * Menu page modules for the web admin interface: web server login settings, show download, show
 * overview, show import and export, storage, and connected devices. Each class implements
 * IMenuModule through Title, Uri, ReadsFormData and GetPages. GetPages receives the request
 * context, the sub-path and any form data. It returns a single PageResult rendered from a template
 * with TransformText, or null when the path is not the module's root, or
 * ContentManager.HandledResults once it has written and closed the response itself. Work on the
 * show goes through ISynchronizationTarget.ExecuteSynchronized, and the classes share nothing
 * beyond injected services and objects resolved from IoC.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;

using Torverex.Base;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Scripting.Compatibility;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Content.MediaLibrary;
using Torverex.Sympholight.EDmx;

using log4net;

using SympholightCore.AppConfiguration;
using SympholightCore.Backup;
using SympholightCore.Http.Core;
using A;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ENet.Management;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Arrangement;
using Torverex.Content.Model;
using System.Collections.Generic;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using Torverex.DistributedData.NetFramework;
using System.Threading;

namespace SympholightCore.Http.Handlers.Pages
{
	/// <summary>
	/// Shows and edits the web server port, the login username and the password. ReadsFormData
	/// returns true, so GetPages expects the posted fields in formData.
	/// </summary>
	internal sealed class WebServerSettingsPage : IMenuModule
	{
		private readonly ISympholightConfigurationInternal configuration;
		private readonly IPathHelper pathHelper;
		private readonly IUserAuthorization userAuthorization;
		private readonly string title;
		private readonly string uri;

		private readonly ILog log = LogManager.GetLogger(
			OPS.K(5983),
			OPS.K(308035));

		public WebServerSettingsPage(
			ISympholightConfigurationInternal configuration,
			IPathHelper pathHelper,
			IUserAuthorization userAuthorization)
		{
			this.configuration = configuration;
			this.pathHelper = pathHelper;
			this.userAuthorization = userAuthorization;
			title = OPS.K(321678);
			uri = OPS.K(321136);
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		public string Uri
		{
			get
			{
				return uri;
			}
		}

		public bool ReadsFormData
		{
			get
			{
				return true;
			}
		}

		public MenuResult[] GetPages(HttpContext context, Menu menu, string url,
			bool hasUsers, NameValueCollection formData)
		{
			string validationFailureCause = null;

			string statusMessage = null;
			string errorMessage = null;
			Action onResponseSent = null;

			// The missing-users error is set on every request, GET or POST, and is shown alongside
			// any form result.
			if (!hasUsers)
			{
				errorMessage = OPS.K(320954);
			}

			if (context.Request.HttpMethod == HttpMethod.Post)
			{
				// Only a POST whose action field equals this page's own uri value is processed. If
				// formData is null, the null-conditional makes the comparison fail and no update
				// happens.
				if (formData?[OPS.K(307668)] == OPS.K(321136))
				{
					string portString = formData[OPS.K(321165)];
					string username = formData[OPS.K(321192)];
					string password = formData[OPS.K(321213)];
					string passwordCheck = formData[OPS.K(321242)];

					// The port must parse as an integer from 1 to 65535, so "0" and "70000" both
					// fail. Each failing check overwrites validationFailureCause, so when several
					// checks fail, the last one is shown: a password mismatch wins over an empty
					// username, which wins over a bad port.
					int port;
					if (!int.TryParse(portString, out port) ||
						(port < 1) ||
						(port > 0xFFFF))
					{
						validationFailureCause = OPS.K(321285);
					}
					if (String.IsNullOrEmpty(username))
					{
						validationFailureCause = OPS.K(321419);
					}
					// The two password boxes are compared only when at least one is filled. If
					// both are empty the check passes, and the stored password is kept because the
					// hash update below is skipped.
					if (!String.IsNullOrEmpty(password) ||
						!String.IsNullOrEmpty(passwordCheck))
					{
						if (password != passwordCheck)
						{
							validationFailureCause = OPS.K(321514);
						}
					}
					if (validationFailureCause == null)
					{
						configuration.WebserverPort = port;
						configuration.Username = username;
						if (!String.IsNullOrEmpty(password))
						{
							// Only the Base64 form of the hash from userAuthorization is stored in
							// the configuration.
							configuration.Password = Convert.ToBase64String(userAuthorization.GetPasswordHash(password));
						}
						// Reconfiguration is not done here. It is handed to PageResult as the
						// response-sent callback, which waits two seconds and then rebuilds the
						// HTTP server from the updated configuration, so this request is still
						// answered by the current server.
						onResponseSent = () =>
						{
							Thread.Sleep(2000);
							HttpServerConfigHelper.ReconfigureHttpServer(
								context.Server,
								configuration,
								false);
						};
						// The in-memory configuration is changed before it is written. If the
						// write fails, the failure text goes into validationFailureCause and no
						// status message is set.
						if (SaveConfiguration())
						{
							statusMessage = OPS.K(308297);
						}
						else
						{
							validationFailureCause = OPS.K(308360);
						}

						// Records the requesting remote IP address for every change that passed
						// validation.
						log.Info(String.Format(
							OPS.K(321577),
							context.Request.RemoteEndPoint.Address));
					}
				}
			}

			// Port and username are read back from configuration, so after an accepted POST the
			// form shows the new values.
			var editController = new WebServerLoginTemplate(
				configuration.WebserverPort.ToString(),
				configuration.Username,
				validationFailureCause,
				statusMessage,
				errorMessage);

			editController.PushIndent(OPS.K(307920));

			MenuResult result = new PageResult(
				Title,
				editController.TransformText(),
				HttpStatusCode.OK,
				onResponseSent);
			return new[] { result };
		}

		/// <summary>
		/// Writes the whole configuration as XML to the resolved resource path. FileMode.Create
		/// truncates an existing file, and FileShare.Read lets other readers open it meanwhile. Any
		/// exception, whether from resolving the path, opening the file or serialising, is logged
		/// as a warning without its details and yields false.
		/// </summary>
		private bool SaveConfiguration()
		{
			try
			{
				using (var file = new FileInfo(pathHelper.GetPath(
					RootPathKind.Dynamic,
					VersionedPath.Resource,
					new[] { OPS.K(307925) })).Open(FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					configuration.SaveToXml(file);
					return true;
				}
			}
			catch (Exception)
			{
				log.Warn(OPS.K(313243));
				return false;
			}
		}
	}

	/// <summary>
	/// Serves the current show as a download in one of two forms, chosen by sub-path. Any other
	/// sub-path gets a page saying whether unsaved changes exist.
	/// </summary>
	internal sealed class ShowDownloadPage : IMenuModule
	{
		private readonly IShowFileManager showFileManager;
		private readonly ISynchronizationTarget synchronizationTarget;
		private readonly ModelLifetimeManager modelLifetimeManager;
		private readonly DataHubClient dataHubClient;
		private readonly string title;
		private readonly string uri;

		public ShowDownloadPage(
			IShowFileManager showFileManager,
			ISynchronizationTarget synchronizationTarget,
			ModelLifetimeManager modelLifetimeManager)
		{
			this.showFileManager = showFileManager;
			this.synchronizationTarget = synchronizationTarget;
			this.modelLifetimeManager = modelLifetimeManager;
			// DataHubClient comes from the IoC container, not the constructor arguments. Its dirty
			// flag is combined with the model lifetime manager's.
			dataHubClient = IoC.Get<DataHubClient>();
			title = OPS.K(321850);
			uri = OPS.K(321867);
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		public string Uri
		{
			get
			{
				return uri;
			}
		}

		public bool ReadsFormData
		{
			get
			{
				return false;
			}
		}

		public MenuResult[] GetPages(HttpContext context, Menu menu, string url,
			bool hasUsers, NameValueCollection formData)
		{
			// Removes the menu prefix plus this page's Uri (every occurrence, as Replace does) and
			// then any query string. What remains is the sub-path that selects the download.
			url = url.Replace(OPS.K(149850) + Uri, String.Empty);
			int queryIndex = url.IndexOf('?');
			if (queryIndex > -1)
			{
				url = url.Substring(0, queryIndex);
			}

			if (url == OPS.K(321717))
			{
				context.Response.AddHeader(OPS.K(321757), OPS.K(321796));
				context.Response.ContentType = OPS.K(321817);

				// The show is serialised straight into the response stream inside
				// ExecuteSynchronized. The two download branches differ only in content type and
				// in the second SaveToStream argument, false here and true below.
				synchronizationTarget.ExecuteSynchronized(() =>
				{
					showFileManager.SaveToStream(context.Response.OutputStream, false, false, null, null, null);
				});
				// The response is closed here and HandledResults is returned in place of a page,
				// because the body has already been written.
				context.Response.Close();
				return ContentManager.HandledResults;
			}
			else if (url == OPS.K(321738))
			{
				context.Response.AddHeader(OPS.K(321757), OPS.K(321796));
				context.Response.ContentType = OPS.K(148522);

				synchronizationTarget.ExecuteSynchronized(() =>
				{
					showFileManager.SaveToStream(context.Response.OutputStream, true, false, null, null, null);
				});

				context.Response.Close();
				return ContentManager.HandledResults;
			}
			else
			{
				// Unsaved changes are reported when either the model lifetime manager or the data
				// hub client is dirty.
				var controller = new UnsavedChangesTemplate(modelLifetimeManager.IsDirty || ((IEditableModel)dataHubClient).IsDirty);
				MenuResult result = new PageResult(Title, controller.TransformText(), HttpStatusCode.OK, null);
				return new[] { result };
			}
		}
	}

	/// <summary>
	/// Summarises the loaded show: its name and save time, layout and DMX channel usage, device
	/// connectivity, sequence playback and credit use.
	/// </summary>
	internal sealed class ShowOverviewPage : IMenuModule
	{
		private readonly IShowFileManager showFileManager;
		private readonly ISystemModel systemModel;
		private readonly LayoutModel layoutModel;
		private readonly IDevicesManager devicesManager;
		private readonly RuntimeContent runtimeContent;
		private readonly string title;
		private readonly string uri;
		private readonly CreditManager creditManager = IoC.Get<CreditManager>();

		public ShowOverviewPage(
			IShowFileManager showFileManager,
			ISystemModel systemModel,
			LayoutModel layoutModel,
			IDevicesManager devicesManager,
			RuntimeContent runtimeContent)
		{
			this.showFileManager = showFileManager;
			this.systemModel = systemModel;
			this.layoutModel = layoutModel;
			this.devicesManager = devicesManager;
			this.runtimeContent = runtimeContent;

			title = OPS.K(322446);
			uri = OPS.K(322485);
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		public string Uri
		{
			get
			{
				return uri;
			}
		}

		public bool ReadsFormData
		{
			get
			{
				return false;
			}
		}

		public MenuResult[] GetPages(HttpContext context, Menu menu, string url,
			bool hasUsers, NameValueCollection formData)
		{
			// Returns null for any url other than empty or the root value, so this module answers
			// only its own root path.
			if ((!String.IsNullOrEmpty(url)) &&
				(url != OPS.K(149850)))
			{
				return null;
			}

			var name = showFileManager.ShowName;
			if (String.IsNullOrEmpty(name))
			{
				name = OPS.K(321884);
			}

			// The timestamp is formatted with the invariant culture. The InvalidSaveDate sentinel
			// gets the placeholder instead of a date.
			var saveTimestampString = showFileManager.ShowSaveTimestamp != ShowFileManager.InvalidSaveDate ?
				showFileManager.ShowSaveTimestamp.ToString(OPS.K(109241), CultureInfo.InvariantCulture) : OPS.K(1566);
			var numLayouts = layoutModel.Layouts.Count;

			int deviceTypesInUse = 0;
			int functionsInLayout = 0;
			int channelsInUse = 0;

			// Each system device whose type has a layout descriptor is counted once and adds
			// FunctionCountX times Y times Z functions; a 4 by 2 by 1 grid adds 8. Devices without
			// a descriptor add nothing, not even their footprint.
			for (int i = 0; i < systemModel.Devices.Count; ++i)
			{
				ISystemDevice device = systemModel.Devices[i];
				ILayoutDescriptor descriptor = device.Type.LayoutDescriptor;
				if (descriptor == null)
				{
					continue;
				}
				++deviceTypesInUse;
				functionsInLayout += descriptor.FunctionCountX * descriptor.FunctionCountY * descriptor.FunctionCountZ;

				IBusInterface busInterface = device.FindSoleInterface(DmxSlaveBusInterface.Type);
				// attributeAccessor stays null in three cases: no interface was found, there is no
				// footprint attribute, or the attribute is not an int accessor. Such devices add
				// no channels.
				var attributeAccessor = (busInterface?.FindAttribute(DmxSlaveBusInterface.Footprint)) as Torverex.Devices.Contracts.Internal.Configuration.Accessors.IAttributeAccessor<int>;
				if (attributeAccessor != null)
				{
					channelsInUse += attributeAccessor.Value;
				}
			}

			// Each count is followed by its own PluralSuffix, giving eight format arguments in
			// this order.
			string layoutInfo = String.Format(
				OPS.K(321899),
				numLayouts, PluralSuffix(numLayouts), deviceTypesInUse, PluralSuffix(deviceTypesInUse), functionsInLayout, PluralSuffix(functionsInLayout), channelsInUse, PluralSuffix(channelsInUse));

			// Only interfaces bound to a system device are counted, and live devices only among
			// those. numLiveDevices therefore never exceeds numDevices, and a shortfall sets the
			// warning flag passed to the template.
			IManagedInterface[] managedInterfaces = devicesManager.GetInterfaces();
			int numDevices = 0;
			int numLiveDevices = 0;
			for (int i = 0; i < managedInterfaces.Length; ++i)
			{
				if (managedInterfaces[i].SystemDevice != null)
				{
					++numDevices;

					if (managedInterfaces[i].LiveDevice != null)
					{
						++numLiveDevices;
					}
				}
			}

			string deviceInfo = String.Format(
				OPS.K(322063),
				numDevices,
				numLiveDevices);

			// Each sequence instance is released as soon as its two properties are read.
			// Afterwards the list is used only for its Count. A single sequence can count as both
			// playing and finishing.
			List<RuntimeContentObject> sequences = runtimeContent.GetAllInstances(Sequence.Class);
			int sequencesPlaying = 0;
			int sequencesFinishing = 0;
			for (int i = 0; i < sequences.Count; ++i)
			{
				var sequence = sequences[i];
				if (sequence.GetPropertyValue(Sequence.PropertyPlaybackState) != PlaybackState.NotPlaying)
				{
					++sequencesPlaying;
				}
				if (sequence.GetPropertyValue(Sequence.PropertyFinishing))
				{
					++sequencesFinishing;
				}
				sequence.Release();
			}

			string contentInfo = String.Format(
				OPS.K(322132),
				sequences.Count,
				sequencesPlaying,
				sequencesFinishing);

			var creditsInfo = String.Format(OPS.K(322241), creditManager.ExistingCredits, creditManager.CreditsInUse);
			// When more credits are needed, the text is replaced by one showing the existing
			// credits, the required total and the shortfall. For example, 10 existing and 3 needed
			// gives 10, 13 and 3.
			if (creditManager.AdditionalCreditsNeeded > 0)
			{
				creditsInfo = String.Format(OPS.K(322316), creditManager.ExistingCredits,
					creditManager.ExistingCredits + creditManager.AdditionalCreditsNeeded,
					creditManager.AdditionalCreditsNeeded);
			}

			// The two boolean arguments flag missing live devices and a credit shortfall.
			var edit = new ShowOverviewTemplate(
				name,
				saveTimestampString,
				layoutInfo,
				deviceInfo,
				creditsInfo,
				numLiveDevices < numDevices,
				creditManager.AdditionalCreditsNeeded > 0,
				contentInfo);

			edit.PushIndent(OPS.K(307920));

			MenuResult result = new PageResult(
				Title,
				edit.TransformText(),
				HttpStatusCode.OK,
				null);
			return new[] { result };
		}

		/// <summary>
		/// Returns the suffix for every count except exactly 1, so both 0 and 2 take it.
		/// </summary>
		private static string PluralSuffix(int n)
		{
			return n != 1 ? OPS.K(81543) : String.Empty;
		}
	}

	/// <summary>
	/// Handles show export and import POSTs by delegating to the media library handler, then shows
	/// the show file state with the outcome.
	/// </summary>
	internal class ShowImportExportPage : IMenuModule
	{
		private readonly IShowFileManager showFileManager;
		private readonly ISynchronizationTarget synchronizationTarget;
		private readonly IPathHelper pathHelper;
		private readonly ModelLifetimeManager modelLifetimeManager;
		private readonly IBackupManager backupManager;
		private readonly DataHubClient dataHubClient;
		private readonly string title;
		private readonly string uri;

		public ShowImportExportPage(
			IShowFileManager showFileManager,
			ISynchronizationTarget synchronizationTarget,
			IPathHelper pathHelper,
			ModelLifetimeManager modelLifetimeManager,
			IBackupManager backupManager)
		{
			this.showFileManager = showFileManager;
			this.synchronizationTarget = synchronizationTarget;
			this.pathHelper = pathHelper;
			this.modelLifetimeManager = modelLifetimeManager;
			this.backupManager = backupManager;
			dataHubClient = IoC.Get<DataHubClient>();
			title = OPS.K(322600);
			uri = OPS.K(322613);
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		public string Uri
		{
			get
			{
				return uri;
			}
		}

		public bool ReadsFormData
		{
			get
			{
				return false;
			}
		}

		public MenuResult[] GetPages(HttpContext context, Menu menu, string url,
			bool hasUsers, NameValueCollection formData)
		{
			string showActionStatus = null;
			string showActionErrors = null;

			// Sub-paths are matched as whole strings built from the menu prefix, the Uri and a
			// suffix, so a query string on the url prevents a match.
			bool isExportShow = url == OPS.K(149850) + Uri + OPS.K(322522);
			bool isImportShow = url == OPS.K(149850) + Uri + OPS.K(322557);

			// Both actions go through HandleShowOrBackup. Only status code 200 counts as success,
			// and the returned text becomes either the status or the error message.
			if (context.Request.HttpMethod == HttpMethod.Post && (isExportShow || isImportShow))
			{
				int statusCode;
				string statusString;
				string action = SympholightCore.Http.Content.HttpMediaLibraryHandler.HandleShowOrBackup(
					context, pathHelper, backupManager, synchronizationTarget, showFileManager, false, out statusCode, out statusString, null);
				bool success = statusCode.Equals(200);
				if (success)
				{
					showActionStatus = action;
				}
				else
				{
					showActionErrors = action;
				}
				// An import answers at once with a completed or failed page through SendAndClose
				// and returns HandledResults. An export falls through, and its outcome appears on
				// the normal state page.
				if (isImportShow)
				{
					var result = !success ? new ActionFailedTemplate(statusString, showActionErrors).TransformText() : new ActionCompletedTemplate(statusString, showActionStatus).TransformText();
					context.SendAndClose(result, OPS.K(313542));
					return ContentManager.HandledResults;
				}
			}

			// The dirty state is read after any action, so the page shows the state left by an
			// export.
			bool needsSaving = modelLifetimeManager.IsDirty || ((IEditableModel)dataHubClient).IsDirty;
			var viewData = new ShowFileStateTemplate(needsSaving, showActionErrors, showActionStatus);
			return new MenuResult[]
			{
				new PageResult(Title, viewData.TransformText(), HttpStatusCode.OK, null),
			};
		}
	}

	/// <summary>
	/// Shows disk usage of the drive that holds the media library and offers two maintenance
	/// actions on the show and media.
	/// </summary>
	internal sealed class StoragePage : IMenuModule
	{
		private readonly IShowFileManager showFileManager;
		private readonly ISynchronizationTarget synchronizationTarget;
		private readonly MediaManager mediaManager;
		private readonly string title;
		private readonly string uri;

		/// <summary>
		/// Indexed by the number of times FormatSize divided by 1024. There are nine entries.
		/// </summary>
		private static readonly string[] SizeUnits = new[]
		{
			OPS.K(1624),
			OPS.K(1635),
			OPS.K(1640),
			OPS.K(1645),
			OPS.K(1650),
			OPS.K(1655),
			OPS.K(1660),
			OPS.K(1665),
			OPS.K(1670)
		};

		public StoragePage(
			IShowFileManager showFileManager,
			ISynchronizationTarget synchronizationTarget,
			MediaManager mediaManager)
		{
			this.showFileManager = showFileManager;
			this.synchronizationTarget = synchronizationTarget;
			this.mediaManager = mediaManager;
			title = OPS.K(322854);
			uri = OPS.K(322903);
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		public string Uri
		{
			get
			{
				return uri;
			}
		}

		public bool ReadsFormData
		{
			get
			{
				return false;
			}
		}

		public MenuResult[] GetPages(HttpContext context, Menu menu, string url,
			bool hasUsers, NameValueCollection formData)
		{
			if ((!String.IsNullOrEmpty(url)) &&
				(url != OPS.K(149850)))
			{
				return null;
			}

			string migrateStatus = null;
			// ReadsFormData is false, so the POST body is read here from the input stream as UTF-8
			// and parsed as a query string. A missing or unknown action value does nothing and
			// leaves migrateStatus null.
			if (context.Request.HttpMethod == HttpMethod.Post)
			{
				NameValueCollection form;
				using (var reader = new StreamReader(
					context.Request.InputStream, System.Text.Encoding.UTF8))
				{
					string body = reader.ReadToEnd();
					form = System.Web.HttpUtility.ParseQueryString(body);
				}
				var action = form[OPS.K(308781)];
				if (action == OPS.K(322626))
				{
					// Both actions run through ExecuteSynchronized, and migrateStatus is set after
					// that call returns.
					synchronizationTarget.ExecuteSynchronized(this.CreateNewShow);
					migrateStatus = OPS.K(322684);
				}
				else if (action == OPS.K(322647))
				{
					synchronizationTarget.ExecuteSynchronized(this.TidyUpMedia);
					migrateStatus = OPS.K(322769);
				}
			}

			// Walks upward from the library root. At each level it compares that directory's full
			// path with every drive's root path using case-sensitive String.Equals, so the nearest
			// matching ancestor picks the drive. If nothing matches up to the top, the page shows
			// 0 percent and the placeholder.
			var driveInfo = System.IO.DriveInfo.GetDrives();
			var currentDirInfo = new System.IO.DirectoryInfo(mediaManager.LibraryRootPath);
			System.IO.DriveInfo actualDrive = null;
			while (currentDirInfo != null &&
				actualDrive == null)
			{
				for (int i = 0; i < driveInfo.Length; ++i)
				{
					if (currentDirInfo.FullName.Equals(driveInfo[i].RootDirectory.FullName))
					{
						actualDrive = driveInfo[i];
						break;
					}
				}
				currentDirInfo = currentDirInfo.Parent;
			}
			int percentUsed;
			string spaceInfo;
			if (actualDrive != null)
			{
				long avail = actualDrive.AvailableFreeSpace;
				long total = actualDrive.TotalSize;
				// The cast truncates toward zero: a total of 1000 with 250 free gives 75.
				percentUsed = (int)((100.0 * (total - avail)) / total);
				spaceInfo = FormatSize(avail) + OPS.K(1536) + FormatSize(total) + OPS.K(1545);
			}
			else
			{
				percentUsed = 0;
				spaceInfo = OPS.K(1566);
			}

			var storage = new SympholightCore.Templates.DiskSpaceTemplate(percentUsed, spaceInfo, migrateStatus);
			MenuResult result = new PageResult(Title, storage.TransformText(), HttpStatusCode.OK, null);
			return new[] { result };
		}

		/// <summary>
		/// A negative value gets a prefix and is formatted from its magnitude. The loop divides by
		/// 1024 while the quotient rounds to at least 1, and decimal Math.Round rounds halves to
		/// even. So 512 stays at index 0 (0.5 rounds to 0), 513 becomes about 0.501 at index 1, and
		/// 1536 becomes 1.5 at index 1. Index 0 uses a different format value from the higher
		/// indexes.
		/// </summary>
		private static string FormatSize(long value)
		{
			if (value < 0)
			{
				return OPS.K(1581) + FormatSize(-value);
			}

			int i = 0;
			decimal num = value;
			while (Math.Round(num / 1024) >= 1)
			{
				num /= 1024;
				i++;
			}

			return i == 0 ?
				String.Format(OPS.K(1605), num, SizeUnits[i]) :
				String.Format(OPS.K(1584), num, SizeUnits[i]);
		}

		/// <summary>
		/// These two instance methods are passed as delegates to ExecuteSynchronized by GetPages.
		/// TidyUpMedia hands the media manager the show's used media items.
		/// </summary>
		private void CreateNewShow()
		{
			showFileManager.CreateNewShow(true);
		}

		private void TidyUpMedia()
		{
			mediaManager.TidyUp(showFileManager.GetUsedMediaItems());
		}
	}

	/// <summary>
	/// Lists the other networked instances known to devicesManager, with version, hardware,
	/// address, temperatures, show and muster state.
	/// </summary>
	internal sealed class ConnectedDevicesPage : IMenuModule
	{
		private readonly IDevicesManager devicesManager;
		private readonly string title;
		private readonly string uri;

		public ConnectedDevicesPage(
			IDevicesManager devicesManager)
		{
			this.devicesManager = devicesManager;
			title = OPS.K(322985);
			uri = OPS.K(323028);
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		public string Uri
		{
			get
			{
				return uri;
			}
		}

		public bool ReadsFormData
		{
			get
			{
				return false;
			}
		}

		public MenuResult[] GetPages(HttpContext context, Menu menu, string url,
			bool hasUsers, NameValueCollection formData)
		{
			if ((!String.IsNullOrEmpty(url)) &&
				(url != OPS.K(149850)))
			{
				return null;
			}

			var sympholights = devicesManager.GetSympholightInstances();

			// Entries with IsSelf set are skipped, and the rest are cast to ILiveDevice.
			List<ILiveDevice> devicesNotSelf = new List<ILiveDevice>();
			for (int i = 0; i < sympholights.Length; ++i)
			{
				var device = sympholights[i];
				if (device.IsSelf)
				{
					continue;
				}
				devicesNotSelf.Add((ILiveDevice)device);
			}

			// The template receives true for any request that is not a POST.
			var editor = new SympholightCore.Templates.ConnectedDevicesTemplate(context.Request.HttpMethod != HttpMethod.Post);

			for (int index = 0; index < devicesNotSelf.Count; ++index)
			{
				// Devices without a DeviceConfiguration are left out of the table entirely. For
				// the rest, each missing property falls back to a default: no hardware base, the
				// default status, version 2.0.0, IPAddress.Any and port 8081.
				if (devicesNotSelf[index].DeviceConfiguration != null)
				{
					var hardwareBase = devicesNotSelf[index].DeviceConfiguration.GetPropertyValueOrDefault(
						ENet2DeviceConfigurationSympholight.HardwareBaseProperty,
						SympholightHardwareBase.None);

					var systemStatus = devicesNotSelf[index].DeviceConfiguration.GetPropertyValueOrDefault(
						ENet2DeviceConfigurationSympholight.SystemStatusProperty,
						default(ENetSympholightSystemStatus));

					var name = devicesNotSelf[index].DeviceConfiguration.GetPropertyValueOrDefault(
						devicesNotSelf[index].DeviceConfiguration.NameProperty, (string)null);
					if (String.IsNullOrEmpty(name))
					{
						name = OPS.K(308855);
					}

					var softwareVersion = devicesNotSelf[index].DeviceConfiguration.GetPropertyValueOrDefault(
						ENet2DeviceConfigurationSympholight.SoftwareVersionProperty,
						new VersionNo(2, 0, 0));
					// Major, Minor and the whole version object are passed as three separate
					// format arguments.
					var softwareVersionString = String.Format(OPS.K(322918), softwareVersion.Major, softwareVersion.Minor, softwareVersion);

					var hardwareString = GetDescriptionOrString(hardwareBase);

					var ipAddress = devicesNotSelf[index].DeviceConfiguration.
						GetPropertyValueOrDefault(
							ENet2DeviceConfigurationSympholight.IpAddressProperty, IPAddress.Any).ToString();

					var configPort = devicesNotSelf[index].DeviceConfiguration.
						GetPropertyValueOrDefault(
							ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty, (ushort)8081).ToString();

					string temperatureInfo = (string)null;
					bool temperatureExceeded = false;
					// Temperatures are shown only when both readings are present in degrees
					// Celsius; otherwise temperatureInfo stays null. A reading counts as out of
					// range only when its min and max differ and the value lies outside them, so
					// equal min and max disables the check. For example, min 0, max 85 and value
					// 90 is exceeded.
					if (systemStatus == ENetSympholightSystemStatus.Stopped ||
						systemStatus == ENetSympholightSystemStatus.Running)
					{
						// Temperature data is only shown for hardware that supports it.
						if ((hardwareBase & SympholightHardwareBase.Foundry) != 0)
						{
							var coreTemperature = devicesNotSelf[index].DeviceConfiguration.
								GetPropertyValueOrDefault(
									ENet2DeviceConfigurationSympholight.CoreTemperatureProperty, (ENetTemperature)null);
							var chassisTemperature = devicesNotSelf[index].DeviceConfiguration.
								GetPropertyValueOrDefault(
									ENet2DeviceConfigurationSympholight.ChassisTemperatureProperty, (ENetTemperature)null);
							if (coreTemperature != null && coreTemperature.Unit == Torverex.Devices.ENet.Protocol.ENetUnit.DegreesCelsius &&
								chassisTemperature != null && chassisTemperature.Unit == ENetUnit.DegreesCelsius)
							{
								temperatureInfo = coreTemperature.GetTemperatureString(coreTemperature.Value) + OPS.K(322945) + chassisTemperature.GetTemperatureString(chassisTemperature.Value) + OPS.K(322964);
								temperatureExceeded = ((coreTemperature.MinValue != coreTemperature.MaxValue) &&
													   (coreTemperature.Value < coreTemperature.MinValue || coreTemperature.Value > coreTemperature.MaxValue)) ||
									((chassisTemperature.MinValue != chassisTemperature.MaxValue) &&
									(chassisTemperature.Value < chassisTemperature.MinValue || chassisTemperature.Value > chassisTemperature.MaxValue));
							}
						}
					}

					var showName = devicesNotSelf[index].DeviceConfiguration.GetPropertyValueOrDefault(
						ENet2DeviceConfigurationSympholight.ShowNameProperty, (string)null);
					if (String.IsNullOrEmpty(showName))
					{
						showName = OPS.K(321884);
					}
					var lastChanged = devicesNotSelf[index].DeviceConfiguration.GetPropertyValueOrDefault(
							ENet2DeviceConfigurationSympholight.ShowTimestampProperty, ShowFileManager.InvalidSaveDate);

					var saveTimestampString = lastChanged != ShowFileManager.InvalidSaveDate ?
						lastChanged.ToString(OPS.K(109241), CultureInfo.InvariantCulture) : OPS.K(1566);

					// The device-reported version is passed on. When a device reports none, the
					// 2.0.0 default falls below the muster version threshold.
					var musterInfo = GetMusterInfo(devicesNotSelf[index], softwareVersion);

					editor.Devices.Add(
						new SympholightCore.Templates.ConnectedDevicesTemplate.DeviceRow(name,
						   softwareVersionString,
						   hardwareString,
						   ipAddress,
						   configPort,
						   temperatureInfo,
						   temperatureExceeded,
						   showName,
						   saveTimestampString,
						   musterInfo));
				}
			}
			editor.PushIndent(OPS.K(307920));

			MenuResult result = new PageResult(Title, editor.TransformText(), HttpStatusCode.OK, null);
			return new[] { result };
		}

		/// <summary>
		/// Versions below 3.0.13132, devices that do not implement the cast interface, and devices
		/// with every connected controller in the show all return the same result. Muted is checked
		/// before the counts. Because the equality test comes first, zero connected and zero in
		/// show returns that shared result, not the zero-in-show one. Otherwise connected and
		/// in-show counts are formatted, for example 4 and 3.
		/// </summary>
		private string GetMusterInfo(ILiveDevice liveDevice, IVersionNo version)
		{
			// Firmware requirement: must be at least version 3.0.13132 to support muster info
			if (version.CompareTo(new VersionNo(3, 0, 13132)) < 0)
			{
				return OPS.K(309057);
			}

			var liveController = liveDevice as ILiveENet2InterfaceSympholight;
			if (liveController != null)
			{
				if (liveController.IsMuted)
				{
					return OPS.K(309048);
				}
				if (liveController.ControllersInShow == liveController.ConnectedControllers)
				{
					return OPS.K(309057);
				}
				if (liveController.ControllersInShow == 0)
				{
					return OPS.K(309077);
				}
				var musterString = String.Format(OPS.K(309084), liveController.ConnectedControllers, liveController.ControllersInShow);
				return musterString;
			}
			return OPS.K(309057);
		}

		private static string GetDescriptionOrString(System.Enum value)
		{
			// For a combined flags value or an undefined value there is no field with that name,
			// so GetField returns null and the plain string form is returned.
			FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
			if (fieldInfo == null)
			{
				return value.ToString();
			}

			// Only the first DescriptionAttribute declared directly on the field is used, since
			// inherit is false. Without one, the plain string form is returned.
			DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(
				typeof(DescriptionAttribute), false);

			return attributes.Length > 0 ?
				attributes[0].Description :
				value.ToString();
		}
	}
}
