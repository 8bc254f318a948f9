using A;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace SympholightCore.Templates
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class DeviceListPage : DeviceListPageBase
    {
        private readonly bool autoRefresh;
        public readonly List<DeviceRow> Devices = new List<DeviceRow>();
        private bool oddRow = true;

        public DeviceListPage(bool autoRefresh)
        {
            this.autoRefresh = autoRefresh;
        }

        public virtual string TransformText()
        {
            Write(WSW.P(278234));
            if (AutoRefresh)
            {
                Write(WSW.P(278295));
            }
            Write(WSW.P(278673));
            foreach (DeviceRow device in Devices)
            {
                Write(WSW.P(180445));
                Write(ToStringHelper.ToStringWithCulture(NextRowClass()));
                Write(WSW.P(279017));
                Write(ToStringHelper.ToStringWithCulture(device.StatusColor));
                Write(WSW.P(279437));
                Write(ToStringHelper.ToStringWithCulture(device.Name));
                Write(WSW.P(279585));
                Write(ToStringHelper.ToStringWithCulture(device.Version));
                Write(WSW.P(279765));
                Write(ToStringHelper.ToStringWithCulture(device.DeviceType));
                Write(WSW.P(280007));
                if (device.Temperatures != null)
                {
                    Write(WSW.P(280032));
                    if (device.TemperatureRangeError)
                    {
                        Write(WSW.P(280153));
                    }
                    else
                    {
                        Write(WSW.P(280238));
                    }
                    Write(WSW.P(280295));
                    Write(ToStringHelper.ToStringWithCulture(device.Temperatures));
                    Write(WSW.P(280312));
                }
                Write(WSW.P(280339));
                Write(ToStringHelper.ToStringWithCulture(device.Ip));
                Write(WSW.P(77058));
                Write(ToStringHelper.ToStringWithCulture(device.Port));
                Write(WSW.P(280521));
                Write(ToStringHelper.ToStringWithCulture(device.Ip));
                Write(WSW.P(280572));
                Write(ToStringHelper.ToStringWithCulture(device.ShowName));
                Write(WSW.P(280744));
                Write(ToStringHelper.ToStringWithCulture(device.SaveDate));
                Write(WSW.P(280922));
            }
            Write(WSW.P(280977));
            return GenerationEnvironment.ToString();
        }

        public bool AutoRefresh
        {
            get { return autoRefresh; }
        }

        public string NextRowClass()
        {
            string rowClass = oddRow ? WSW.P(179471) : WSW.P(179464);
            oddRow = !oddRow;
            return rowClass;
        }

        internal sealed class DeviceRow
        {
            private readonly string name;
            private readonly string version;
            private readonly string deviceType;
            private readonly string ip;
            private readonly string port;
            private readonly string temperatures;
            private readonly bool temperatureRangeError;
            private readonly string showName;
            private readonly string saveDate;
            private readonly string statusColor;

            public DeviceRow(string name, string version, string deviceType, string ip, string port, string temperatures, bool temperatureRangeError, string showName, string saveDate, string statusColor)
            {
                this.name = name.Replace(WSW.P(160302), WSW.P(207227)).Replace(WSW.P(166651), WSW.P(260751)).Replace(WSW.P(132899), WSW.P(260760));
                this.version = version;
                this.deviceType = deviceType;
                this.ip = ip;
                this.port = port;
                this.temperatures = temperatures;
                this.temperatureRangeError = temperatureRangeError;
                this.showName = showName.Replace(WSW.P(160302), WSW.P(207227)).Replace(WSW.P(166651), WSW.P(260751)).Replace(WSW.P(132899), WSW.P(260760));
                this.saveDate = saveDate;
                this.statusColor = statusColor;
            }

            public string Name
            {
                get { return name; }
            }

            public string Version
            {
                get { return version; }
            }

            public string DeviceType
            {
                get { return deviceType; }
            }

            public string Ip
            {
                get { return ip; }
            }

            public string Port
            {
                get { return port; }
            }

            public string Temperatures
            {
                get { return temperatures; }
            }

            public bool TemperatureRangeError
            {
                get { return temperatureRangeError; }
            }

            public string ShowName
            {
                get { return showName; }
            }

            public string SaveDate
            {
                get { return saveDate; }
            }

            public string StatusColor
            {
                get { return statusColor; }
            }
        }
    }
}
