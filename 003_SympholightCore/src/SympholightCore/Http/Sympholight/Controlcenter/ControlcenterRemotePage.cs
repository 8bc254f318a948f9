/*
 * Renders the "Remotes" page listing other Sympholight instances. Every instance from the
 * instances manager whose live device is a LiveENet2InterfaceSympholight is kept, unless it is
 * this instance. For each kept remote, values are read from its device configuration, with a
 * fallback default for every property. These give the name, software version, hardware
 * description, IP, web port, temperatures, show name and time, and a status text. Each remote
 * becomes one RemoteStateModel row, and the rows are rendered in list order.
 */
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Model;
using SympholightCore.ENet.Management;
using SympholightCore.Http.Core;
using SympholightCore.ShowManagement.Persistence;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using SympholightHardwareBase = Torverex.Contracts.Internal.SympholightHardwareBase;

namespace SympholightCore.Http.Sympholight.Controlcenter
{
    internal sealed class ControlcenterRemotePage : ControlcenterPageBase
    {
        private readonly DevicesManager devicesManager;
        private readonly InstancesManager instancesManager;


        private readonly string title;
        private readonly string uri;

        public ControlcenterRemotePage(DevicesManager devicesManager, InstancesManager instancesManager)
        {
            this.devicesManager = devicesManager;
            this.instancesManager = instancesManager;

            this.title = "Remotes";
            this.uri = ControlcenterPath + "remotes";
        }

        public string Title { get { return this.title; } }
        public override string Uri { get { return this.uri; } }

        public override bool DebugPage { get { return false; } }
        public override ResponsePage[] RenderPage(HttpContext context, ControlcenterSession session, string topLevelPath, bool isSecure, NameValueCollection arguments)
        {
            // The page answers only when no top-level path is given or it equals
            // ControlcenterPath; otherwise null is returned.
            if (!string.IsNullOrEmpty(topLevelPath) && topLevelPath != ControlcenterPath)
            {
                return null;
            }

            var instances = this.instancesManager.GetSympholightInstances();
            var models = new List<LiveDevice>();
            for (int i = 0; i < instances.Length; ++i)
            {
                var instance = instances[i];
                var liveENet2 = instance.LiveDevice as LiveENet2InterfaceSympholight;
                // Both conditions must hold, so this instance and instances with another kind of
                // live device never appear in the list.
                if (!instance.IsSelf && liveENet2 != null)
                {
                    models.Add(liveENet2);
                }
            }

            // The flag passed to RemoteModel is false only for POST requests.
            var model = new RemoteModel(context.Request.HttpMethod != HttpMethod.Post);
            for (int i = 0; i < models.Count; ++i)
            {
                // An absent hardware-base property reads as None, and an absent status reads as
                // InIdle.
                var hardwareBase = (SympholightHardwareBase)models[i].DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympholight.HardwareBaseProperty, SympholightHardwareBase.None);
                var sympholightStatus = (ENetSympholightSystemStatus)models[i].DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympholight.SystemStatusProperty, ENetSympholightSystemStatus.InIdle);
                var name = models[i].DeviceConfiguration.GetPropertyValueOrDefault(models[i].DeviceConfiguration.NameProperty);
                if (string.IsNullOrEmpty(name))
                {
                    name = "Sympholight";
                }
                // A missing version defaults to 2.0.0. The label shows major.minor followed by the
                // full version text in parentheses.
                var version = models[i].DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympholight.SoftwareVersionProperty, new VersionNo(2, 0, 0));
                var versionName = string.Format(CultureInfo.InvariantCulture, "Software {0}.{1} ({2})", version.Major, version.Minor, version);

                var hardwareName = GetDescription(hardwareBase);

                // Missing values fall back to IPAddress.Any and web port 8081, both shown as text.
                var ip = models[i].DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympholight.IpAddressProperty, IPAddress.Any).ToString();
                var web = models[i].DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty, (ushort)8081).ToString();

                string temperatureNumber = null;
                bool criticalTemp = false;
                // Temperatures are read only while the remote is InIdle or ValuesOut and its
                // hardware reports on-board sensors. Otherwise the text stays null and
                // criticalTemp stays false.
                if (sympholightStatus == ENetSympholightSystemStatus.InIdle || sympholightStatus == ENetSympholightSystemStatus.ValuesOut)
                {
                    if (hardwareBase.HasFlag(SympholightHardwareBase.OnBoardTempSensors))
                    {
                        var core = models[i].DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympholight.CoreTemperatureProperty);
                        var chassis = models[i].DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympholight.ChassisTemperatureProperty);
                        // Both readings must exist and be in Celsius, or nothing is shown.
                        if (core != null && core.Unit == ENetUnit.Celsius && chassis != null && chassis.Unit == ENetUnit.Celsius)
                        {
                            temperatureNumber = core.GetTemperatureString(core.Value) + "° C / " + chassis.GetTemperatureString(chassis.Value) + "° C";
                            // A reading is critical when it lies outside its min/max range, e.g.
                            // min 0, max 80 and value 85. A range whose min equals its max is
                            // treated as having no limit.
                            criticalTemp = (core.MinValue != core.MaxValue && (core.Value < core.MinValue || core.Value > core.MaxValue)) || (chassis.MinValue != chassis.MaxValue && (chassis.Value < chassis.MinValue || chassis.Value > chassis.MaxValue));
                        }
                    }
                }

                var showName = models[i].DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympholight.ShowNameProperty);
                if (string.IsNullOrEmpty(showName))
                {
                    showName = "Default show";
                }
                // An absent show timestamp defaults to InvalidSaveDate, which is shown as "-".
                var showDate = models[i].DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympholight.ShowTimestampProperty, ShowFileManager.InvalidSaveDate);
                var showTime = (showDate == ShowFileManager.InvalidSaveDate) ? "-" : showDate.ToString(@"yyyy-MM-dd, HH:mm", CultureInfo.InvariantCulture);

                var remoteStatus = GetRemoteStatus(models[i], version);

                model.Remotes.Add(new RemoteModel.RemoteStateModel(name, versionName, hardwareName, ip, web, temperatureNumber, criticalTemp, showName, showTime, remoteStatus));
            }

            model.SetRenderState("default");
            var contentModel = model.Render();
            var contentPage = new ContentPage(this.Title, contentModel, HttpStatusCode.OK, null);
            return new ResponsePage[] { contentPage };
        }

        /// <summary>
        /// Remotes older than 3.0.13132 always report "OK". For newer ones, muting wins over the
        /// controller counts. Equal counts (including 0 and 0) give "OK". Zero controllers in the
        /// show with some connected give "Failure", and any other mismatch, e.g. 3 of 4, gives
        /// "Controller issue".
        /// </summary>
        private string GetRemoteStatus(LiveDevice liveDevice, VersionNo version)
        {
            if (version.CompareTo(new VersionNo(3, 0, 13132)) < 0)
            {
                return "OK";
            }

            var liveSympholight = liveDevice as LiveENet2InterfaceSympholight;
            if (liveSympholight != null)
            {
                if (liveSympholight.IsMuted)
                {
                    return "Muted";
                }
                else if (liveSympholight.ControllersInShow == liveSympholight.ConnectedControllers)
                {
                    return "OK";
                }
                else if (liveSympholight.ControllersInShow == 0)
                {
                    return "Failure";
                }
                else
                {
                    return "Controller issue";
                }
            }

            return "OK";
        }

        private static string GetDescription(Enum value)
        {
            // A combined flags value or an undefined value has no field of that name.
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return value.ToString();
            }
            // Inherited attributes are not searched, and only the first DescriptionAttribute found
            // is used. Without one, the enum name is returned.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
            {
                return value.ToString();
            }
            else
            {
                return attributes[0].Description;
            }
        }
    }
}
