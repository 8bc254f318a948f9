namespace Sympholight.EDmx.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Runtime.CompilerServices;
    using Torverex.Sympholight.EDmx;

    /// <summary>
    /// Implementation of a ArtNet device.
    /// </summary>
    public sealed class ArtNetDevice : INotifyPropertyChanged, IDisposable
    {
        private readonly ArtNetDeviceSympholight artNetDevice;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtNetDevice"/> class.
        /// </summary>
        public ArtNetDevice(ArtNetDeviceSympholight device)
        {
            this.artNetDevice = device;
            // Subscribes to the wrapped device; Dispose must be called to drop the handler, or the
            // device keeps this wrapper alive.
            this.artNetDevice.PropertyChanged += this.HandlePropChanged;
        }

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        public string Name
        {
            get
            {
                // Falls back from long name to short name to "<unknown>", so the getter never
                // returns null or empty.
                var name = this.artNetDevice.LongName;
                if (string.IsNullOrEmpty(name))
                {
                    name = this.artNetDevice.ShortName;
                }

                if (string.IsNullOrEmpty(name))
                {
                    name = "<unknown>";
                }

                return name;
            }

            // Setting the name sends an address message to the device that changes only the names;
            // the getter shows the new value once the device reports it back through
            // PropertyChanged.
            set => this.artNetDevice.SendAddressMessage(
                    (byte)DeviceCommand.NoChangeAddress,
                    (byte)DeviceCommand.None,
                    (byte)DeviceCommand.NoChangeSub,
                    value,
                    value,
                    (uint)UniverseIndices.NoChange,
                    (uint)UniverseIndices.NoChange,
                    0);
        }

        /// <summary>
        /// Gets the ip of the artnet device.
        /// </summary>
        /// <value>The ip.</value>
        public IPAddress Ip => new IPAddress(this.artNetDevice.UnicastIp);

        /// <summary>
        /// Gets the used universes of the device.
        /// </summary>
        /// <value>The used universes.</value>
        public string Universes
        {
            get
            {
                var tmpUniverses = string.Empty;
                if (this.artNetDevice.OutputPortUniverses != null)
                {
                    foreach (var universe in this.artNetDevice.OutputPortUniverses)
                    {
                        // Builds ", a, b"; the leading separator is trimmed on return. No or null
                        // ports give an empty string.
                        tmpUniverses += $", {universe}";
                    }
                }

                return tmpUniverses.TrimStart(',', ' ');
            }
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public void Dispose()
        {
            this.artNetDevice.PropertyChanged -= this.HandlePropChanged;
        }

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void HandlePropChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps changes on the wrapped device to the derived properties that depend on them.
            switch (e.PropertyName)
            {
                case nameof(this.artNetDevice.LongName):
                case nameof(this.artNetDevice.ShortName):
                    this.OnPropertyChanged(nameof(this.Name));
                    break;
                case nameof(this.artNetDevice.OutputPortUniverses):
                    this.OnPropertyChanged(nameof(this.Universes));
                    break;
                case nameof(this.artNetDevice.UnicastIp):
                    this.OnPropertyChanged(nameof(this.Ip));
                    break;
            }
        }
    }
}
