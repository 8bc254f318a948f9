/*
 * Serves the device overview at the root URI and lets a POST request a reset or firmware update of
 * one ENet device. HandleRequest first scans the interfaces from IDevicesManager for the device
 * whose identifier matches the posted updatedevice value. It captures the chosen action as a
 * delegate plus a warning text. It then builds one DeviceOverviewModel per interface from that
 * interface's live device configuration. The captured action is not invoked in this method but
 * handed to the HtmlPageResponse.
 */
using System;
using System.Net;
using System.Collections.Specialized;
using Torverex.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;

namespace SympholightCore.Http.Core.PageHandlers
{
	internal sealed class DevicePageHandler : LanguageAwarePageHandler
	{
		private readonly IDevicesManager _devicesManager;

		private readonly string _title = WebResources.WebString_GetValue("TabNames.Devices");		//$NON-NLS-1$
		private readonly string _uri = "/";		//$NON-NLS-1$

		/// <summary>Default Ctor.</summary>
		public DevicePageHandler(IDevicesManager devicesManager) {
			_devicesManager = devicesManager;
		}

		#region ILegacyPageHandlerEntry
		/// <summary>
		/// lang specific title
		/// </summary>
		public string Title
		{
			get
			{
				return _title;
			}
		}

		/// <summary>
		/// lang specific uri
		/// </summary>
		public string Uri
		{
			get
			{
				return _uri;
			}
		}
		#endregion

		#region IPageHandler

		public bool CanHandleRequest
		{
			get
			{
				return true;
			}
		}

		public HttpResponse[] HandleRequest(HttpContext context, HtmlPage item, string currentUri, bool isDefaultSubPage, NameValueCollection query)
		{
			// Only the root path is served: a null or empty currentUri counts as root, and any
			// other path returns null instead of a response.
			if (!String.IsNullOrEmpty(currentUri) && !currentUri.Equals("/")) return null;					//$NON-NLS-1$

			var managedInterfaces = _devicesManager.GetInterfaces();

			string warning = null;
			Action passOnAction = null;

			// An action is selected only for a POST whose submitdeviceaction is submitforceupdate
			// or submitupdate and whose updatedevice is non-empty; a GET just renders the list.
			if (context.Request.HttpMethod == HttpMethod.Post)
			{
				var action = query["submitdeviceaction"];										//$NON-NLS-1$
				
				var updateForce = action == "submitforceupdate";									//$NON-NLS-1$
				var updateNormal = action == "submitupdate";									//$NON-NLS-1$
				var updateDeviceString = query["updatedevice"];									//$NON-NLS-1$
				
				if ((updateForce || updateNormal) && !String.IsNullOrEmpty(updateDeviceString))
				{
					for (var updateIndex = 0; updateIndex < managedInterfaces.Length; updateIndex++)
					{
						var managedInterface = managedInterfaces[updateIndex];

						var deviceObj = managedInterface.LiveDevice;

						var managedEnetInterface = deviceObj as IManagedENetInterface;

						// Interfaces without a live device, whose device is not an
						// IManagedENetInterface, or whose identifier differs are skipped. The loop
						// does not break, so if several devices match, the last one determines the
						// action and warning.
						if (deviceObj == null || managedEnetInterface == null || !updateDeviceString.Equals(deviceObj.GetIdentifierString())) continue;

						var deviceName = managedInterface.DisplayName;

						if (String.IsNullOrEmpty(deviceName))
						{
							deviceName = WebResources.WebView_Unnamed;								//$NON-NLS-1$
						}

						if (updateForce)
						{
							// The method group is captured, not called; the reset happens only
							// when the response invokes passOnAction.
							passOnAction = managedEnetInterface.ResetDevice;
							warning = String.Concat(WebResources.WebString_GetValue("FailureMessages.Reset"), deviceName, "'."); //$NON-NLS-1$ //$NON-NLS-2$
						}
						else
						{
							// The lambda fixes the arguments now, so the firmware update can run
							// later through the response with the same parameters.
							passOnAction = () => managedEnetInterface.UpdateFirmware(null, false, true);
							warning = String.Concat(WebResources.WebString_GetValue("FailureMessages.Update"), deviceName, "'."); //$NON-NLS-1$ //$NON-NLS-2$
						}
					}
				}
			}

			// warning is null unless a matching device was found; the model receives it as its
			// message.
			var model = new DevicesPageDataModel(warning);

			#region Base-Devices on ENet

			for (var i = 0; i < managedInterfaces.Length; i++)
			{
				var deviceObj = managedInterfaces[i].LiveDevice;
							
				var runlevel = String.Empty;

				// runlevel stays empty for offline interfaces. Online ones show online when
				// available and ready to use otherwise. The device-specific branches below may
				// still overwrite this value.
				if (managedInterfaces[i].IsOnline)
				{
					if (managedInterfaces[i].IsAvailable)
					{
						runlevel = managedInterfaces[i].IsShowElement ? WebResources.WebView_Online : WebResources.WebView_Online;		//$NON-NLS-1$
					}
					else
					{
						runlevel = WebResources.WebView_Ready_to_use;								//$NON-NLS-1$
					}
				}

				var deviceName = managedInterfaces[i].DisplayName;

				if (String.IsNullOrEmpty(deviceName))
				{
					deviceName = WebResources.WebView_Unnamed;									//$NON-NLS-1$
				}

				var deviceType = managedInterfaces[i].DeviceType.DisplayName;

				string firmwareVersion = null, temperature = null;
				var temperatureIsCritical = false;
				ENetTemperature enetTemperature = null;

				IPAddress ipAddress = null, gateway = null;

				#region Device status
					
				// Interfaces without a live device or configuration keep null firmware,
				// temperature and addresses. These display as N/A for the IP and as the broadcast
				// text for the gateway.
				if (deviceObj?.DeviceConfiguration != null)
				{
					switch (deviceObj.DeviceType)
					{
						case LiveDeviceType.ENet:
						{
							firmwareVersion = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault<string>(ENet1DeviceConfiguration.SoftwareVersionProperty,null);
							ipAddress = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet1DeviceConfiguration.IpAddressProperty, null as IPAddress);
						}
						break;
						
						case LiveDeviceType.ENet2: // obsolete ENet2Legacy
						{
							// VersionNo.Empty marks a missing version, so firmwareVersion stays
							// null instead of showing an empty version.
							var buildNo = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationLegacy.SoftwareVersionProperty, VersionNo.Empty);

							if (buildNo != VersionNo.Empty)
							{
								firmwareVersion = buildNo.ToString();
							}

							enetTemperature = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationLegacy.TemperatureProperty, null as ENetTemperature);
							ipAddress = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationLegacy.IpAddressProperty, null as IPAddress);
							// Here a missing gateway defaults to IPAddress.Broadcast, which
							// displays as N/A. The ENet2Sympholight branch defaults to null
							// instead, which displays as the broadcast text.
							gateway = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationLegacy.ConnectedToIpAddressProperty, IPAddress.Broadcast);

							var runLevel = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationLegacy.RunlevelProperty, ENetDeviceInfoButlerXtRunlevel.Start);

							// The Rescue run level overrides the online text with ready to use;
							// any other run level keeps the value set above.
							if (runLevel == ENetDeviceInfoButlerXtRunlevel.Rescue)
							{
								runlevel = WebResources.WebView_Ready_to_use;										//$NON-NLS-1$
							}
						}
						break;

						case LiveDeviceType.ENet2Sympholight:
						{
							var buildNo = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympl.SoftwareVersionProperty, VersionNo.Empty);

							if (buildNo != VersionNo.Empty)
							{
								firmwareVersion = buildNo.ToString();
							}

							enetTemperature = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympl.TemperatureProperty, null as ENetTemperature);
							ipAddress = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympl.IpAddressProperty, null as IPAddress);
							gateway = deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympl.ConnectedToIpAddressProperty, null as IPAddress);

							// Rescue maps to ready to use and Boot to starting. A missing property
							// defaults to Start, which leaves runlevel as set above.
							switch (deviceObj.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympl.RunlevelProperty, ECubeRunlevel.Start))
							{
								case ECubeRunlevel.Rescue:
									runlevel = WebResources.WebView_Ready_to_use;															//$NON-NLS-1$
									break;

								case ECubeRunlevel.Boot:
									runlevel = WebResources.WebView_Starting;														//$NON-NLS-1$
									break;
							}
						}
						break;

					}

					// Only readings whose unit is temperature are shown. Critical is computed only
					// when min and max differ, so equal bounds never flag a reading. With min 10
					// and max 70, a value of 75 is critical and 40 is not.
					if (enetTemperature != null && enetTemperature.Unit == ENetUnit.Temperature)
					{
						temperature = enetTemperature.GetTemperatureString(enetTemperature.Value);

						if (enetTemperature.MinValue != enetTemperature.MaxValue)
						{
							temperatureIsCritical = enetTemperature.Value < enetTemperature.MinValue || enetTemperature.Value > enetTemperature.MaxValue;
						}
					}
				}

				#endregion

				var deviceIp = ipAddress != null ? ipAddress.ToString() : WebResources.WebView_NA;				//$NON-NLS-1$
				// Three outcomes: a real gateway prints its address, IPAddress.Broadcast prints
				// N/A, and null prints the broadcast text.
				var deviceGate = gateway != null ? !Equals(gateway, IPAddress.Broadcast) ? gateway.ToString() : WebResources.WebView_NA : WebResources.WebView_Broadcast;   //$NON-NLS-1$ //$NON-NLS-2$

				var managedInterface = deviceObj as IManagedENetInterface;
				var fwUpdateRequireUserInteraction = false;
				// Only IManagedENetInterface devices can offer an update; for any other device the
				// interaction flag stays false. The second out value is discarded.
				var updateAvailable = managedInterface != null && managedInterface.IsFirmwareUpdateAvailable(out fwUpdateRequireUserInteraction, out var _);
				
				// deviceObj may be null here, in which case the model receives a null identifier.
				model.AvailableDevices.Add(new DevicesPageDataModel.DeviceOverviewModel(
											runlevel,
											deviceName,
											deviceType,
											firmwareVersion,
											temperature,
											temperatureIsCritical,
											deviceIp,
											deviceGate,
											updateAvailable,
											fwUpdateRequireUserInteraction,
											deviceObj?.GetIdentifierString(),
											managedInterfaces[i].IsShowElement));
			}

			#endregion

			model.RenderFragment(WebResources.WebView_DeviceInformation);

			// passOnAction is null for GETs and for POSTs that matched no device, so the response
			// then carries no action.
			var pages = new HttpResponse[] { new HtmlPageResponse(Title, model.ToByteArray(), HttpStatusCode.OK, passOnAction) };

			return pages;
		}
		#endregion
	}
}
